/*
 * The base component for board tiles. It holds an id, a state machine, the current action and
 * lock, freeze and chain flags, with empty virtual hooks for initialization, termination, sprites
 * and damage. Locking has two levels: Lock sets a hard lock and clears the soft one, SoftLock adds
 * a soft lock, Locked reports either, and Unlock clears both.
 */
using UnityEngine;

public class BaseTile : MonoBehaviour 
{
    public int id;

    public StateMachine mStates;
    public TileAction CurrentAction;

    protected bool mLocked;
    protected bool mSoftLocked;
    protected bool mFrozen;

    protected bool mChainEval;

    /// <summary>
    /// Starts at -1 until an index is assigned.
    /// </summary>
    protected int mIndex = -1;

    public bool Locked {
        get {
            return mLocked || mSoftLocked;
        }
    }

    public bool HardLocked
    {
        get
        {
            return mLocked;
        }
    }

    public bool SoftLocked
    {
        get
        {
            return mSoftLocked;
        }
    }

    public bool Frozen {
        get {
            // Nothing in this class sets mFrozen, so it stays false unless a derived class changes
            // it.
            return mFrozen;
        }
    }

    public bool ChainEvaluate
    {
        get
        {
            return mChainEval;
        }

        set
        {
            mChainEval = value;
        }
    }

    public int Index
    {
        get
        {
            return mIndex;
        }

        set
        {
            mIndex = value;
        }
    }

    public virtual void Initialize(GameTileData data)
	{
	}

    public virtual void Terminate()
    {
    }

    public virtual void SetSprite() {
	}

    public virtual void SetSpriteTo(string s) {
	}

	public virtual void Damage(DamageType type, GameTileType color, int amount, ActionSet set) {
	}

	public virtual void InstantDamage(DamageType type, GameTileType color, int amount) {        
	}

	public void Lock()
	{
		// Lock leaves only the hard flag set; SoftLock does not clear a hard lock, so calling Lock
		// then SoftLock leaves both flags true.
		mSoftLocked = false;
		mLocked = true;
	}

	public void SoftLock()
	{
		mSoftLocked = true;
	}

	public void Unlock() {
        mLocked = false;
        mSoftLocked = false;
    }
}
