/*
 * Out-of-lives dialog: slides its content up over a cover that fades in. It offers the
 * "OutOfLivesPack" store item through a purchase button module and, when the source is not 0, may
 * offer a reward video for one life. SetData must run after Initialize to record the source, the
 * delegates and the store item. Every outcome removes the dialog by name first. A purchase result
 * then calls the success or fail delegate or opens a review dialog, Cancel resumes the map and
 * fails, and a finished video grants a life and either resumes the map or restarts the level.
 */
using System;
using Analytics;
using UnityEngine;
using UnityEngine.UI;

public class MoreLivesController : DialogController
{
    [Header("Main")]
    public GameObject Content;
    public GameObject Cover;

    [Header("Details")]
    public Text Title;
    public GameObject ButtonArea;

    [Header("Ads")]
    public GameObject WatchAdObject;
    public Button WatchAdBtn;

    public string LifeReward
    {
        get
        {
            // With no item or no rewards, this returns a fixed, non-localized "REFILL +0".
            if (mItem == null || (mItem.Rewards.Count < 1))
            {
                Logger.Log("Error! No reward types associated with the standard OutOfLives pack!");
                return "REFILL +0";
            }
            for (int i = 0; i < mItem.Rewards.Count; i++)
            {
                // Uses the first Life reward. Example: Quantity 5 gives the uppercased localized
                // refill text plus " +5".
                if (mItem.Rewards[i].ID == RCRID.Life)
                {
                    return CSVManager.Get("GameText", "ui_refill", CSVManager.Language).ToUpper() + " +" + mItem.Rewards[i].Quantity;
                }
            }
            Logger.Log("Warning! No Lives associated with the standard OutOfLives Life pack!", Logger.Level.Warn);
            return CSVManager.Get("GameText", "ui_refill", CSVManager.Language).ToUpper() + " +0";
        }
    }

    private StoreItem mItem;
    private long mLevelID;
    private StoreButtonDelegate mSuccessDelegate, mFailDelegate;
    /// <summary>
    /// Source 0 hides the ad option. Any other value may show it. After a video, 1 returns to the
    /// map and any other value restarts the level.
    /// </summary>
    private int _source = 0;
    private bool mCreditOnCancel = false;

    public override bool Initialize(string name)
    {
        base.Initialize(name);
        // Starts 1100 units lower so that SlideUp by 1100 in Enter brings the content into view;
        // the cover starts transparent for the fade.
        MoveBy(Content, new Vector3(0.0f, -1100.0f, 0.0f));
        Content.GetComponent<Image>().material = ColorUtils.GenericMaterial();
        Cover.GetComponent<Image>().color = new Color(0.0f, 0.0f, 0.0f, 0.0f);
        // Title.text holds a text key that is replaced by its localized string. A non-empty title
        // passed to SetData overrides it.
        Title.text = CSVManager.Get("GameText", Title.text, CSVManager.Language);
        WatchAdBtn.onClick.AddListener(OnWatchRewardVideo);
        return true;
    }

    public override void Enter()
    {
        if (Game.Instance.CurrentMapManager != null)
            Game.Instance.CurrentMapManager.Lock();
        // Entered is passed as the slide's callback, so the back-button listener is added only
        // after the slide.
        base.SlideUp(Content, 1100.0f, 0.75f, Entered, 0.2f);
        base.Fade(Cover, 0.0f, 0.75f, 0.3f, null);
        base.Enter();
    }
    public override void Entered()
    {
        base.Entered();
        Signal.AddListener(SigType.BackButton, HandleBackButton);
    }
    public override void Exit(bool terminate)
    {
        base.SlideDown(Content, 1100.0f, 0.5f);
        // Exited runs when the cover fade ends. The back-button listener is removed at once, so
        // the back button cannot reach Cancel during the exit.
        base.Fade(Cover, 0.75f, 0.0f, 0.5f, Exited);

        Signal.RemoveListener(SigType.BackButton, HandleBackButton);
        base.Exit(terminate);
    }

