/*
 * Base for boosters: Activate locks the booster so Useable turns false, and Cancel or Complete
 * unlocks it, resets the move time and ends the active booster. Only Complete spends one from
 * inventory, skipped during tutorials, and signals EndBooster; Cancel instead runs the optional
 * callback. The input hooks do nothing unless overridden.
 */
using System;
using UnityEngine;

public class BasePowerUp
{
    public RCRID ID;
    public PowerUpType Type;
	public bool Available;
	protected bool mLocked;

    public BasePowerUp()
    {
    }
	
	public bool Useable
	{
		get { return(Available && !mLocked); }
	}

    public virtual void Activate()
    {
		mLocked = true;
    }

	public virtual void Cancel(Action endAction = null)
	{
		mLocked = false;
		Game.Instance.ResetMoveTime();
		Game.Instance.PowerUps.EndActive();
        Available = true;

        if(endAction != null)
        {
            endAction();
        }
	}
	
	public virtual void Complete()
	{
		mLocked = false;
		Game.Instance.ResetMoveTime();
		Game.Instance.PowerUps.EndActive();
        Available = true;

        if(!Game.Instance.Tutorials.IsActive)
        {
		    Inventory.Spend(ID, 1);        
        }
		Signal.Send<PowerUpType>(SigType.EndBooster, Type);
	}
	
	public virtual void TileSelect(GameTile tile)
	{
	}
	
	public virtual void Swipe(Vector2 start , Vector2 dir)
	{
	}
	
	public virtual void Release(Vector2 pos)
	{
	}
	
	public virtual void Drag(Vector2 delta)
	{
	}
}
