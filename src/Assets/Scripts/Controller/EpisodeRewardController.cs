/*
 * Runs the episode reward dialog: a present that opens and reveals up to three reward items, which
 * the player then collects. Initialize reads the episode data, builds the particle effects and
 * moves the panel down 1100 units, and Enter slides it back up. HandleCollect is the button
 * handler, and the same handler moves through three states. The first press grants the reward once
 * and starts the opening animation. A press during the animation skips straight to the final
 * layout. A press after the animation ends removes the dialog. The reward items are created
 * lazily, and MoveRewards and SkipToDisplayReward place them at the FinalDestination set by
 * CreateRewards.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class EpisodeRewardController : DialogController
{
    /// <summary>
    /// Not read or written anywhere in this class.
    /// </summary>
    bool mTwoLineTitle;

    public GameObject Panel;
    public GameObject Darken;
    public Text EventTitle;
    public RectTransform TitleRect;
    public List<Graphic> ColoredGraphics;
    public List<Graphic> TopText;
    public List<Graphic> ButtonImages;

    private RetentionReward mReward;

    public GameObject SpineContainer;
    public Image PresentImage;
    public GameObject InteractableArea;
    public Text ButtonText;

    ParticleSystem mBuildUp;
    ParticleSystem mExplode;
    ParticleSystem mPresentShrapnel;

    /// <summary>
    /// Cue handle returned when the build-up sound starts, kept so that a skip can stop that sound.
    /// </summary>
    private int mSwellSFX;
    private string mPresentName;
    /// <summary>
    /// Holds the reveal tweens built by MoveRewards, so SkipToDisplayReward can kill them.
    /// </summary>
    private TweenComp mOpenComp;
    private SpineAnim mSpineAnim;
    /// <summary>
    /// mOpenSeqPlaying, mFinishedAllAnims and mRewardCollected are the state flags HandleCollect
    /// uses to decide what a press does.
    /// </summary>
    private bool mOpenSeqPlaying;
    private bool mFinishedAllAnims;
    private bool mRewardCollected;
    RectTransform mPanelRect;
    private List<RCRUIController> mRCRUIs = new List<RCRUIController>();

    public override bool Initialize(string name)
    {
        base.Initialize(name);
        // mPanelRect must be set before SetData, which reads its sizeDelta for two-line titles.
        // SetData must run before AnimationSetup, which builds an effect name from mPresentName.
        mPanelRect = Panel.GetComponent<RectTransform>();
        SetData();
        AnimationSetup();

        Darken.GetComponent<Image>().color = new Color(0.0f, 0.0f, 0.0f, 0.0f);

        // Starts 1100 units below its place, so the 1100-unit SlideUp in Enter brings it back.
        MoveBy(Panel, new Vector3(0.0f, -1100.0f, 0.0f));

        return true;
    }

    public override void Terminate()
    {
        base.Terminate();
    }

    public override void Enter()
    {
        base.Enter();
        SlideUp(Panel, 1100.0f, 0.75f, Entered, 0.0f, EaseType.EaseOutQuint);
        Fade(Darken, 0.0f, 0.75f, 0.3f, null, 0.0f, EaseType.EaseOutSine);
    }

    public override void Exit(bool terminate)
    {
        base.Exit(terminate);
        SlideDown(Panel, 1100.0f, 0.5f, null, 0.0f, EaseType.EaseInQuart);
        Fade(Darken, 0.75f, 0.0f, 0.5f, Exited, 0.0f, EaseType.EaseInQuart);
    }

    public override void Exited()
    {
        base.Exited();

        EpisodeManager.Instance.ParseCurrentAndUpcoming();
    }

    public void SetData()
    {
        // Fixed present name used to build the sprite, spine, effect and sound keys.
        mPresentName = "Gigantic2";

        string title = EpisodeManager.Instance.Current.DisplayName;

        for(int i = 0; i < ButtonImages.Count; i++)
        {
            ButtonImages[i].color = ColorUtils.LifeFocusButtonColor(LifeFocusType.Event);
        }

        for (int i = 0; i < TopText.Count; i++)
        {
            TopText[i].color = Utils.HexToColor(EpisodeManager.Instance.Current.Data.UpperTextColor);
        }

        // A '^' title has two lines, so the panel grows by 40 and the title moves up by 40.
        if (title.Contains("^"))
        {
            Vector2 prev = mPanelRect.sizeDelta;
            RectTransform rect = Panel.GetComponent<RectTransform>();
            rect.sizeDelta = new Vector2(prev.x, prev.y + 40.0f);
            Vector2 prevPos = TitleRect.anchoredPosition;
            TitleRect.anchoredPosition = new Vector2(prevPos.x, prevPos.y + 40.0f);
        }

        EventTitle.text = FormatTitle(title);
        Panel.GetComponent<Image>().material = ColorUtils.LargeDialogThemedGradient(LifeFocusType.Event);
        mReward = EpisodeManager.Instance.Current.Data.Prizes;
        PresentImage.sprite = ResourceManager.GetSprite("Present_" + mPresentName);
        mSpineAnim = SpineAnimManager.Instance.GetSpineAnim("PresentSpine_" + mPresentName, SpineContainer.transform);
    }

    private void AnimationSetup()
    {
        List<GameObject> goList = new List<GameObject>();
        goList.Add(ResourceManager.Create("RetEffect_BuildUp"));
        goList.Add(ResourceManager.Create("RetEffect_Explode"));
        goList.Add(ResourceManager.Create("RetEffect_" + mPresentName));

        for (int i = 0; i < goList.Count; i++)
        {
            goList[i].transform.SetParent(SpineContainer.transform);
            goList[i].transform.localPosition = Vector3.zero;

            // Only the build-up effect (index 0) is scaled by the dialog UI scale. The explode
            // effect and the present-specific effect keep unit scale.
            if (i != 1 && i != 2)
            {
                goList[i].transform.localScale = Vector3.one * DialogManager.Instance.UIScale;
            }
            else 
            {
                goList[i].transform.localScale = Vector3.one;
            }
        }

        mBuildUp = goList[0].GetComponent<ParticleSystem>();
        mExplode = goList[1].GetComponent<ParticleSystem>();
        mPresentShrapnel = goList[2].GetComponent<ParticleSystem>();
    }

    public void CreateRewards()
    {
        if (mRCRUIs.Count > 0)
            return;// Ignore if already created

        // Loads the prize data again if CreateRewards runs before it is set.
        if (mReward == null)
            SetData();

        // Only counts 1 to 3 have layouts. Any other count, including 0, logs a warning and
        // creates no items, so mRCRUIs stays empty.
        switch (mReward.Goodies.Count)
        {
            case 1:
                {
                    RCRUIController rew = (RCRUIController)DialogManager.Instance.AddModuleOld("RCRUIModule", this, Panel);
                    rew.SetData(mReward.Goodies[0], true);
                    rew.FinalDestination = new Vector2(0.0f, 10.0f);
                    mRCRUIs.Add(rew);
                    break;
                }
            case 2:
                {
                    RCRUIController rew = (RCRUIController)DialogManager.Instance.AddModuleOld("RCRUIModule", this, Panel);
                    rew.SetData(mReward.Goodies[0], true);
                    rew.FinalDestination = new Vector2(-70.0f, 10.0f);
                    mRCRUIs.Add(rew);

                    RCRUIController rew1 = (RCRUIController)DialogManager.Instance.AddModuleOld("RCRUIModule", this, Panel);
                    rew1.SetData(mReward.Goodies[1], true);
                    rew1.FinalDestination = new Vector2(70.0f, 10.0f);
                    mRCRUIs.Add(rew1);
                    break;
                }
            case 3:
                {
                    RCRUIController rew = (RCRUIController)DialogManager.Instance.AddModuleOld("RCRUIModule", this, Panel);
                    rew.SetData(mReward.Goodies[0], true);
                    rew.FinalDestination = new Vector2(-130.0f, -20.0f);
                    mRCRUIs.Add(rew);

                    RCRUIController rew1 = (RCRUIController)DialogManager.Instance.AddModuleOld("RCRUIModule", this, Panel);
                    rew1.SetData(mReward.Goodies[1], true);
                    rew1.FinalDestination = new Vector2(130.0f, -20.0f);
                    mRCRUIs.Add(rew1);

                    RCRUIController rew2 = (RCRUIController)DialogManager.Instance.AddModuleOld("RCRUIModule", this, Panel);
                    rew2.SetData(mReward.Goodies[2], true);
                    rew2.FinalDestination = new Vector2(0.0f, 40.0f);
                    mRCRUIs.Add(rew2);
                    break;
                }
            default:
                Logger.Log("Warning! Unexpected number of Goodies in RetentionReward!", 2, LogTag.Data);
                break;
        }

        // Each item goes above the panel's other children at half scale. InteractableArea is then
        // raised above the items so it still takes the clicks.
        for(int i = 0; i < mRCRUIs.Count; i++)
        {
            mRCRUIs[i].gameObject.transform.SetAsLastSibling();
            mRCRUIs[i].gameObject.transform.localScale = Vector3.one * 0.5f;
        }

        InteractableArea.transform.SetAsLastSibling();
    }

    public void SkipToDisplayRewardWithBurst()
    {
        if (mExplode != null)
        {
            mExplode.Play();
        }

        if (mPresentShrapnel != null)
        {
            mPresentShrapnel.Play();
        }

        // Stops the build-up sound started in PlayDisplayReward and plays the pop sound that the
        // normal sequence would have played.
        AudioManager.Instance.StopCue(mSwellSFX);

        AudioManager.Instance.PlayCue("Audio/Cues/" + GameUtils.SecondRetSFXName(mPresentName));

        SkipToDisplayReward();
    }

    /// <summary>
    /// Jumps to the end state of the reveal. It kills the tweens, hides the build-up, present
    /// sprite and spine, and places every item at its FinalDestination at scale 1.2, the same scale
    /// MoveRewards ends on.
    /// </summary>
    public void SkipToDisplayReward()
    {
        if (mOpenComp != null)
        {
            mOpenComp.Kill();
        }

        mBuildUp.gameObject.SetActive(false);

        if (mRCRUIs.Count == 0)
            CreateRewards(); 
        
        mSpineAnim.GameObj.SetActive(false);
        PresentImage.gameObject.SetActive(false);

        for (int i = 0; i < mRCRUIs.Count; i++)
        {
            mRCRUIs[i].ShowGlory();
            mRCRUIs[i].SetPosition(new Vector2(mRCRUIs[i].FinalDestination.x, mRCRUIs[i].FinalDestination.y));
            mRCRUIs[i].gameObject.transform.localScale = Vector3.one * 1.2f;
        }
    }

    public void PlayDisplayReward(Action onComplete = null)
    {
        // With a spine, the static present sprite stays visible for 0.1 s after the animated
        // present appears.
        if (mSpineAnim != null)
        {
            Wait.For(0.1f, () => 
            {
                PresentImage.gameObject.SetActive(false);
            });

            mSpineAnim.GameObj.SetActive(true);
        }
        else
        {
            // Without a spine, the first child of the build-up effect is turned off.
            mBuildUp.gameObject.transform.GetChild(0).gameObject.SetActive(false);
        }

        mBuildUp.Play();

        mSwellSFX = AudioManager.Instance.PlayCue("Audio/Cues/" + GameUtils.FirstRetSFXName(mPresentName));

        if (mSpineAnim != null)
        {
            mSpineAnim.PlayAnimation("open", false, () => 
            {
                mSpineAnim.GameObj.SetActive(false);
            });

            // The "pop" event in the open animation sets off the reveal: pop sound, explosions,
            // item creation and the item tweens.
            mSpineAnim.ActionOnEvent("pop", () =>
            {
                AudioManager.Instance.PlayCue("Audio/Cues/" + GameUtils.SecondRetSFXName(mPresentName));

                mExplode.Play();
                mPresentShrapnel.Play();

                if (mRCRUIs.Count == 0)
                    CreateRewards();

                MoveRewards(onComplete);
            });
        }
        else
        {
            // Without a spine, the same reveal starts on a fixed 1.5 s timer. This path does not
            // call CreateRewards, so it moves whatever items already exist.
            Wait.For(1.5f, () => 
            {
                PresentImage.gameObject.SetActive(false);

                AudioManager.Instance.PlayCue("Audio/Cues/" + GameUtils.SecondRetSFXName(mPresentName));

                mExplode.Play();
                mPresentShrapnel.Play();

                MoveRewards(onComplete);
            });
        }
    }

    private void MoveRewards(Action onComplete)
    {
        // Stays 0, so every item's tweens start at the same time.
        float startDelay = 0.0f;
        mOpenComp = Tween.CreateComp("RetentionOpenGift");
        for (int i = 0; i < mRCRUIs.Count; i++)
        {
            mRCRUIs[i].ShowGlory();
            RectTransform popupRect = mRCRUIs[i].gameObject.GetComponent<RectTransform>();
            Vector3 destVec = mRCRUIs[i].FinalDestination;

            // Only the first item's scale sequence carries onComplete, so the callback fires once.
            // The scale goes 1.7 over 0.6 s, then 1.2 over 0.4 s, for 1.0 s in total, which
            // matches the two movement sequences.
            TweenSequence seq1 = mOpenComp.AddSequence(mRCRUIs[i].gameObject, i == 0 ? onComplete : null, startDelay);
            seq1.AddClip(Tween.ScaleTo(Vector3.one * 1.7f, 0.6f, EaseType.EaseOutQuad, 0.0f));
            seq1.AddClip(Tween.ScaleTo(Vector3.one * 1.2f, 0.4f, EaseType.EaseInQuad, 0.0f));

            TweenSequence seq2 = mOpenComp.AddSequence(mRCRUIs[i].gameObject, null, startDelay);
            seq2.AddClip(Tween.UIMoveBy(popupRect, new Vector3(0.0f, 80.0f, 0.0f), 0.3f, EaseType.EaseOutQuad));
            // The vertical move is a hop of +80 and then back down to the destination. Net
            // movement = destVec.y - start y, read when the tween is built. For example, start 0
            // and destination 40 gives +80 then -40, so the item ends at 40.
            seq2.AddClip(Tween.UIMoveBy(popupRect, new Vector3(0.0f, -80.0f + destVec.y - popupRect.anchoredPosition.y, 0.0f), 0.7f, EaseType.EaseInOutQuad));
            
            TweenSequence seq3 = mOpenComp.AddSequence(mRCRUIs[i].gameObject, null, startDelay);
            // The horizontal move is two halves of destVec.x, linear and then eased. It shifts the
            // item by destVec.x from where it starts, so the item ends at destVec.x only if it
            // starts at x 0.
            seq3.AddClip(Tween.UIMoveBy(popupRect, new Vector3(0.5f * destVec.x, 0.0f, 0.0f), 0.3f, EaseType.Linear));
            seq3.AddClip(Tween.UIMoveBy(popupRect, new Vector3(0.5f * destVec.x, 0.0f, 0.0f), 0.7f, EaseType.EaseOutCubic));
        }

        mOpenComp.Play();
    }

    private string FormatTitle(string s)
    {
        string formatted = s.Replace('^', '\n');
        return formatted.ToUpper();
    }

    public void HandleCollect()
    {
        // The reward is granted only on the first press, whatever the animation state.
        if (!mRewardCollected)
        {
            mRewardCollected = true;
            ButtonText.text = "DONE";
            EpisodeManager.Instance.GiveEpisodeReward();
        }

        if (!mOpenSeqPlaying)
        {
            mOpenSeqPlaying = true;
            PlayDisplayReward(FinishedAnimating);
        }
        else
        {
            // A press during the reveal skips to the end and marks the reveal finished at once.
            // The next press closes the dialog.
            if (!mFinishedAllAnims)
            {
                SkipToDisplayRewardWithBurst();
                FinishedAnimating();
            }
            else
            {
                DialogManager.Instance.Remove("EpisodeRewardDialog");
            }
        }
    }

    private void FinishedAnimating()
    {
        mFinishedAllAnims = true;
    }
}