    public void SetData(StoreButtonDelegate successDelegate, StoreButtonDelegate failDelegate, int source, string title = "")
    {
        _source = source;
        if (_source == 0)
        {
            Analytics.Report.LogEvent("buy_more_lives_impression");
            WatchAdObject.SetActive(false);
        }
        else
        {
            Analytics.Report.LogEvent("out_of_lives_impression");
            // The ad button is shown only when ads are allowed, a video is available and the
            // "MoreLives" placement is not capped.
            if (AdPossible())
                WatchAdObject.SetActive(true);
            else
                WatchAdObject.SetActive(false);
        }
        mSuccessDelegate = successDelegate;
        mFailDelegate = failDelegate;
        mItem = StoreManager.Instance.GetStoreItemByUniqueName("OutOfLivesPack");
        if (title != string.Empty)
        {
            Title.text = title;
        }
        // The spend path follows the game state; PurchaseCallBack computes it the same way for
        // telemetry.
        SpendPath path = (Game.Instance.CurrentState == GameState.Level) ? SpendPath.OutOfLivesGame : SpendPath.OutOfLivesMap;
        PurchaseButtonController buy = (PurchaseButtonController)DialogManager.Instance.AddModuleOld("PurchaseButtonModule", this, ButtonArea);
        buy.SetData(mItem, path, PurchaseCallBack);
    }

    private bool AdPossible()
    {
        if (!Analytics.Utils.CanWatchAds())
            return false;
        if (!AdIntegration.RewardVideoAvailable())
            return false;
        if (AdIntegration.IsRewardVideoCapped("MoreLives"))
            return false;
        return true;
    }

    public void PurchaseCallBack(StoreItem item, PurchaseRequestResult result)
    {
        // The dialog is removed before the result is handled.
        DialogManager.Instance.Remove("MoreLivesDialog");
        if (result == PurchaseRequestResult.UnableToFindProduct)
        {
            // Reports the spend event with -1, then opens a review dialog that carries the success
            // delegate.
            TelemetryManager.ProcessSpendGemEvent(mItem, (Game.Instance.CurrentState == GameState.Level) ? SpendPath.OutOfLivesGame : SpendPath.OutOfLivesMap, -1);

            PurchaseReviewController review = (PurchaseReviewController)DialogManager.Instance.Show("PurchaseReviewDialog");
            review.SetData(mItem, mSuccessDelegate);
        }
        else if (result == PurchaseRequestResult.NotNeeded)
        {
            // NotNeeded counts as success. Every other result except UnableToFindProduct calls the
            // fail delegate.
            if (mSuccessDelegate != null)
            mSuccessDelegate();
        }
        else
        {
            if (mFailDelegate != null)
            mFailDelegate();
        }
    }

    public void Cancel()
    {
        // Ignored until the slide-in completes.
        if (!IsEntered)
            return;

        DialogManager.Instance.Remove("MoreLivesDialog");
        if (Game.Instance.CurrentMapManager != null)
            Game.Instance.CurrentMapManager.Resume();
        if (mFailDelegate != null)
            mFailDelegate();
    }

    private void OnWatchRewardVideo()
    {
        // Uses the same placement name that AdPossible checks for its cap.
        AdIntegration.PlayRewardVideo("MoreLives", OnRewardVideoLife);
    }
    private void OnRewardVideoLife(bool result)
    {
        // On a false result the dialog stays open and no life is granted.
        if (result == false)
        {
            Debug.LogWarning("[AdRewardVideo]: Returned false, was there an error or player closed?");
            return;
        }
        HandleAnalytics();
        // Grants one life. Source 1 restores the map HUD and menu and resumes the map; other
        // sources restart the level.
        Inventory.Add(RCRID.Life, 1);
        DialogManager.Instance.Remove("MoreLivesDialog");
        if (_source == 1)
        {
            DialogManager.Instance.Show("MapHUD");
            DialogManager.Instance.Show("MenuPanelDialog");
            if (Game.Instance.CurrentMapManager != null)
                Game.Instance.CurrentMapManager.Resume();
        }
        else
        {
            Game.Instance.RestartLevel();
        }
    }
    void HandleAnalytics()
    {
        // Increments the stored counter, then logs its new value.
        Tracking.Increment("on_reward_video_more_lives", "count");
        Report.LogEvent("on_reward_video_more_lives", "count", Tracking.Int("on_reward_video_more_lives", "count").ToString());
    }
    private void HandleBackButton()
    {

        // The back button is ignored while the shop dialog is active.
        if (!DialogManager.Instance.IsActiveUI("ShopDialog"))
            Cancel();
    }
}
