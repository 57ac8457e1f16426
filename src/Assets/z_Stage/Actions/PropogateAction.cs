/*
 * Animates one tile dropping into place along a precomputed path. It starts at the path's start
 * cell, moves one step per path entry after a staggered delay, then snaps to its final cell. When
 * the data names a spawn, the tile also fades in, and the dispenser at that index dispenses one
 * item after the same delay.
 */
using UnityEngine;

public class PropogateAction : BaseAction
{
	private GameTile mTile = null;
    private PropogateData mData;
    private bool IsDispenser = false;
    /// <summary>
    /// The start delay is PropogateStepTime times PropoStepStart, plus kDispenserWaitBase for
    /// dispensers. For example, a 0.1 step time and a step start of 3 give 0.3, or 0.5 with a
    /// dispenser.
    /// </summary>
    private float mDelay;
    private const float kDispenserWaitBase = 0.2f;

	public PropogateAction(GameTile tile, PropogateData data)
	{
		mTile = tile;
        mData = data;
        IsDispenser = (data.Spawn != null);
        mDelay = CascadeUtil.PropogateStepTime * mData.PropoStepStart;
        if (IsDispenser) mDelay += kDispenserWaitBase;
        
	}

    public override void Initialize()
    {
        base.Initialize();
    }
    public override bool CanStart()
	{
		if(mTile == null)
		{
			return false;
		}
		
		return true;
	}
	public override void ActiveUpdate()
	{
	}
    public override bool Start()
    {
        // The tile is locked for the whole drop and unlocked in FinishDrop.
        mTile.StopCurrentCascade();
        mTile.Lock();
        mTile.Arm();
		PlayDrop();
        Dispense();
        return true;
    }
	public void PlayDrop()
	{
       

        TweenComp tweenComp = Tween.CreateComp("PropogateTileAction");
		if(tweenComp == null) { mTile.Unlock(); return; }

        

        TweenSequence tween = tweenComp.AddSequence(mTile.gameObject, FinishDrop, this.mDelay);
		if(tween == null) { mTile.Unlock(); return; }

        mTile.transform.position = Globals.Grid.GetPositionOf(mData.StartDirection);

        // Holds the last cell moved to. It starts at (-1,-1), so a first entry at any other cell
        // becomes a move.
        Direction oldDir = new Direction(-1, -1);

		for(int i = 0; i < mData.PropoPath.Count; i++)
		{
			Direction dir = mData.PropoPath[i];
            Vector3 targPos = Globals.Grid.GetPositionOf(mData.PropoPath[i]);


           // A path entry equal to the previous one adds a one-step idle clip instead of a move,
           // so each entry costs exactly one step. For example, a path A, A, B moves to A, waits
           // one step, then moves to B.
           if (oldDir.x == dir.x && oldDir.y == dir.y)
            {
				tween.AddClip(Tween.OnUpdate(DoNothing, CascadeUtil.PropogateStepTime, EaseType.Linear));
            }
            else
            {
                oldDir = dir;
                tween.AddClip(Tween.MoveTo(targPos, CascadeUtil.PropogateStepTime, EaseType.Linear));
            }
		}
		tweenComp.Play();
        
        if (mData.Spawn != null)
        {
            TweenComp fadeTween = Tween.CreateComp("propogateFade");
            float fadeInTime = CascadeUtil.PropogateStepTime;
            TweenSequence fadeSequence = fadeTween.AddSequence(mTile.gameObject, null, mDelay);
            fadeSequence.AddClip(Tween.OnUpdate(FadeIn, fadeInTime, EaseType.Linear));
            fadeTween.Play();
        }
        
	}

    public void Dispense()
    {
        if (!IsDispenser) { return; }

        DispenserObstacle dis = Globals.Grid.GetObstacleTileAt( mData.Spawn.Index ) as DispenserObstacle;
        if (dis == null) { return; }
        
        Wait.For( mDelay, ()=>
        {
            if (dis != null)
            {
                dis.Dispense(1);
            }
        }, true);
        
    }

    public void DoNothing(float val) { }
    public void FadeIn(float val)
    {
        mTile.SetOpacity(val);
    }

    /// <summary>
    /// Runs when the drop sequence ends. If the tile was destroyed meanwhile, the exception is
    /// logged, and the action ends in both cases.
    /// </summary>
    public void FinishDrop()
    {
        try
        {
            mTile.SetOpacity(1.0f);
            mTile.Unlock();
            if (mTile.gameObject != null)
            {
                mTile.gameObject.transform.position = Globals.Grid.GetPositionOf(mData.Index);
            }
        }
        catch
        {
            Logger.Log("Propogate Action Could not Finish. Tile has Already Been Destroyed", 3, LogTag.Default);
        }
        End();
    }
	
}
