/*
 * Runs the screen shown when a level fails by running out of moves, running out of time, or
 * failing a solve. It offers a paid continue, a rewarded video for extra moves or time, or giving
 * up. SetData must run first to pick the fail case: it records mFail, looks up the continue store
 * item, builds the purchase button and wires the ad button. Enter hides the game HUDs, locks the
 * level and slides the panels back from the offsets Initialize applied; Exit reverses this. Exited
 * restores the HUDs only when a paid moves or time continue set mShowHudOnExit. The back button
 * gives up the level unless a lives, purchase review or shop dialog is on top.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

//================================================================================
//  LevelContinueController
//================================================================================
public class LevelContinueController : DialogController
{
    [Header("Main")]
    public GameObject Panel;
    /// <summary>
    /// Overlay faded in to 0.92 for a failed solve and deactivated for out of moves or time; Exit
    /// fades it from 0.92 to 0.
    /// </summary>
    public GameObject Darken;

    [Header("Options")]
    public GameObject OptionsPanel;
    public GameObject Cost;
    public GameObject ButtonArea;
    public GameObject ContinueButton;
    public GameObject GiveUpButton;

    /// <summary>
    /// Shown only when SetData found a moves or time continue item and AdsPossible allows that ad
    /// placement.
    /// </summary>
    [Header("WatchAd")]
    public GameObject WatchAdObject;
    public Button WatchAdBtn;
    public Text WatchAdText;

    [Header("TopHUD")]
    public GameObject TopContent;
    public GameObject TopLeft;
    public GameObject TopRight;

    [Header("LineBreak")]
    public GameObject LineBreak;
    public GameObject Embellishment;

    /// <summary>
    /// CBInitialize hides StillButterfly, shows Butterfly and moves ButterflyControl along a
    /// randomized path.
    /// </summary>
    public GameObject StillButterfly;
    public GameObject Butterfly;
    public GameObject ButterflyControl;

    public Text FailLetter;

    [Header("Result Container")]
    public GameObject Title;
    public Text SimpleTitle;
    public Text NoLetterText;

    [Header("Themes")]
    public List<Graphic> ThemeColoredObjects;

    /// <summary>
    /// Text for the "ContinueCost" UI binding: the first cost quantity of the item chosen by
    /// SetData. Before SetData, or when no item was found, it logs an error and falls back to
    /// Globals.ContinueCost.
    /// </summary>
    public string ContinueCost
    {
        get
        {
            if (mItem == null)
            {
                Logger.Log("Error! Could not find ContinueMoves Pack for levelContinue Dialog!", Logger.Level.ERROR);
                return Globals.ContinueCost.ToString();
            }
            return mItem.Costs[0].Quantity.ToString();
        }
    }

    /// <summary>
    /// ShowSimpleTitle and ShowSolveTitle are always opposites. SetData refreshes both bindings
    /// after storing mFail. Because mFail defaults to OutOfMoves, the simple title is the one shown
    /// until SetData says otherwise.
    /// </summary>
    public bool ShowSimpleTitle
    {
        get { return mFail != FailType.FailedSolve; }
    }

    public bool ShowSolveTitle
    {
        get { return mFail == FailType.FailedSolve; }
    }

    private RectTransform mFrame;
    private SpriteRenderer mDarken;

    #region DialogController Implementation

    //--------------------------------------------------------------------------
    //  Initialize
    //--------------------------------------------------------------------------
    public override bool Initialize(string name)
    {
        base.Initialize(name);

        // Lives and gems modules fill the two top corners of TopContent.
        FillInventory();

        // Pushes the options panel 1000 units down and the top bar 200 units up. Enter slides each
        // back by the same distance, so an offset changed here needs the matching Enter distance
        // changed too.
        MoveBy(OptionsPanel, new Vector3(0f, -1000f, 0f));
        MoveBy(TopContent, new Vector3(0f, 200f, 0f));

        for (int i = 0; i < ThemeColoredObjects.Count; i++)
        {
            ThemeColoredObjects[i].color = ColorUtils.SolveButtonColor(Game.Instance.Progress.GetThemeOfLevel(Globals.Level.Data.ID));
        }

        return true;
    }

    //--------------------------------------------------------------------------
    //  Terminate
    //--------------------------------------------------------------------------
    public override void Terminate()
    {
        base.Terminate();
    }

    //--------------------------------------------------------------------------
    //  Enter
    //--------------------------------------------------------------------------
    public override void Enter()
    {
        base.Enter();

        // The HUDs stay hidden for the life of the dialog; only Exited can show them again, and
        // only when mShowHudOnExit is set.
        DialogManager.Instance.Hide("GameHUD");
        DialogManager.Instance.Hide("GameInfoHUD");
        Game.Instance.CurrentLevel.Lock();
        // Raises the quote above the dialog layers while the dialog is open; Exited resets its
        // sorting order.
        Game.Instance.CurrentLevel.Quote.GameQuoteType.SetSortingOrder(800);

        // Paired with the RemoveListener in Exit, so back presses reach HandleBackButton only
        // while the dialog is shown.
        Signal.AddListener(SigType.BackButton, HandleBackButton);

        // The embellishment starts at zero scale and the line break starts collapsed only on x, so
        // the line grows sideways. Both scale to full size, staggered by the 0.2 and 0.4 values
        // passed to CreateSequence.
        Embellishment.transform.localScale = new Vector3(0f, 0f, 0f);

        Tween.CreateSequence("BFlyGrow", Embellishment, null, 0.2f)
            .AddClip(Tween.ScaleTo(Vector3.one, 0.75f, EaseType.EaseOutBack, 0f))
            .Play();

        LineBreak.transform.localScale = new Vector3(0f, 1f, 1f);

        Tween.CreateSequence("LineGrow", LineBreak, null, 0.4f)
            .AddClip(Tween.ScaleTo(Vector3.one, 0.75f, EaseType.EaseOutQuint, 0f))
            .Play();

        FadeContents(Title, 0f, 1f, 0.5f, null, 0.5f, EaseType.EaseInSine);

        // Entered is the completion callback of the options panel slide, so the entered signal
        // goes out once that panel has arrived.
        SlideUp(OptionsPanel, 1000f, 1f, Entered, 0.8f, EaseType.EaseOutQuint);
        SlideDown(TopContent, 200f, 0.5f, null, 1f, EaseType.EaseOutQuint);

        // The level music is interrupted here and resumed in Exit.
        AudioManager.Instance.PlayCue("Audio/Cues/GameFailedStinger");
        MusicManager.Instance.InterruptLevelMusic("Score_Failed");
    }

    //--------------------------------------------------------------------------
    //  Entered
    //--------------------------------------------------------------------------
    public override void Entered()
    {
        base.Entered();

        // Tells listeners the dialog has finished its entrance.
        Signal.Send(SigType.LevelContinueDialogEntered);
    }

    //--------------------------------------------------------------------------
    //  Exit
    //--------------------------------------------------------------------------
    public override void Exit(bool terminate)
    {
        base.Exit(terminate);

        // Exited is chained to the top bar slide, so the HUD restore and sorting-order reset wait
        // for that animation.
        SlideUp(TopContent, 200f, 0.35f, Exited, 0f, EaseType.EaseInQuart);
        FadeContents(Panel, 1f, 0f, 0.25f, null, 0f, EaseType.EaseOutQuart);

        // Undoes the button highlight and lock overrides that SetData applies for out of moves or
        // time; a failed solve never applies them.
        if (mFail != FailType.FailedSolve)
        {
            Game.Instance.CurrentLevel.Goals.HighlightButtonWithFade(false);
            Game.Instance.CurrentLevel.Goals.ObjectiveControl.EndLockOverrides();
        }

        Fade(Darken, 0.92f, 0f, 0.5f, null, 0f, EaseType.EaseInQuart);

        // Removes the listener added in Enter.
        Signal.RemoveListener(SigType.BackButton, HandleBackButton);

        MusicManager.Instance.ResumeLevelMusic();
    }

    //--------------------------------------------------------------------------
    //  Exited
    //--------------------------------------------------------------------------
    public override void Exited()
    {
        // Undoes the sorting order of 800 set in Enter.
        Game.Instance.CurrentLevel.Quote.GameQuoteType.ResetSortingOrder();

        // Quitting and a solve continue clear this flag, and the ad reward paths never set it.
        if (mShowHudOnExit)
        {
            DialogManager.Instance.Show("GameHUD");
            DialogManager.Instance.Show("GameInfoHUD");
        }

        base.Exited();
    }

    #endregion

    #region Methods

    //--------------------------------------------------------------------------
    //  SetData
    //--------------------------------------------------------------------------
    public void SetData(FailType fail, LetterType letter = LetterType.None)
    {
        // Stored first because the title properties, Exit and PurchaseCallback all branch on
        // mFail.
        mFail = fail;

        // A purchase button module is added under ButtonArea on each call.
        PurchaseButtonController ctrl = (PurchaseButtonController)DialogManager.Instance.AddModuleOld("PurchaseButtonModule", this, ButtonArea);

        // This label stays "Item Unavailable" when the moves or time store item is not found.
        string name = "Item Unavailable";
        SpendPath spendPath = SpendPath.None;

        switch (fail)
        {
        case (FailType.OutOfMoves):
            Analytics.Report.LogEvent("out_of_moves_impression");
            Darken.SetActive(false);
            Game.Instance.CurrentLevel.Goals.HighlightButtonWithFade(true);
            Game.Instance.CurrentLevel.Goals.ObjectiveControl.OverrideLocks();
            SimpleTitle.text = CSVManager.Get("GameText", "out_of_moves").ToUpper();
            spendPath = SpendPath.LevelOutOfMoves;
            // Picks a tiered store slot from the number of continues already used, capped at 5.
            // ContinueCount 0 gives "ContinueMoves1"; ContinueCount 6 gives 7, which is capped to
            // "ContinueMoves5".
            mItem = StoreManager.Instance.GetStoreItemForStoreSlot("ContinueMoves" + (Globals.Level.ContinueCount + 1 > 5 ? 5 : Globals.Level.ContinueCount + 1));

            if (mItem != null)
            {
                // The label shows the first reward quantity: a reward of 5 gives "+5 " followed by
                // the uppercased moves text.
                name = "+" + mItem.Rewards[0].Quantity.ToString() + " " + CSVManager.Get("GameText", "ui_moves").ToUpper();
                if (AdsPossible("MoreMoves"))
                {
                    WatchAdObject.SetActive(true);
                    // The advertised +3 matches the 3 moves granted in OnRewardVideoMoves.
                    // RemoveAllListeners keeps repeated SetData calls from stacking click
                    // handlers.
                    WatchAdText.text = "+3 MOVES";
                    WatchAdBtn.onClick.RemoveAllListeners();
                    WatchAdBtn.onClick.AddListener(OnWatchAdMoves);
                }
                else
                {
                    WatchAdObject.SetActive(false);
                }
            }
            break;
        case (FailType.OutOfTime):
            Analytics.Report.LogEvent("out_of_time_impression");
            Darken.SetActive(false);
            Game.Instance.CurrentLevel.Goals.HighlightButtonWithFade(true);
            Game.Instance.CurrentLevel.Goals.ObjectiveControl.OverrideLocks();
            SimpleTitle.text = CSVManager.Get("GameText", "out_of_time").ToUpper();
            spendPath = SpendPath.LevelOutOfMoves;
            // Same tiering as for moves, using the "ContinueTime" slots capped at 5.
            mItem = StoreManager.Instance.GetStoreItemForStoreSlot("ContinueTime" + (Globals.Level.ContinueCount + 1 > 5 ? 5 : Globals.Level.ContinueCount + 1));

            if (mItem != null)
            {
                name = "+" + mItem.Rewards[0].Quantity.ToString() + " " + CSVManager.Get("GameText", "ui_seconds").ToUpper();
                if(AdsPossible("MoreTime"))
                {
                    WatchAdObject.SetActive(true);
                    // The advertised +5 matches the 5 passed to LevelContinue in
                    // OnRewardVideoTime.
                    WatchAdText.text = "+5 TIME";
                    WatchAdBtn.onClick.RemoveAllListeners();
                    WatchAdBtn.onClick.AddListener(OnWatchAdTime);
                }
                else
                {
                    WatchAdObject.SetActive(false);
                }
            }
            break;
        case (FailType.FailedSolve):
            Analytics.Report.LogEvent("failed_solve_impression");
            // Only the failed-solve case dims the board; this fade ends at the 0.92 that Exit
            // fades from.
            Fade(Darken, 0f, 0.92f, 0.3f, null, 0f, EaseType.EaseOutSine);
            name = CSVManager.Get("GameText", "keep_solving").ToUpper();
            spendPath = SpendPath.BuyAnotherSolve;
            // Shows the enum name of the letter that was not in the quote.
            FailLetter.text = letter.ToString();
            NoLetterText.text = CSVManager.Get("GameText", "there_is_no");
            // Solve continues use a single slot with no tiering, and never offer an ad.
            mItem = StoreManager.Instance.GetStoreItemForStoreSlot("ContinueSolve");
            WatchAdObject.SetActive(false);
            break;
        default:
            // Any other fail type gets an empty label and no spend path, and mItem keeps whatever
            // value it had before.
            spendPath = SpendPath.None;
            name = "";
            Logger.Log(fail + " is not a fail type supported by LevelContinueDialog!", Logger.Level.ERROR);
            break;
        }

        // The purchase button reports its outcome back through PurchaseCallback.
        ctrl.SetData(mItem, spendPath, PurchaseCallback, true, name);

        // Bindings are refreshed only after mItem and mFail are set, so they read the new values.
        UIBindings.Instance.Refresh("ContinueCost");
        UIBindings.Instance.Refresh("ContinueMoves");
        UIBindings.Instance.Refresh("ShowSimpleTitle");
        UIBindings.Instance.Refresh("ShowSolveTitle");
    }

    //--------------------------------------------------------------------------
    //  CBInitialize
    //--------------------------------------------------------------------------
    public void CBInitialize()
    {
        Logger.Log("Initializing Colored Butterfly Animation.", Logger.Level.DEBUG);
        
        // The "fly" animation is frozen at timeScale 0 while the path is built. It starts together
        // with the swap from the still butterfly.
        SkeletonAnimation butterflyAnimation = Butterfly.GetComponentInChildren<SkeletonAnimation>();
        butterflyAnimation.AnimationName = "fly";
        butterflyAnimation.timeScale = 0f;
        // Rotation is -60 to 60 degrees. The integer Range(0, 10) yields 0 to 9 and flips on 5 to
        // 9, which is half the cases. The path index is 1, 2 or 3, since the upper bound is
        // exclusive.
        float randomRotation = Random.Range(-60f, 60f);
        bool flipAxis = Random.Range(0, 10) > 4;
        int pathChoice = Random.Range(1, 4);
        Vector3[] path = Game.Instance.GetAnimationPath("FlyPath" + pathChoice);
        for (int i = 0; i < path.Length; i++)
        {
            // Randomly rotate node # i by correct angle
            path[i] = Utils.RotatePointAroundPivot(path[i], Vector3.zero, new Vector3(0f, 0f, randomRotation));

            // Randomly flip x of node # i.
            if (flipAxis)
            {
                path[i] = new Vector3(-path[i].x, path[i].y, path[i].z);
            }

            // Each node becomes the butterfly's position plus the rotated, optionally mirrored
            // offset scaled by 1.5. With no rotation and a flip, an offset of (1,0,0) becomes
            // position + (-1.5,0,0).
            path[i] = (Butterfly.transform.position + (path[i] * 1.5f));
        }

        StillButterfly.SetActive(false);
        Butterfly.SetActive(true);
        butterflyAnimation.timeScale = 1f;
        
        // Moves along the world-space path in 1.5 seconds at linear speed, facing along it, then
        // sends "End" to this dialog's GameObject.
        Hashtable args = iTween.Hash("path", path, "orienttopath", true, "movetoPath", false, "islocal", false, "time", 1.5f, "easetype", iTween.EaseType.linear, "oncompletetarget", gameObject, "oncomplete", "End");
        iTween.MoveTo(ButterflyControl, args);
    }

    #endregion

    #region Private

    //--------------------------------------------------------------------------
    //  FillInventory
    //--------------------------------------------------------------------------
    private void FillInventory()
    {
        AddModule("LivesModule", TopLeft, Vector2.zero);
        AddModule("GemsModule", TopRight, Vector2.zero);
    }

    //--------------------------------------------------------------------------
    //  LoseFocus
    //--------------------------------------------------------------------------
    public void LoseFocus()
    {
        // LoseFocus and GainFocus slide the top bar out and back by the same 200 units as the
        // Initialize offset.
        SlideUp(TopContent, 200f, 0.5f, null, 0f, EaseType.EaseInQuad);
    }

    //--------------------------------------------------------------------------
    //  GainFocus
    //--------------------------------------------------------------------------
    public void GainFocus()
    {
        SlideDown(TopContent, 200f, 0.5f, null, 0f, EaseType.EaseOutQuad);
    }

    //--------------------------------------------------------------------------
    //  Currently only used for MoreMoves/MoreTime Payouts
    //--------------------------------------------------------------------------
    private bool AdsPossible(string placement)
    {
        // Perm cap, used up video ad this game, cannot get ads normally, or capped for the day.
        if(!Analytics.Utils.CanWatchAds() || Game.Instance.CurrentLevel.RanAd || !AdIntegration.RewardVideoAvailable() || AdIntegration.IsRewardVideoCapped(placement)) return false;
        // Reached only when ads are allowed, no ad has run this level, a reward video is loaded
        // and the placement is not capped.
        return true;
    }

    //--------------------------------------------------------------------------
    //  OnWatchAdMoves()
    //--------------------------------------------------------------------------
    private void OnWatchAdMoves()
    {
        // OnRewardVideoMoves receives the video's result.
        AdIntegration.PlayRewardVideo("MoreMoves", OnRewardVideoMoves);
    }

    //--------------------------------------------------------------------------
    //  OnRewardVideoMoves()
    //--------------------------------------------------------------------------
    private void OnRewardVideoMoves(bool result)
    {
        // A false result grants nothing and leaves the dialog open, so the player can still pay or
        // give up.
        if(!result)
        {
            Debug.LogWarning("[AdRewardVideo]: Returned false, was there an error or player closed?");
            return;
        }

        HandleAnalyticsMoves();
        // RanAd makes AdsPossible refuse any further ad in this level. The continue adds 3 moves
        // before the dialog is removed.
        Game.Instance.CurrentLevel.RanAd = true;
        Game.Instance.CurrentLevel.LevelContinue(3);
        DialogManager.Instance.Remove("LevelContinueDialog"); 
    }

    //--------------------------------------------------------------------------
    //  HandleAnalyticsMoves
    //--------------------------------------------------------------------------
    private void HandleAnalyticsMoves()
    {
        Analytics.Tracking.Increment("on_reward_video_more_moves", "count");
        // Increments a tracked counter and logs its new total with the event.
        Analytics.Report.LogEvent("on_reward_video_more_moves", "count", Analytics.Tracking.Int("on_reward_video_more_moves", "count").ToString());
    }

    //--------------------------------------------------------------------------
    //  OnWatchAdTime()
    //--------------------------------------------------------------------------
    private void OnWatchAdTime()
    {
        // OnRewardVideoTime receives the video's result.
        AdIntegration.PlayRewardVideo("MoreTime", OnRewardVideoTime);
    }

    //--------------------------------------------------------------------------
    //  OnRewardVideoTime()
    //--------------------------------------------------------------------------
    private void OnRewardVideoTime(bool result)
    {
        if(!result)
        {
            // As with moves, a false result keeps the dialog open and grants nothing.
            Debug.LogWarning("[AdRewardVideo]: Returned false, was there an error or player closed?");
            return;
        }

        HandleAnalyticsTime();
        Game.Instance.CurrentLevel.RanAd = true;
        // The true flag marks the 5 as time, as the paid continue does for OutOfTime.
        Game.Instance.CurrentLevel.LevelContinue(5, true);
        DialogManager.Instance.Remove("LevelContinueDialog"); 
    }

    //--------------------------------------------------------------------------
    //  HandleAnalyticsTime()
    //-------------------------------------------------------------------------
    private void HandleAnalyticsTime()
    {
        Analytics.Tracking.Increment("on_reward_video_more_time", "count");
        // Same counting scheme as the moves reward, kept under its own key.
        Analytics.Report.LogEvent("on_reward_video_more_time", "count", Analytics.Tracking.Int("on_reward_video_more_time", "count").ToString());
    }

    //--------------------------------------------------------------------------
    //  HandleQuitGame
    //--------------------------------------------------------------------------
    public void HandleQuitGame()
    {
        DialogManager.Instance.Remove("LevelContinueDialog");
        // Cleared so Exited leaves the HUDs hidden. LevelGiveUp is told whether the level came
        // from the editor.
        mShowHudOnExit = false;
        Game.Instance.CurrentLevel.LevelGiveUp(Globals.Level.Source == LevelSource.Editor);
    }

    //--------------------------------------------------------------------------
    //  PurchaseCallback
    //--------------------------------------------------------------------------
    public void PurchaseCallback(StoreItem requestItem, PurchaseRequestResult result)
    {
        // Only the UnableToFindProduct result removes the dialog and grants the continue here; any
        // other result only re-applies lock overrides for out of moves or time.
        if (result == PurchaseRequestResult.UnableToFindProduct)
        {
            DialogManager.Instance.Remove("LevelContinueDialog");

            // Continue/Buy another solve continue
            if (mFail == FailType.FailedSolve)
            {
                TelemetryManager.ProcessSpendGemEvent(mItem, SpendPath.BuyAnotherSolve);
                // Solve continues hand control to the solve HUD instead of the game HUDs.
                SolveHudController SHC = (SolveHudController)DialogManager.Instance.Show("SolveHUD");
                mShowHudOnExit = false;
                SHC.PurchasedContinue();
            }
            else
            {
                // Lets Exited bring back the game HUDs once the exit animation finishes.
                mShowHudOnExit = true;

                // Continue Game
                TelemetryManager.ProcessSpendGemEvent(mItem, SpendPath.LevelOutOfMoves);
                
                // With no rewards on the item, the fallback is Globals.ContinueMoves for out of
                // moves or Globals.ContinueTime otherwise; if the item has rewards, its first
                // reward quantity is granted instead.
                if(mItem.Rewards.Count < 1)
                {
                    mMoreMoves = mFail == FailType.OutOfMoves ? Globals.ContinueMoves : Globals.ContinueTime;
                }
                else
                {
                    mMoreMoves = mItem.Rewards[0].Quantity;
                }

                // The second argument is true only for out of time, so the amount is applied as
                // time.
                Game.Instance.CurrentLevel.LevelContinue(mMoreMoves, mFail == FailType.OutOfTime);
            }
        }
        else
        {
            if(mFail != FailType.FailedSolve)
            {
                // Re-applies the overrides so the objective buttons stay usable while the dialog
                // remains.
                Game.Instance.CurrentLevel.Goals.ObjectiveControl.OverrideLocks();
            }
        }
    }

    //--------------------------------------------------------------------------
    //  HandleBackButton
    //  - Done this way because we don't have a previous dialog to move back.
    //  - AKA Cannot call PrevDialog.OnBackClick().
    //--------------------------------------------------------------------------
    private void HandleBackButton()
    {
        // The back press quits the level only when none of these dialogs is active, leaving it to
        // them otherwise.
        if(!DialogManager.Instance.IsActiveUI("MoreLivesDialog")
            && !DialogManager.Instance.IsActiveUI("PurchaseReviewDialog")
            && !DialogManager.Instance.IsActiveUI("ShopDialog"))
        {
            HandleQuitGame();
        }
    }

    #endregion

    /// <summary>
    /// Amount granted by the most recent paid moves or time continue.
    /// </summary>
    private int mMoreMoves;
    private bool mShowHudOnExit;
    /// <summary>
    /// OutOfMoves until SetData stores the actual fail type.
    /// </summary>
    private FailType mFail = FailType.OutOfMoves;
    private StoreItem mItem;
}
