/*
 * Builds and runs the slice-complete presentation for one progress marker. The constructor looks
 * up the slice's reward and creates lights and the idle hovering slice. Unless locked, it also
 * creates the wheel (which owns the ActionManager), the present, the dialog, the background and a
 * twelve-step action group. Update animates the idle slice until PlaySequence stops the idle
 * motion and starts the group. DestoryWheel removes only the wheel and slice, while DestroyObjects
 * tears down everything this class created, along with the shared background and dialog.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Controls MonoBehaviours associated with each progress state
/// </summary>
public class ProgressSequencer
{
    /// <summary>
    /// The ActionManager is created in CreateProgressPie on a child of the wheel, so it is
    /// destroyed together with the wheel.
    /// </summary>
    ActionManager mSequencer;
    /// <summary>
    /// Built only when the sequencer is unlocked. PlaySequence needs it to be non-null.
    /// </summary>
    private ActionGroup SliceCompleteSequence;

    public float mRotationMultiplier = 1.0f;

    public ProgressPoint MarkerData;

    Vector3 mPos;

    private SliceControl mSlice;
    private ProgressWheelControl mWheel;
    private WheelLights mLights;
    private bool mIdleProgressPiece = false;
    /// <summary>
    /// Set to true by RevealSliceAction once the slice showcase begins.
    /// </summary>
    public bool mShowcaseRotation = false;
    /// <summary>
    /// HoverDist and BaseHoverHeight give the idle pivot's vertical range in Update, from 0.15 down
    /// to 0.15 - 0.4 = -0.25.
    /// </summary>
    private float HoverDist = 0.4f;
    private float BaseHoverHeight = 0.15f;

    private bool mLocked = false;

    public RewardData Reward;

    /// <summary>
    /// The present that RevealPrizeAction, OpenPrizeAction and CollectRewardAction read through the
    /// map manager's ProgressSequence.
    /// </summary>
    public SpineAnim Present;

    public LifeFocusType NewSelectedTheme;

    public int NewCompletedMarker;
    public SliceCompleteController SliceCompleteDialog;
    
    /// <summary>
    /// The reward is looked up from the marker's Pie and Slice before Initialize, because the
    /// actions built in SetUpSequences capture it.
    /// </summary>
    public ProgressSequencer(ProgressPoint data, Vector3 pos, float percent, bool locked)
    {
        mLocked = locked;
        MarkerData = data;
        mPos = pos;
        Reward = Game.Instance.GetRewardForSlice(data.Pie, data.Slice);
        Initialize();
    }

    public ProgressWheelControl Wheel
    {
        get { return mWheel; }
    }

    public SliceControl Slice
    {
        get { return mSlice; }
    }

    public WheelLights Lights
    {
        get { return mLights; }
    }

    #region Sequence Setup

    /// <summary>
    /// The order matters: CreateProgressPresent reads mSlice's position, and SetUpSequences needs
    /// mSlice, mWheel and mSequencer from the earlier calls.
    /// </summary>
    public void Initialize()
    {
        CreateLights();

        // Create all objects, then hold off on sequence until user interacts
        CreateProgressPiece();

        if (!mLocked)
        {
            CreateProgressPie();
            CreateProgressPresent();
            SetUpSequences();
        }
    }

    private float RotateTime;

    /// <summary>
    /// While idle, the slice spins 60 degrees per second on x. The pivot's height follows an eased
    /// value of RotateTime * 0.65: at time 0 it is 0.15, and when the input reaches 1 (about 1.54
    /// s) with an ease of 1, it is -0.25.
    /// </summary>
    public void Update()
    {
        if (mIdleProgressPiece && mSlice != null)
        {
            mSlice.RotationControl.transform.Rotate(new Vector3(60, 0, 0) * Time.deltaTime);
            RotateTime += Time.deltaTime;
            float outputRot = Easing.EaseFunction(EaseType.EaseInOutSine)(0, 1, RotateTime * 0.65f);
            mSlice.Pivot.transform.localPosition = new Vector3(0, BaseHoverHeight - (outputRot * HoverDist), 0f);
        }
    }

    /// <summary>
    /// Stopping the idle motion first keeps Update from moving the pivot while the sequence's
    /// tweens animate it.
    /// </summary>
    public void PlaySequence()
    {
        mIdleProgressPiece = false;
        SliceCompleteSequence.Play();
    }

    /// <summary>
    /// Destroys all progress wheel objects.
    /// </summary>
    public void DestoryWheel()
    {
        if (Wheel != null)
        {
            GameObject.Destroy(Wheel.gameObject);
            mWheel = null;
        }
        if (Slice != null)
        {
            GameObject.Destroy(Slice.gameObject);
            mSlice = null;
        }

    }

    /// <summary>
    /// ONLY USE WHEN TERMINATING THE ENTIRE MAP MANAGER
    /// </summary>
    public void DestroyObjects()
    {
        if (mSlice != null)
        {
            GameObject.Destroy(mSlice.gameObject);
            mSlice = null;
        }

        if (mLights != null)
        {
            GameObject.Destroy(mLights.gameObject);
            mLights = null;
        }

        if (mWheel != null)
        {
            GameObject.Destroy(mWheel.gameObject);
            mWheel = null;
        }

        if (Present != null && Present.GameObj != null)
        {
            RewardControl rewardCont = Present.GameObj.GetComponent<RewardControl>();
            rewardCont.Remove();
        }

        if (Game.Instance.CurrentMapManager.Background != null)
        {
            GameObject.Destroy(Game.Instance.CurrentMapManager.Background.gameObject);
        }

        DialogManager.Instance.Remove("SliceCompleteDialog");
    }

    /// <summary>
    /// Each action gets its own set, appended in order, and later steps depend on earlier ones. For
    /// example, OpenPrizeAction plays on the present that RevealPrizeAction moved into view, and
    /// PlaceSliceInPieAction parents the slice into the wheel that RevealPieAction showed.
    /// </summary>
    private void SetUpSequences()
    {
        SliceCompleteSequence = mSequencer.CreateGroup("SliceCompleteSequence");

        var Background = SliceCompleteSequence.AddActionSetToBack();
        Background.AddAction(new ShowBackgroundAction(mSlice.transform.position, MarkerData.Theme));

        var prizeReveal = SliceCompleteSequence.AddActionSetToBack();
        prizeReveal.AddAction(new RevealPrizeAction(MarkerData));

        var prizeOpen = SliceCompleteSequence.AddActionSetToBack();
        prizeOpen.AddAction(new OpenPrizeAction(MarkerData, Reward));

        var prizeCollect = SliceCompleteSequence.AddActionSetToBack();
        prizeCollect.AddAction(new CollectRewardAction(MarkerData, Reward));

        var sliceReveal = SliceCompleteSequence.AddActionSetToBack();
        sliceReveal.AddAction(new RevealSliceAction(mSlice, MarkerData.Theme));

        var pieReveal = SliceCompleteSequence.AddActionSetToBack();
        pieReveal.AddAction(new RevealPieAction(mWheel));

        var sliceInsert = SliceCompleteSequence.AddActionSetToBack();
        sliceInsert.AddAction(new PlaceSliceInPieAction(mSlice, MarkerData.Theme, mWheel));

        var shrinkSequence = SliceCompleteSequence.AddActionSetToBack();
        shrinkSequence.AddAction(new ShrinkSliceWheelAction(mWheel));

        var revealEnvelope = SliceCompleteSequence.AddActionSetToBack();
        revealEnvelope.AddAction(new RevealEnvelopesAction(MarkerData));

        var selectEnvelope = SliceCompleteSequence.AddActionSetToBack();
        selectEnvelope.AddAction(new SelectEnvelopeAction(MarkerData, Wheel));

        var hideWheel = SliceCompleteSequence.AddActionSetToBack();
        hideWheel.AddAction(new HideWheelAndBackgroundAction(Wheel, MarkerData));

        var endAction = SliceCompleteSequence.AddActionSetToBack();
        endAction.AddAction(new SaveAndTerminateAction(Wheel, MarkerData));

        SliceCompleteSequence.SetCallback(() =>
        {
            Logger.Log("Slice Sequence Complete");
        });
    }
    #endregion

    #region Create Markers

    /// <summary>
    /// The lights are parented under the map's LevelsContainer, like the slice and wheel.
    /// </summary>
    public void CreateLights()
    {
        var obj = ResourceManager.Create("WheelLights");
        obj.transform.SetParent(Game.Instance.CurrentMapManager.LevelsContainer.transform);
        mLights = obj.GetComponent<WheelLights>();
    }

    /// <summary>
    /// The prefab name is "Slice_" plus the theme's colour name. If it cannot be created, mSlice
    /// stays null and the idle motion is not enabled.
    /// </summary>
    public void CreateProgressPiece()
    {
        string seqItem = "Slice_" + GameUtils.GetSliceColorName(MarkerData.Theme);
        GameObject controlObj = ResourceManager.Create(seqItem);
        if (controlObj == null)
        {
            Logger.Log("ERROR: Progresspiece could not be created", Logger.Level.ERROR);
            return;
        }
        controlObj.transform.SetParent(Game.Instance.CurrentMapManager.LevelsContainer.transform, false);
        // The slice is placed 0.6 units above the marker position, turned 270 degrees on z and
        // scaled down to 0.1; RevealSliceAction later resets these values.
        controlObj.transform.position = mPos + new Vector3(0, 0.6f, 0);

        mSlice = controlObj.GetComponent<SliceControl>();
        mSlice.Pivot.localEulerAngles = new Vector3(0, 0, 270);
        mSlice.RotationControl.localScale = Vector3.one * 0.1f;
            
        mIdleProgressPiece = true;
    }

    /// <summary>
    /// The wheel starts at the camera's x and y at depth 15, with zero scale and its main wheel
    /// hidden. RevealPieAction later activates it, scales it to 0.3 and moves it to depth 10.
    /// </summary>
    public void CreateProgressPie()
    {
        GameObject wheelObj = ResourceManager.Create("ProgressWheel2");
        if (wheelObj == null)
        {
            Logger.Log("ERROR: Progresspiece could not be created", Logger.Level.ERROR);
            return;
        }
        wheelObj.transform.SetParent(Game.Instance.CurrentMapManager.LevelsContainer.transform, false);
        wheelObj.transform.position = mPos + new Vector3(0, 0, 0);

        mWheel = wheelObj.GetComponent<ProgressWheelControl>();

        Vector3 camPos = CameraManager.Instance.GetCameraObject("Game").transform.position;
        mWheel.transform.position = new Vector3(camPos.x, camPos.y, 15f);
        mWheel.transform.localScale = Vector3.zero;
        mWheel.MainWheel.SetActive(false);

        mWheel.Initialize(MarkerData);

        GameObject seqObj = new GameObject("WheelSequencerActions");
        seqObj.transform.position = Vector3.zero;
        seqObj.transform.SetParent(mWheel.transform, false);
        // Attaching the ActionManager to a child of the wheel means SetUpSequences fails if the
        // wheel prefab could not be created.
        mSequencer = seqObj.AddComponent<ActionManager>();
        mSequencer.Initialize();
    }

    /// <summary>
    /// The present starts below its target by the orthographic view size plus 3, so it is off
    /// screen. For example, a view size of 5 puts it at camera y minus 11.5, and RevealPrizeAction
    /// then jumps it up to camera y minus 3.5.
    /// </summary>
    public void CreateProgressPresent()
    {
        Present = SpineAnimManager.Instance.GetSpineAnim("PresentPrefab");

        Vector3 startCamPos = CameraManager.Instance.GetCameraObject("Game").transform.position;
        Vector3 targetPos = new Vector3(startCamPos.x, startCamPos.y - 3.5f, 10f);
        float moveAmount = CameraManager.Instance.OrthographicViewSize + 3.0f;
        Present.GameObj.transform.position = targetPos + new Vector3(0, -moveAmount, 0);

        SliceCompleteDialog = (SliceCompleteController)DialogManager.Instance.Show("SliceCompleteDialog");
        SliceCompleteDialog.SetData(MarkerData.Theme);

        var bg = ResourceManager.Create("SliceCompleteBackground", new Vector3(startCamPos.x, startCamPos.y, 0));
        bg.transform.SetParent(Game.Instance.CurrentMapManager.gameObject.transform, false);

        // The background is stored on the map manager; ShowBackgroundAction plays it and
        // DestroyObjects destroys it.
        Game.Instance.CurrentMapManager.Background = bg.GetComponent<SliceCompleteBackgroundEffect>();
        Game.Instance.CurrentMapManager.Background.Initialize(MarkerData.Theme, mSlice.transform.position);
    }

    public void StartSequence()
    {
    }

    public void SelectGoalMarker()
    {
        
    }

    #endregion
   
}
