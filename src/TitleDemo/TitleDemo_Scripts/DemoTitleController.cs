/*
 * Runs the title screen. Initialize wires up the parallax scene and a touch listener. Enter fades
 * in the title art, slides the camera into place and spreads the letter sprites outward. When the
 * camera tween finishes, EnterComplete unlocks touch-to-start, starts tilt-driven camera movement
 * in Update and begins ambient particle effects. A touch then opens the screen transition toward
 * the map. Exit runs the exit action, removes the listener and destroys the object.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using SimpleJSON;

public class DemoTitleController : BaseTitleController
{
    // prefab variables
    public GameObject SceneObject;
    public GameObject OprahTitle;
    public GameObject PlayTitle;

    // title graphics
    public GameObject O1;
    public GameObject N;
    public GameObject W;
    public GameObject O2;
    public GameObject R;
    public GameObject D;
    public GameObject S;

    // member variables
    ParallaxSceneController mParallaxScene;
    /// <summary>
    /// The camera begins here and is tweened to mDefaultCamPos, which later serves as the origin
    /// for tilt offsets.
    /// </summary>
    Vector3 mCamStartPos = new Vector3(0f, -2f, 0f);
    Vector3 mDefaultCamPos = new Vector3(0f, 0f, 0f);
    /// <summary>
    /// Gates both StartGame and the tilt-driven camera. It is set only by EnterComplete, so touches
    /// made during the intro are ignored.
    /// </summary>
    bool mEntercomplete;
    /// <summary>
    /// Tilt reading captured when the intro ends, so the camera responds to changes in tilt rather
    /// than the device's absolute angle.
    /// </summary>
    private Vector3 mTiltOffset;

    /// <summary>
    /// Returns false before registering any listener if the scene object or its
    /// ParallaxSceneController is missing. On success, Terminate must later run to remove the
    /// TouchDown listener.
    /// </summary>
    public override bool Initialize()
    {
        if (SceneObject == null)
        {
            return false;
        }

        mParallaxScene = SceneObject.GetComponent<ParallaxSceneController>();
        if (mParallaxScene == null)
        {
            return false;
        }

        Signal.AddListener<Vector2>(SigType.TouchDown, HandleTouch);

        mParallaxScene.Initialize();
        mTiltOffset = Vector3.zero;
        SetGameTitleSize();
        return true;
    }

    void SetGameTitleSize()
    {
        // Scales the play prompt to the world width. For example, a world width of 7 gives a scale
        // of 0.5.
        float boardScale = Utils.WorldWidth("Game") / 14f;
        PlayTitle.transform.localScale = new Vector3(boardScale, boardScale, boardScale);

        // where to place the title objects
        float heightVertical = Utils.WorldHeight("Game") * 0.55f * Utils.ScreenRatio();
        PlayTitle.transform.localPosition = new Vector3(0, -heightVertical, 0);
        OprahTitle.transform.localPosition = new Vector3(0, heightVertical, 0);
    }

    public override void Terminate()
    {
        Signal.RemoveListener<Vector2>(SigType.TouchDown, HandleTouch);
    }

    public void HandleTouch(Vector2 pos)
    {
        StartGame();
    }

    public override void Enter()
    {
        // title logo
        SpriteRenderer title = OprahTitle.GetComponent<SpriteRenderer>();
        title.color = new Color(1, 1, 1, 0);
        // The logo fades from alpha 0 to 1 over 3 seconds after a 1-second delay. The play prompt
        // below waits 4.5 seconds, so it appears after the logo.
        iTween.ValueTo(OprahTitle, iTween.Hash("from", 0.0f, "to", 1.0f, "time", 3f, "delay", 1f, "onupdatetarget", OprahTitle, "onupdate", (System.Action<object>)((newVal) =>
                                                {
                                                    Color c = title.color;
                                                    c.a = (float)newVal;
                                                    title.color = c;
                                                }), "onupdateparams", title, "easetype", iTween.EaseType.easeInQuad));

        // push start
        SpriteRenderer start = PlayTitle.GetComponent<SpriteRenderer>();
        start.color = new Color(1, 1, 1, 0);
        iTween.ValueTo(PlayTitle, iTween.Hash("from", 0.0f, "to", 1.0f, "time", 3f, "delay", 4.5f, "onupdatetarget", PlayTitle, "onupdate", (System.Action<object>)((newVal) =>
                                                {
                                                    Color c = start.color;
                                                    c.a = (float)newVal;
                                                    start.color = c;
                                                }), "onupdateparams", start, "easetype", iTween.EaseType.easeInQuad));


        // start the camera to the starting position
        mParallaxScene.ParallaxCam.transform.localPosition = mCamStartPos;
        // iTween calls EnterComplete by name on this object when the 6-second move ends, so
        // renaming that method breaks the intro sequence.
        iTween.MoveTo(mParallaxScene.ParallaxCam, iTween.Hash("position", mDefaultCamPos, "time", 6f, "delay", 0f, "easetype", iTween.EaseType.easeInOutQuad,
                                                              "oncompletetarget", gameObject, "oncomplete", "EnterComplete"));

        // Particle Effects
        KillEffects();

        // title letters
        float boardScale = Utils.WorldWidth("Game") / 10.5f;
        
        // center on viewport is 0.0f
        List<float> xDestinations = new List<float>();
        // Final x positions for the seven letters. The entries must stay in the same order and
        // count as the letters list below, because both are read by the same index.
        xDestinations.Add( -4.26f );
        xDestinations.Add( -2.78f );
        xDestinations.Add( -1.23f );
        xDestinations.Add( 0.32f );
        xDestinations.Add( 1.74f );
        xDestinations.Add( 3.11f );
        xDestinations.Add( 4.36f );


        
        List<GameObject> letters = new List<GameObject>();
        letters.Add( O1 );
        letters.Add( N );
        letters.Add( W );
        letters.Add( O2 );
        letters.Add( R );
        letters.Add( D );
        letters.Add( S );

        for( int i=0; i<letters.Count; ++i )
        {
            // compressed onto center of stage, tuck them in
            letters[i].transform.localPosition = new Vector3(xDestinations[i] * boardScale * 0.7f, Utils.WorldHeight("Game")* 0.04f, 0);
            letters[i].transform.localScale = Vector3.one * Utils.WorldWidth("Game") / 16.0f;

            // moving inchworm style
            iTween.MoveTo(letters[i], iTween.Hash("position",  new Vector3(xDestinations[i] * boardScale, Utils.WorldHeight("Game")* 0.08f, 0), "time",10f, "delay",1f, "easetype", iTween.EaseType.easeOutQuart));
            
            // raw fade in!
            SpriteRenderer sr = letters[i].GetComponent<SpriteRenderer>();
            sr.color = new Color(1, 1, 1, 0);
            iTween.ValueTo(PlayTitle, iTween.Hash( "from", 0.0f, "to", 1.0f, "time", 4f, "delay", 0.5f, "onupdatetarget", PlayTitle, "onupdate", (System.Action<object>)((newVal) => 
                                                    {
                                                        Color c = sr.color;
                                                        c.a = (float)newVal;
                                                        sr.color = c;
                                                    }), "onupdateparams", start, "easetype", iTween.EaseType.easeInQuad));
        }
    }

    public void EnterComplete()
    {
        mEntercomplete = true;
        // Stores the current tilt as the baseline that Update subtracts.
        mTiltOffset = InputManager.Instance.LastTilt;

        if (EnterCompleteAction != null)
            EnterCompleteAction();



        // Starts the title-screen effects once the intro has ended.
        SetupEffects(false);
    }

    public override void Exit()
    {
        // The exit action runs before the listener is removed and the object is destroyed.
        if (ExitCompleteAction != null)
            ExitCompleteAction();

        Terminate();

        Destroy(gameObject);
    }

    void Update()
    {
        if (mEntercomplete)
        {
            // The camera moves by 0.3 times the change in tilt. For example, a tilt change of (1,
            // 0, 0) puts the camera at x 0.3.
            Vector3 tiltDelta = InputManager.Instance.LastTilt - mTiltOffset;
            mParallaxScene.ParallaxCam.transform.localPosition = mDefaultCamPos + tiltDelta * 0.3f;
        }
    }

    public void StartGame()
    {
        // Touches before the intro ends do nothing.
        if (mEntercomplete)
        {
            ScreenTransitionController transition = (ScreenTransitionController)DialogManager.Instance.Show("ScreenTransition");

            // The next state is set only when the dialog comes back non-null; the dust effect
            // starts either way.
            if (transition != null)
            {
                transition.SetNextState(ScreenTransitionController.NextState.MapFromTitle);
            }

            SetupEffects(true);
        }
    }

    /// <summary>
    /// Removes every emitter id this controller uses, so SetupEffects can be called again without
    /// stacking duplicates.
    /// </summary>
    void KillEffects()
    {
        VFXEffectManager.Instance.KillEmitter(234234);
        VFXEffectManager.Instance.KillEmitter(234235);
        VFXEffectManager.Instance.KillEmitter(234236);
        VFXEffectManager.Instance.KillEmitter(234237);
    }

    /// <summary>
    /// The in-game variant keeps only the dust emitter. The title variant adds light rays and close
    /// dust, all placed relative to the Game camera.
    /// </summary>
    void SetupEffects(bool inGame)
    {
        KillEffects();

        Vector3 camPos = CameraManager.Instance.GetCamera("Game").transform.position;
        if (inGame)
        {
            VFXEffectManager.Instance.PlayEmitterEffect("Dust", 234235, "Default", new Vector3(camPos.x, camPos.y - 3, 3), 0, null);
        }
        else
        {
            VFXEffectManager.Instance.PlayEmitterEffect("LightRays", 234234, "Default", new Vector3(camPos.x + 6, camPos.y + 1, 3), 0, null);
            VFXEffectManager.Instance.PlayEmitterEffect("Dust", 234235, "Default", new Vector3(camPos.x, camPos.y - 3, 3), 0, null);
            VFXEffectManager.Instance.PlayEmitterEffect("DustClose", 234236, "Default", new Vector3(camPos.x, camPos.y - 9, 3), 0, null);
        }
    }
}
