/*
 * Base Unity component for a marker on a progress map. Initialize copies the id and path percent
 * from a ProgressPoint and builds a five-state machine whose enter and exit callbacks are the
 * virtual Enter and Leave hooks. It then picks a starting state from the point's locked and
 * complete flags. Subclasses override those hooks and the showcase and select methods to drive
 * their visuals. Show and Hide slide the Container between its local origin and 15 units below it,
 * guarded by the shared mVisible flag.
 */
using System;


using UnityEngine;

public class BaseMapMarker : MonoBehaviour
{
    public GameObject Container;
    public GameObject Collider;

    public MapMarkerType MarkerType;

    public bool Showcasing
    {
        get;
        set;
    }

    protected long mId;
    /// <summary>
    /// Write-only: storing the order also calls SetDrawOrders, so an override that sorts sprites
    /// can read mDrawOrder there.
    /// </summary>
    public int DrawOrder
    {
        set
        {
            mDrawOrder = value;
            SetDrawOrders();
        }
    }

    public long Id
    {
        get
        {
            return mId;
        }
    }

    protected int mDrawOrder;

    protected float mPercentOnPath;
    public float PathPercent
    {
        get
        {
            return mPercentOnPath;
        }
    }

    /// <summary>
    /// Starts false, so Hide returns at once until a subclass or Show sets it to true.
    /// </summary>
    protected bool mVisible;
    protected bool mComplete;
    public bool Completed
    {
        get
        {
            return mComplete;
        }
        set
        {
            mComplete = value;
        }
    }

    
    /// <summary>
    /// Not assigned anywhere in this class; Locked reports whatever the subclass enter hooks store,
    /// and SetTheme branches on it.
    /// </summary>
    protected bool mLocked;
    public bool Locked
    {
        get
        {
            return mLocked;
        }
    }

    protected StateMachine mState;

    protected LifeFocusType mTheme;
    public LifeFocusType Theme
    {
        get
        {
            return mTheme;
        }
        set
        {
            mTheme = value;
        }
    }

    protected ProgressPoint mData;
    public ProgressPoint Data
    {
        get
        {
            return mData;
        }
    }

	// Use this for initialization
	void Start () 
    {
	
	}
	
	// Update is called once per frame
	void Update () 
    {
	
	}

    /// <summary>
    /// Initialize a map marker with the given necessary data.
    /// </summary>
    public virtual void Initialize(ProgressPoint data, int areaOrder, float percent)
    {
        mData = data;
        mId = data.Id;
        IsCurrent = false;
        mPercentOnPath = percent;

        // A new machine is built on every Initialize call, so initializing again replaces the
        // previous machine and its callbacks.
        mState = new StateMachine("MapMarkerStatemachine");
        mState.CreateState("Initialized");
        mState.CreateState("Locked");
        mState.CreateState("LockedThemed");
        mState.CreateState("Active");
        mState.CreateState("Completed");


        mState.GetState("Initialized").OnEnter = EnterInitialized;
        mState.GetState("Locked").OnEnter = EnterLocked;
        mState.GetState("LockedThemed").OnEnter = EnterLockedThemed;
        mState.GetState("Active").OnEnter = EnterActive;
        mState.GetState("Completed").OnEnter = EnterCompleted;

        mState.GetState("Initialized").OnExit = LeaveInitialized;
        mState.GetState("Locked").OnExit = LeaveLocked;
        mState.GetState("LockedThemed").OnExit = LeaveLockedThemed;
        mState.GetState("Active").OnExit = LeaveActive;
        mState.GetState("Completed").OnExit = LeaveCompleted;

        // Initialized is entered first, so the state chosen below is always reached from
        // Initialized through ForceSetState.
        mState.Begin("Initialized");

        // Locked wins over Complete: a point flagged both starts Locked, and one flagged neither
        // starts Active.
        if (data.Locked)
        {
            SetLocked();
        }
        else if (data.Complete)
        {
            SetCompleted();
        }
        else
        {
            SetActive();
        }
    }

    public virtual void SetDrawOrders()
    {

    }

    public virtual void HideShowcase(float delay)
    {

    }

    public virtual void ShowShowcase(float delay)
    {

    }

    public virtual void FocusSelect()
    {

    }

    public virtual void Select()
    {

    }

    /// <summary>
    /// Each setter forces the machine into one named state and needs Initialize to have run first,
    /// because mState is null until then.
    /// </summary>
    public void SetLocked()
    {
        mState.ForceSetState("Locked");
    }

    public void SetLockedThemed()
    {
        mState.ForceSetState("LockedThemed");
    }

    public void SetActive()
    {
        mState.ForceSetState("Active");
    }

    public void SetCompleted()
    {
        mState.ForceSetState("Completed");
    }

    public void SetInitialized()
    {
        mState.ForceSetState("Initialized");
    }

    public virtual void EnterLocked()
    {

    }

    public virtual void EnterLockedThemed()
    {

    }

    public virtual void EnterActive()
    {

    }

    public virtual void EnterCompleted()
    {

    }

    public virtual void EnterInitialized()
    {

    }

    public virtual void LeaveLocked()
    {

    }

    public virtual void LeaveLockedThemed()
    {

    }

    public virtual void LeaveActive()
    {

    }

    public virtual void LeaveCompleted()
    {

    }

    public virtual void LeaveInitialized()
    {

    }

    public bool IsCurrent;

    /// <summary>
    /// The theme is stored before the state changes, so the Enter hook of the new state can read
    /// mTheme. Any marker that is not Locked goes to Active.
    /// </summary>
    public void SetTheme(LifeFocusType theme)
    {
        mTheme = theme;

        if (Locked)
        {
            SetLockedThemed();
        }
        else
        {
            SetActive();
        }

    }

    /// <summary>
    /// Hide the marker.
    /// </summary>
    public virtual void Hide(float time, float delay)
    {
        // Calling Hide while already hidden does nothing, so the tween is not started again.
        if (!mVisible)
        {
            return;
        }

        mVisible = false;

        // For near-zero durations the container is snapped down first, so the tween that follows
        // has nothing left to move.
        if (time <= .01f)
        {
            Container.transform.localPosition = new Vector3(0f, -15f, 0f);
        }

        TweenSequence seq = Tween.CreateSequence("HideLevelMarkers", Container, null, 0f);
        seq.AddClip(Tween.LocalMoveTo(new Vector3(0f, -15f, 0f), time, EaseType.EaseOutBack, delay));
        seq.Play();
    }

    /// <summary>
    /// Show this marker.
    /// </summary>
    public virtual void Show(float time, float delay, System.Action endAction)
    {
        // When already visible, endAction still runs straight away, so callers get it in both
        // cases.
        if (mVisible)
        {
            if (endAction != null)
            {
                endAction();
            }
            return;
        }
        mVisible = true;
        if (time <= .01f)
        {
            Container.transform.localPosition = Vector3.zero;
        }
        // Here endAction goes to the sequence instead of being called directly, unlike the
        // already-visible branch above.
        TweenSequence seq = Tween.CreateSequence("RevealLevelMarkers", Container, endAction, 0f);
        seq.AddClip(Tween.LocalMoveTo(Vector3.zero, time, EaseType.EaseOutBack, delay));
        seq.Play();
    }

    public void Terminate()
    {
        
    }

}
