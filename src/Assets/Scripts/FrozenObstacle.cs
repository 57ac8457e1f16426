/*
 * Models an ice obstacle that locks the game tile at its index and loses one health per adjacent
 * or direct hit. At zero it unlocks and untraps that tile and may spawn an objective-collection
 * effect. It then removes itself from the board. Board hits queue a DamageIceAction whose End is
 * passed to ApplyDamage, and boost hits only send an IceDamage signal.
 */
using UnityEngine;

public class FrozenObstacle : ObstacleTile
{   
    private GameTile mTrapped;

    #region TileOverrides
    public override void Initialize(GameTileData data)
    {
        mType = data.Board;
        mActive = true;
        Intrusive = false;
        DeepIntrusive = false;
        Trap = true;
        SetHealth(data.ObstacleSettings);
        // Traps whatever game tile shares this index, if any.
        SetTrap(Globals.Grid.GetGameTileAt(Index));

        SetDepth();
    }

    private void SetHealth(string data)
    {
        int i = Utils.StringToInt(data, 3);
        Health = i;
        SetSprite();
    }

    private void SetHealth(int data)
    {
        Health = data;
        SetSprite();
    }
    public override void SetDepth()
    {
        // Row 2 without highlight gives 500 + 20 + 8 = 528. A highlight adds 260.
        ObjectSprite.sortingOrder = 500 + Globals.Grid.GetRowOfIndex(Index) * 10 + 8 + (mHighlight? 260 : 0);
    }

    public override void SetSprite()
    {
        // The sprite name tracks health, for example "Frozen_2".
        ObjectSprite.sprite = ResourceManager.GetSprite("Frozen_" + Health.ToString());
    }

    #endregion

    #region TileEvents

    public override void BoostDamage(ActionSet set, int amount = 1)
    {
        Signal.Send(SigType.IceDamage);
    }

    public override void NearDamage(int amount, GameTileType color, ActionSet set)
    {
       
        set.AddAction(new DamageIceAction(this, DamageType.Adjacent));
    }

    public override void DirectDamage(ActionSet set, int amount = 1)
    {
        set.AddAction(new DamageIceAction(this, DamageType.Direct));
    }

    public override void InstantDirectDamage(int amount = 1)
    {
        ApplyDamage(null);
    }
    #endregion

    #region SettingsData
    public override string GetSettingsData()
    {
        return Health.ToString();
    }

    public override int GetSettingsInt()
    {
        return Health;
    }
    #endregion

    public void ApplyDamage(System.Action end)
    {
        Health--;
        
        // Hits arriving after the ice has already broken only run the callback.
        if(Health < 0)
        {
            if(end != null)
            {
                end();
            }
            return;
        }

        ResourceManager.Create("FX_iceBreak", gameObject.transform.position);

        if(Health == 0)
        {
            GameCenterManager.Instance.IncrementAndReportProgress("YOUR_ACHIEVEMENT_ID");
            if (mTrapped != null) // this is mandatory for all blockers
            {
                mTrapped.Unlock();
                mTrapped.Trapped = false;
            }
            // The collection effect is spawned only when the level has a Frozen objective.
            if (Game.Instance.CurrentLevel.Goals.HasObjective(ObjectiveType.Frozen))
            {
                GameObject o = ResourceManager.Create("FX_IceCollectObjective", gameObject.transform.position);
                ObjectiveCollectionHandler h = o.GetComponent<ObjectiveCollectionHandler>();
                h.Activate(ObjectiveType.Frozen);
            }
            AudioManager.Instance.PlayCue("Audio/Cues/TileIceBurst", 0, true);
            Game.Instance.CurrentLevel.Board.DestroyObstacle(this);

            if(end != null)
            {
                // The callback is delayed 0.2 seconds after breaking, while a crack runs it at
                // once.
                Wait.For(0.2f, end);
            }
        }
        else
        {
            SetSprite();
            AudioManager.Instance.PlayCue("Audio/Cues/TileIceCrack", 0, true);
            if(end != null)
            {
                end();
            }
        }

        
    }

    public override void SetTrap(GameTile tile)
    {
        mTrapped = tile;
        // A null tile is allowed and leaves nothing trapped.
        if(mTrapped != null)
        {
            mTrapped.Trapped = true;
        }
    }
}

#region Ice Action
/// <summary>
/// Queued board action that applies one ice hit and passes End, so the action completes through
/// ApplyDamage's callback.
/// </summary>
public class DamageIceAction : BaseAction
{
    private FrozenObstacle Ice;
    private DamageType Type;

    public DamageIceAction(FrozenObstacle ice, DamageType type)
    {
        Ice = ice;
        Type = type;
    }

    public override bool CanStart()
    {
        return true;
    }

    public override bool Start()
    {
        base.Start();
        Ice.ApplyDamage(End);
        return true;
    }
}
#endregion
