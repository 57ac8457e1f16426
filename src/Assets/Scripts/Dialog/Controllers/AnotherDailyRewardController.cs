/*
 * Dialog that offers a daily reward present and lets the player watch a reward video to collect
 * the item inside it. SetData picks the present sprite tier from the present name and stores the
 * reward, and the close, decline and collect buttons each remove the dialog. A successful video
 * logs analytics, adds one of the item to the inventory and plays a reveal. In the reveal, texts
 * and buttons fade, the present slides to the centre while the panel shrinks to 350 high, and
 * BurstReward then pops it with particles and sound and shows the reward with a collect button.
 */
using UnityEngine;
using UnityEngine.UI;

public class AnotherDailyRewardController : DialogController
{
    // Gifts

    [Header("Gifts")]
    [SerializeField]
    private Image _presentImage;

    [SerializeField]
    private GameObject _rewardObject;

    [SerializeField]
    private Image _rewardImage;

    // Texts

    [Header("Texts")]
    [SerializeField]
    private RectTransform _texts;

    [SerializeField]
    private Text _upperText;

    [SerializeField]
    private Text _lowerText;

    // Buttons

    [Header("Buttons")]
    [SerializeField]
    private RectTransform _buttons;

    [SerializeField]
    private Button _watchAdBtn;
    [SerializeField]
    private Button _noWatchBtn;
    [SerializeField]
    private Button _closeBtn;
    [SerializeField]
    private Button _collectBtn;

    // Panel

    [Header("Panel")]
    [SerializeField]
    private GameObject _panel;

    [SerializeField]
    private Image _panelImage;

    [SerializeField]
    private Material _panelMaterial;

    [SerializeField]
    private Color _upperLeftColor;

    [SerializeField]
    private Color _lowerRightColor;

    /// <summary>
    /// Present name from SetData; it also selects the sound cue played in BurstReward.
    /// </summary>
    private string _present;

    private RCRID _rewardItem;

    public override bool Initialize(string name)
    {
        // Setup background color
        Material mat = Instantiate(_panelMaterial);
        mat.SetColor("_OuterColor", _upperLeftColor);
        mat.SetColor("_InnerColor", _lowerRightColor);
        _panelImage.material = mat;

        // Setup buttons
        _closeBtn.onClick.AddListener(OnCloseDialog);

        _noWatchBtn.onClick.AddListener(OnCloseDialog);

        _collectBtn.onClick.AddListener(OnCloseDialog);

        _watchAdBtn.onClick.AddListener(OnWatchVideo);

        return base.Initialize(name);
    }

    public override void Enter()
    {
        base.Enter();

        FadeInAnimation(Entered);
    }

    public override void Exit(bool terminate)
    {
        base.Exit(terminate);

        FadeOutAnimation(Exited);
    }

    public void SetData(string present, RCRID reward)
    {
        _present = present;

        _rewardItem = reward;

        _presentImage.sprite = GetHolidayPresent(present);
    }

    private void FadeInAnimation(System.Action onComplete)
    {
        this.gameObject.FadeIn(0.5F, EaseMode.In, EaseFunctionType.Quadratic, 0F);

        _panel.AnimateScaleTo(Vector3.one, 1, EaseMode.Out, EaseFunctionType.OverAndBack, Vector3.zero);

        // Entered fires after the 0.5 s fade, while the 1 s scale animation on the panel is still
        // running.
        Wait.For(0.5F, onComplete);
    }

    private void FadeOutAnimation(System.Action onComplete)
    {
        this.gameObject.FadeOut(0.33F, EaseMode.Out, EaseFunctionType.Quadratic, 0F);

        Wait.For(0.33F, onComplete);
    }

    private void SlideRewardDown()
    {
        _rewardImage.sprite = GetRewardSprite();

        // Disabling both ad buttons stops a second video from starting during the reveal.
        _watchAdBtn.interactable = false;

        _noWatchBtn.interactable = false;

        _texts.gameObject.FadeOut(0.33F, EaseMode.Out, EaseFunctionType.Quadratic, 0F);

        _buttons.gameObject.FadeOut(0.33F, EaseMode.Out, EaseFunctionType.Quadratic, 0F);

        // BurstReward runs when this 1.5 s move completes, the same length as the panel resize
        // below.
        _presentImage.gameObject.AnimateUIPositionTo(new Vector2(0F, 0F), 1.5F, EaseMode.InOut, EaseFunctionType.Cubic, null, 0F, BurstReward);

        RectTransform rect = _panel.GetComponent<RectTransform>();

        rect.AnimateSizeTo(new Vector2(rect.sizeDelta.x, 350F), 1.5F, EaseMode.InOut, EaseFunctionType.Cubic, (Vector3)rect.sizeDelta);
    }

    private void BurstReward()
    {
        _presentImage.gameObject.AnimateScaleTo(new Vector3(0,0,0), 0.5F, EaseMode.Out, EaseFunctionType.Exponential);

        var effect = ResourceManager.Create("RetEffect_Explode");

        // Parented without keeping world position, so the effect sits in the panel's local space.
        effect.transform.SetParent(_panel.transform, false);

        effect.GetComponent<ParticleSystem>().Play();

        AudioManager.Instance.PlayCue("Audio/Cues/" + GameUtils.SecondRetSFXName(_present), 0, false);

        _rewardObject.SetActive(true);

        _rewardObject.AnimateScaleTo(Vector3.one, 0.5F, EaseMode.Out, EaseFunctionType.Exponential, Vector3.zero);

        _collectBtn.gameObject.SetActive(true);

        _collectBtn.gameObject.FadeIn(0.33F, EaseMode.In, EaseFunctionType.Quadratic, 0F);
    }

    private Sprite GetRewardSprite()
    {
        return ResourceManager.GetSprite(GameUtils.RCRIDToImageName(_rewardItem));
    }

    private Sprite GetHolidayPresent(string present)
    {
        Debug.LogWarning("Present Name: " + present);
        // Checks run in order and Contains is case-sensitive: "Huge Gift" gives tier 3, "Medium
        // Box" tier 2, and anything else, including a lowercase "huge", tier 1. present must not
        // be null.
        if (present.Contains("Gigantic") || present.Contains("Huge"))
        {
            return ResourceManager.GetSprite("Tier_3_Holiday");
        }
        else if (present.Contains("Medium") || present.Contains("Large"))
        {
            return ResourceManager.GetSprite("Tier_2_Holiday");
        }
        else
        {
            return ResourceManager.GetSprite("Tier_1_Holiday");
        }
    }

    // Event handlers

    private void OnCloseDialog()
    {
        DialogManager.Instance.Remove("AnotherDailyRewardVideoDialog");
    }

    private void OnWatchVideo()
    {
        AdIntegration.PlayRewardVideo("DailyReward", OnRewardVideo);
    }

    private void OnRewardVideo(bool result)
    {
        // A false result leaves the dialog unchanged with its buttons still active, so the player
        // can try again or close it.
        if (!result)
        {
            Debug.LogWarning("[AdRewardVideo]: Daily Reward - returned false, was there an error or player closed?");

            return;
        }

        HandleAnalytics();

        // The item is granted before the reveal animation starts, so closing the dialog mid-reveal
        // keeps the reward.
        Inventory.Add(_rewardItem, 1);

        SlideRewardDown();
    }

    private void HandleAnalytics()
    {
        // The counter is incremented first, so the logged value includes this view.
        Analytics.Tracking.Increment("on_reward_video_daily", "count");

        Analytics.Report.LogEvent("on_reward_video_daily",
            "count",
            Analytics.Tracking.Int("on_reward_video_daily", "count").ToString());
    }
}
