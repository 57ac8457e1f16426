/*
 * Drives the title screen: it binds to a parallax scene, starts the game on any touch and plays
 * background particle effects. Once EnterComplete is called, the current device tilt becomes a
 * baseline, and Update moves the parallax camera by the tilt measured from it. StartGame opens a
 * screen transition toward the map and swaps the title effects for the in-game set. Exit fires its
 * callback, removes the touch listener and effects, and destroys the object.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class GameTitleController : BaseTitleController
{

    [SerializeField]
    public List<GameObject> mLetters = new List<GameObject>();
    private List<float> mSpacing = new List<float>();
    private List<SpriteRenderer> mLetterSprites = new List<SpriteRenderer>();

    private Vector3 mCamStartPos = new Vector3(0, -2, 0); 
    private Vector3 mDefaultCamPos = new Vector3(0, 0, 0);

    public GameObject SceneObject;
    public GameObject SelroraTitle;
    public GameObject PlayTitle;

    private float mWidth;

    private TweenComp mTitleAnim;

    private ParallaxSceneController mParallaxScene;
    /// <summary>
    /// Stays false until EnterComplete, so Update leaves the camera alone before then.
    /// </summary>
    private bool mEntercomplete;

    private Vector3 mTiltOffset;

    public GameTitleController()
    {
    }


    /// <summary>
    /// Returns false before registering anything when SceneObject is missing or has no
    /// ParallaxSceneController, so a false result means no touch listener was added.
    /// </summary>
    public override bool Initialize()
    {
        if(SceneObject == null)
        {
            return false;
        }
        mParallaxScene = SceneObject.GetComponent<ParallaxSceneController>();
        if (mParallaxScene == null)
        {
            return false;
        }
        Signal.AddListener<Vector2>(SigType.TouchDown, HandleTouch, true);

        mParallaxScene.Initialize();

        mTiltOffset = Vector3.zero;

        //adjust sizing of logo text
        SetGameTitleSize();

        return true;
    }

    void SetGameTitleSize()
    {

    }


	/// <summary>
	/// Undoes Initialize's listener and also shuts down the whole VFX manager, not just this
	/// screen's emitters.
	/// </summary>
	public override void Terminate() {
        Signal.RemoveListener<Vector2>(SigType.TouchDown, HandleTouch);
        KillEffects();
        VFXEffectManager.Instance.Shutdown();
    }

	/// <summary>
	/// The touch position is ignored: any tap starts the game.
	/// </summary>
	public void HandleTouch(Vector2 pos) {
        StartGame();
    }

    public override void Enter()
    {
       
    }

    /// <summary>
    /// f is the alpha, applied as white with that alpha to every letter; each entry in mLetters
    /// needs a SpriteRenderer.
    /// </summary>
    public void FadeTitle(float f)
    {
        Color h = new Color(1,1,1, f);
        for (int i = 0; i < mLetters.Count; ++i )
        {
            mLetters[i].GetComponent<SpriteRenderer>().color = h;
        }
    }

    public void SnapTitle()
    {
    }

    public void EnterComplete() {
        mEntercomplete = true;
        // Records the tilt at this moment as the rest position, so the camera starts centred and
        // Update follows only later changes.
        mTiltOffset = InputManager.Instance.LastTilt;
        if (EnterCompleteAction != null)
        {
            EnterCompleteAction();
        }
        SetupEffects(false);

    }

    /// <summary>
    /// The callback runs before teardown, while the listener and effects still exist.
    /// </summary>
    public override void Exit() {
        if (ExitCompleteAction != null) {
            ExitCompleteAction();
        }
        Terminate();
        Destroy(gameObject);
    }

    void Update()
    {
        if (mEntercomplete)
        {
            Vector3 currTilt = InputManager.Instance.LastTilt - mTiltOffset;
            // The camera offset is 0.3 times the change in tilt, e.g. a change of (1, 0.5, 0) puts
            // the camera at (0.3, 0.15, 0).
            mParallaxScene.ParallaxCam.transform.localPosition = mDefaultCamPos + (currTilt * 0.3f);
        }
    }



    public void StartGame()
    {
        SnapTitle();

        //show the transition.
        ScreenTransitionController obj = (ScreenTransitionController)DialogManager.Instance.Show("ScreenTransition");
        // The result of Show is cast to ScreenTransitionController, and the next state is set only
        // when that result is non-null.
        if (obj != null)
        {
            obj.SetNextState(ScreenTransitionController.NextState.MapFromLevel);
        }

        SetupEffects(true);
    }

    void KillEffects()
    {
        // Emitters are tracked by fixed ids that SetupEffects passes when playing them, so these
        // calls stop them.
        VFXEffectManager.Instance.KillEmitter(234234, true);
        VFXEffectManager.Instance.KillEmitter(234235, true);
        VFXEffectManager.Instance.KillEmitter(234236, true);
        VFXEffectManager.Instance.KillEmitter(234237, true);
    }

    void SetupEffects(bool inGame)
    {
        // Killing first lets the same ids be played again without stacking emitters.
        KillEffects();
        // Effects are placed relative to the "Game" camera at z 3. With the camera at (0, 0),
        // title mode puts LightRays at (-6, 1, 3), Dust at (0, -3, 3) and DustClose at (0, -9, 3),
        // while in-game mode plays only the Dust.
        Vector3 loc = CameraManager.Instance.GetCamera("Game").transform.position;

        if (inGame)
        {
            VFXEffectManager.Instance.PlayEmitterEffect("Dust", 234235, "Default", new Vector3(loc.x, loc.y - 3, 3));
        }
        else
        {
            VFXEffectManager.Instance.PlayEmitterEffect("LightRays", 234234, "Default", new Vector3(loc.x - 6, loc.y + 1, 3));
            VFXEffectManager.Instance.PlayEmitterEffect("Dust", 234235, "Default", new Vector3(loc.x, loc.y - 3, 3));
            VFXEffectManager.Instance.PlayEmitterEffect("DustClose", 234236, "Default", new Vector3(loc.x, loc.y - 9, 3));
        }
    }
}
