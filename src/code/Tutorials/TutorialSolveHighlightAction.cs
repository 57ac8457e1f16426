/*
 * Dims the whole game view, highlights the level's objective control and locks the level, as one
 * tutorial step. When the single argument is Tap, it also lets the objective control override its
 * locks and places a pointer just above it. The overlay fades to 0.8 alpha over 0.5 s. End resumes
 * the level and fades the overlay out. EndFadeOut then removes the overlay, the lock override and
 * the pointer.
 */
using UnityEngine;

public class TutorialSolveHighlightAction : BaseAction
{
    public string[] indexStrings;

    private GameObject mDarken;
    private SpriteRenderer mDarkenSprite;

    private TweenSequence FadeAnimation;
    private float startFade;

    private TilePointer mPointer;

    private float mFinalFade = 0.8f;

    public TutorialSolveHighlightAction(string args)
    {
        indexStrings = args.Split(';');

        Initialize();
    }

    public override void Initialize()
    {

    }

    public override void ActiveUpdate()
    {
        
    }

    public override bool Start()
    {
        if(indexStrings.Length != 1)
        {
            Logger.Log("Warning: Your tutorial Reward Action does not have sufficient arguments!", 3, LogTag.Default);
            return false;
        }
        base.Start();

        // Registered in the Alert slot, replacing any action already held there.
        Game.Instance.Tutorials.RegisterAction(TutorialManager.TutorialActionType.Alert, this);
        Game.Instance.Tutorials.UISwitch(false);
        DialogManager.Instance.Hide("GameHUD");
        Game.Instance.Tutorials.GameHUDHidden = true;

        Game.Instance.Tutorials.HighlightActive = true;

        mDarken = ResourceManager.Create("BoardDarken");
        mDarkenSprite = mDarken.GetComponent<SpriteRenderer>();
        mDarkenSprite.color = new Color(0f, 0f, 0f, 0f);
        Vector3 pos = CameraManager.Instance.GetCameraObject("Game").transform.position;
        mDarken.transform.position = new Vector3(pos.x, pos.y, 0f);
        // Scaled to the world span of the Game camera so it covers the full view.
        Vector3 size = Utils.WorldTopRight("Game") - Utils.WorldBottomLeft("Game");
        mDarken.transform.localScale = new Vector3(size.x, size.y, 1f);

        FadeAnimation = Tween.CreateSequence("fade", mDarken, EndFadeIn, 0f);
        FadeAnimation.AddClip(Tween.OnUpdate(FadeIn, 0.5f));
        FadeAnimation.Play();

        Game.Instance.CurrentLevel.Goals.ObjectiveControl.Highlight(true);
        Game.Instance.CurrentLevel.Lock();

        if(indexStrings.Length > 0 && indexStrings[0] == "Tap")
        {
            Game.Instance.CurrentLevel.Goals.ObjectiveControl.OverrideLocks();
            Vector3 po = Game.Instance.CurrentLevel.Goals.ObjectiveControl.gameObject.transform.position + new Vector3(0f, 0.5f, 0f);
            GameObject g = ResourceManager.Create("TilePointer");
            mPointer = g.GetComponent<TilePointer>();
            mPointer.Initialize(po, true);
        }

        return true;
    }

    public void FadeIn(float val)
    {
        float f = val * mFinalFade;
        mDarkenSprite.color = new Color(0f, 0f, 0f, f);
        // Recording the alpha reached lets FadeOut start from it even if the fade-in was cut
        // short. For example, stopping at val 0.5 records 0.4, and FadeOut at val 0.5 then gives
        // 0.2.
        startFade = f;
    }

    public void FadeOut(float val)
    {
        float f = Mathf.Lerp(startFade, 0f, val);
        mDarkenSprite.color = new Color(0f, 0f, 0f, f);
    }

    public void EndFadeIn()
    {
        // Nulling marks the fade-in as finished, so End does not kill it.
        FadeAnimation = null;
    }

    public void EndFadeOut()
    {
        GameObject.Destroy(mDarken);
        Game.Instance.CurrentLevel.Goals.ObjectiveControl.EndLockOverrides();
        if(mPointer != null)
        {
           GameObject.Destroy(mPointer.gameObject);
        }
    }

    public override void End()
    {
        base.End();
        Game.Instance.CurrentLevel.Resume(false, false);
        if(FadeAnimation != null)
        {
            FadeAnimation.ForceKill();
        }
        FadeAnimation = Tween.CreateSequence("fade", mDarken, EndFadeOut, 0f);
        FadeAnimation.AddClip(Tween.OnUpdate(FadeOut, 0.5f));
        FadeAnimation.Play();
    }

    public override bool CanStart()
    {
        return true;
    }
}
