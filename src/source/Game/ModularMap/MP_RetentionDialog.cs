/*
 * Lays out and animates a daily login calendar in ScrollContent, driven by
 * DailyLoginManager.Instance.Details.TotalDays. It shows past reward rows, today's reward and five
 * future days, stacked downward with negative y from the future rows at the top. SetupNoAnim lays
 * the calendar out and jumps to its final state. SetupForAnim lays it out at the start scroll
 * position and sets PlayRetention, so that EnteredComplete later starts the slide.
 * HandleScreenButton then steps through three stages using the flags mScrollingSettled,
 * mOpenSeqPlaying and mFinishedAllAnims: settle the scroll, claim and open today's present, then
 * skip the present animation.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MP_RetentionController : DialogController
{
    public GameObject ScrollContent;
    public ScrollRect Scroller;
    public Image MainBackground;
    public GameObject MainButton;
    public GameObject Elipses;
    public GameObject MainTitle;
    public GameObject OfflineWarning;
    public GameObject OfflineExplanation;
    public RectTransform ScrollRect;
    [HideInInspector]
    public bool PlayRetention = false;

    /// <summary>
    /// Holds the future reward rows, with the next day first. FadePresents walks this list.
    /// </summary>
    private List<RET_FutureRewardController> mFutureControllers = new List<RET_FutureRewardController>();
    private float mScrollHeight;
    private TweenComp mOpenComp;
    private TweenSequence mOpenSeq;
    private bool mOpenSeqPlaying = false;
    private bool mReadyToCollect = false;

    private RET_TodayRewardController mTodayController;
    /// <summary>
    /// These flags, together with mOpenSeqPlaying, record which stage HandleScreenButton has
    /// reached.
    /// </summary>
    private bool mScrollingSettled = false, mFinishedAllAnims = false;
    private int mSlideSFX;

    /// <summary>
    /// These heights set the layout; each row offset below is a running sum of them.
    /// </summary>
    private float mOldRewardHeight = 130 * 2f;
    private float mFutureHeight = 150 * 2f;
    private float mTodayHeight = 350f;
    private float mTodayAndOldGap = 20f;
    private float mElipsesGap = 150f;

    public override bool Initialize(string name)
    {
        base.Initialize(name);
        return true;
    }

    public override void Exit(bool terminate)
    {
        base.Exit(terminate);
        Exited();
    }

    void CreateAndPlaceRetObjects()
    {
        CanvasScaler Canvas = DialogManager.Instance.UIParent.GetComponent<CanvasScaler>();
        if (Canvas != null)
        {
            int ReferenceHeight = Mathf.RoundToInt(Canvas.referenceResolution.y);
            // Example: a reference height of 1920 gives a viewport height of 1720. Nothing changes
            // if UIParent has no CanvasScaler.
            ScrollRect.sizeDelta = new Vector2(0, ReferenceHeight - 200);
        }
        RectTransform rt = ScrollContent.GetComponent<RectTransform>();

        // From 14 days on, only days 1 to 7 and the three most recent days are drawn, with the
        // ellipsis between them.
        int OldRewardsToDraw = 7;
        int OldRewardsToDrawFromRecent = 3;
        if (DailyLoginManager.Instance.Details.TotalDays < 14)
        {
            // Example: 5 days give 260 * 5 + 4 * 300 + 350 + 100 = 2950.
            mScrollHeight = mOldRewardHeight * DailyLoginManager.Instance.Details.TotalDays + 4 * mFutureHeight + mTodayHeight + 100;
            for(int i = 0; i < DailyLoginManager.Instance.Details.TotalDays; i++)
            {
                RET_OldRewardController OldReward = (RET_OldRewardController)DialogManager.Instance.AddModuleOld("RET_OldRewardModule", this, ScrollContent);
                if (OldReward == null)
                    continue;

                OldReward.SetData(i + 1, DailyLoginManager.Instance.GetReward(i));
                // Older days are placed lower. Example: 5 days and i = 4 give -1200 - 350 - 20 -
                // 260 = -1830, the row just under today.
                OldReward.SetPosition(new Vector2(0, -4 * mFutureHeight - mTodayHeight - mTodayAndOldGap -(DailyLoginManager.Instance.Details.TotalDays - i) * mOldRewardHeight));
            }
        }
        else
        {
            // Example: 260 * 10 + 1200 + 350 + 150 + 100 = 4400.
            mScrollHeight = mOldRewardHeight * (OldRewardsToDrawFromRecent + OldRewardsToDraw) + 4 * mFutureHeight + mTodayHeight + mElipsesGap + 100;
            for (int i = 0; i < OldRewardsToDraw; i++)
            {
                RET_OldRewardController OldReward = (RET_OldRewardController)DialogManager.Instance.AddModuleOld("RET_OldRewardModule", this, ScrollContent);
                OldReward.SetData(i + 1, DailyLoginManager.Instance.GetReward(i));
                // The first seven days sit below the recent rows and the ellipsis gap. Example: i
                // = 0 gives -1200 - 350 - 20 - 150 - 2600 = -4320.
                OldReward.SetPosition(new Vector2(0, -4 * mFutureHeight - mTodayHeight - mTodayAndOldGap - mElipsesGap - (OldRewardsToDraw + OldRewardsToDrawFromRecent - i) * mOldRewardHeight));
            }
            Elipses.SetActive(true);
            // Centers the ellipsis in the gap: -1200 - 350 - 20 - 780 - 75 - 25 = -2450.
            Elipses.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -4 * mFutureHeight - mTodayHeight - mTodayAndOldGap - (OldRewardsToDrawFromRecent) * mOldRewardHeight - (mElipsesGap / 2f) - 25f);
            // Counts down from the latest day through three days; the latest day sits one row
            // under today.
            for (int i = DailyLoginManager.Instance.Details.TotalDays - 1; i >= DailyLoginManager.Instance.Details.TotalDays - OldRewardsToDrawFromRecent; i--)
            {
                RET_OldRewardController OldReward = (RET_OldRewardController)DialogManager.Instance.AddModuleOld("RET_OldRewardModule", this, ScrollContent);
                OldReward.SetData(i + 1, DailyLoginManager.Instance.GetReward(i));
                OldReward.SetPosition(new Vector2(0, -4 * mFutureHeight - mTodayHeight - mTodayAndOldGap - (DailyLoginManager.Instance.Details.TotalDays - i) * mOldRewardHeight));
            }
        }

        if (DailyLoginManager.Instance.Details.TotalDays == 0)
        {
            // Example: 0 days give 1200 + 350 + 100 = 1650, which becomes 1910.
            mScrollHeight += mOldRewardHeight;
        }

        rt.sizeDelta = new Vector2(0, mScrollHeight);

        mTodayController = (RET_TodayRewardController)DialogManager.Instance.AddModuleOld("RET_TodayRewardModule", this, ScrollContent);
        // Today's row sits at -1550. The future rows fill the space above it, up to y 0.
        mTodayController.SetPosition(new Vector2(0, -4 * mFutureHeight - mTodayHeight));

        RET_FutureRewardController NextFuture = (RET_FutureRewardController)DialogManager.Instance.AddModuleOld("RET_FutureRewardModule", this, ScrollContent);
        NextFuture.SetPosition(new Vector2(0, -4 * mFutureHeight));
        // The next day is flagged true and placed at -1200. Days TotalDays+2 to TotalDays+5 follow
        // at -900, -600, -300 and 0.
        NextFuture.SetData(DailyLoginManager.Instance.Details.TotalDays + 1, true);
        mFutureControllers.Add(NextFuture);
        for (int i = 0; i < 4; i++)
        {
            int dayNum = DailyLoginManager.Instance.Details.TotalDays + i + 2;
            RET_FutureRewardController Future = (RET_FutureRewardController)DialogManager.Instance.AddModuleOld("RET_FutureRewardModule", this, ScrollContent);
            Future.SetPosition(new Vector2(0, -(3 - i) * mFutureHeight));
            Future.SetData(dayNum, false);
            mFutureControllers.Add(Future);
        }
    }

    public void SetupNoAnim()
    {
        CreateAndPlaceRetObjects();
        SkipToEnd();
    }

    public void SkipToEnd()
    {
        // Repeat calls do nothing once the animations are finished.
        if (mFinishedAllAnims)
            return;
        mTodayController.SkipToDisplayReward();
        Scroller.enabled = true;
        MainButton.SetActive(false);
        mOpenSeqPlaying = false;
        mFinishedAllAnims = true;
        OfflineWarning.SetActive(false);
        OfflineExplanation.SetActive(false);
        SetContentPos(1.0f);
    }

    public void SetupForAnim()
    {
        PlayRetention = true;
        CreateAndPlaceRetObjects();
        // Only positions the content at the start of the slide; the slide itself starts in
        // EnteredComplete.
        SetContentPos(0.0f);
    }

    public void SetupForOfflineWarning()
    {
        MainButton.SetActive(false);
        MainTitle.SetActive(false);
        OfflineWarning.SetActive(true);
        OfflineExplanation.SetActive(false);
    }

    public void SetupForFullyOffline()
    {
        MainButton.SetActive(false);
        MainTitle.SetActive(false);
        OfflineWarning.SetActive(false);
        OfflineExplanation.SetActive(true);
    }

    public void SetupForGiftAndWarn()
    {
        GenericDialogController warning = (GenericDialogController)DialogManager.Instance.Show("GenericDialog");
        // Shows a generic dialog with the localized text "generic_msg_5", then prepares the
        // animated calendar behind it.
        warning.SetData(CSVManager.Get("GameText", "generic_msg_5", CSVManager.Language));
        SetupForAnim(); //just sets up the daily reward minigame
    }

    public void EnteredComplete()
    {
        // Runs the slide only once per SetupForAnim, because PlayRetention is cleared after
        // starting it.
        if (!PlayRetention)
        {
            return;
        }

        StartAnim();

        PlayRetention = false;
    }

    public void StartAnim()
    {
        mOpenComp = Tween.CreateComp("RetentionOpen");
        // The cue handle is kept so that HandleScreenButton can stop the sound if the slide is cut
        // short.
        mSlideSFX = AudioManager.Instance.PlayCue("Audio/Cues/retcal_slidedown", 300, false);
        // OnScrollSettled runs when the sequence finishes and reveals today's gift.
        mOpenComp.AddSequence(gameObject, () => { OnScrollSettled(); })
            .AddClip(Tween.OnUpdate(SetContentPos, 1.0f, EaseType.EaseInOutCubic, 0.5f))
            .Play();
        mOpenComp.Play();
    }

    public void FadePresents(float f)
    {
        // f 0 leaves the presents opaque and f 1 makes them invisible; only alpha changes.
        float alpha = 1f - f;
        for (int i = 0; i < mFutureControllers.Count; i++)
        {
            Color PresentColor = mFutureControllers[i].Present.color;
            mFutureControllers[i].Present.color = new Color(PresentColor.r, PresentColor.g, PresentColor.b, alpha);
        }
    }

    public void SetContentPos(float f)
    {
        // Example: f 0 gives 300 + 900 + 50 = 1250 and f 1 gives 950, so the slide moves the
        // content down by 300.
        float ContentPosition = ((1.0f - f) * 300) + (3 * mFutureHeight) + 50;
        ScrollContent.transform.localPosition = new Vector3(0, ContentPosition, 0);
    }

    public void HandleScreenButton()
    {
        // First press: if the slide is running, it is stopped, snapped to its end and silenced,
        // and the gift appears at once.
        if (!mScrollingSettled)
        {
            if (mOpenComp != null)
            {
                //kill anims
                mOpenComp.Kill();
                SetContentPos(1.0f);
                AudioManager.Instance.StopCue(mSlideSFX);
            }
            OnScrollSettled(true);
        }
        else if (!mOpenSeqPlaying)
        {
            // Second press: claims the reward. mOpenSeqPlaying is set at once, so later presses
            // cannot claim it again.
            DailyLoginManager.Instance.ClaimReward();
            mOpenSeqPlaying = true;
            mTodayController.PlayDisplayReward(OnPresentSettled);
        }
        else if(!mFinishedAllAnims)
        {
            // Third press, while the present is still animating: jumps to the shown reward and
            // finishes as if the animation had ended.
            mTodayController.SkipToDisplayRewardWithBurst();
            OnPresentSettled();
        }
    }

    public void OnPresentSettled()
    {
        mFinishedAllAnims = true;
        // Scrolling is enabled only after the reward has been shown.
        Scroller.enabled = true;
        MainButton.SetActive(false);
    }

    public void OnScrollSettled(bool quick = false)
    {
        // Both the tween's end and the first button press call this method, so the guard keeps the
        // gift from appearing twice.
        if (mScrollingSettled)
            return;
        mScrollingSettled = true;
        if (quick)
            mTodayController.GiftAppearQuick();
        else
            mTodayController.GiftAppear();
    }
}
