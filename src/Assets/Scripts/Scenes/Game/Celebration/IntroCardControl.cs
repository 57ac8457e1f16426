/*
 * Builds an intro card for one slice of a pie. Initialize stores a removal callback, then SetTheme
 * and SetReward fill the card in that order. SetReward reads the theme field that SetTheme sets,
 * so the reward text colors depend on SetTheme running first. The card shows the slice's theme
 * message, theme colors and icon, and an optional reward section. CollectReward runs the stored
 * callback at most once while the card is Active.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class IntroCardControl : MonoBehaviour {

    public RectTransform Container;
    public Image Background;
    public Image Fill;
    public Image Glow;
    public Image Icon;
    public Text Text;
    public Image RightLine;
    public Image LeftLine;
    public GameObject RewardContainer;
    public GameObject RewardQuantityContianer;
    public Image Gift;
    public Text Quantity;
    public Image QuantityCircle;
    public Text RewardTextThin;
    public Text RewardTextBold;

    /// <summary>
    /// Callback passed to Initialize. CollectReward invokes it and then clears it, so a second
    /// collect does nothing.
    /// </summary>
    public Action RemoveAction;

    private LifeFocusType mTheme;
    private RewardData mReward;
    public bool Active;
    private int mGiftAmount;

    // Use this for initialization
    void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    /// <summary>
    /// The end callback is stored before any lookup, so it is kept even if theme or reward setup
    /// throws later.
    /// </summary>
    public void Initialize(int pie, int slice, bool showReward, Action end)
    {
        RemoveAction = end;

        SetTheme(pie, slice);

        SetReward(pie, slice, showReward);
    }

    public void SetTheme(int pie, int slice)
    {
        mTheme = Game.Instance.Progress.GetSliceTheme(pie, slice);

        PackData pd = Game.Instance.Progress.GetDataOfSlice(pie, mTheme);
        // With no pack data for this theme, the card shows the shared default envelope message
        // instead of a pack-specific one.
        if (pd == null)
        {
            Text.text = CSVManager.Get("Envelopes", "message_default", CSVManager.Language);
        }
        else
        {
            Text.text = CSVManager.Get("Envelopes", pd.Message, CSVManager.Language);
        }

        Background.color = BackgroundColor();
        Fill.color = FillColor();
        Glow.color = GlowColor();

        RightLine.color = BackgroundColor();
        LeftLine.color = BackgroundColor();

        Icon.sprite = GameUtils.GetIconSpriteFromTheme(mTheme);
        Icon.color = BackgroundColor();

        Text.color = ColorUtils.GetThemeShadowColor(mTheme);
    }

    private void SetReward(int pie, int slice, bool showReward)
    {
        if (showReward)
        {
            mReward = Game.Instance.GetRewardForSlice(pie, slice);

            Gift.sprite = ResourceManager.GetSprite(GameUtils.RCRIDToImageName(mReward.Reward.ID));

            Quantity.text = mReward.Reward.Quantity.ToString();
            // The reward message holds up to two parts separated by '^'. The first part goes to
            // the thin text line and the second part to the bold line.
            string[] RewardText = mReward.Message.Split('^');
            RewardTextThin.text = RewardText.Length > 0 ? RewardText[0] : "You Earned A Reward!";
            RewardTextThin.color = ColorUtils.GetThemeShadowColor(mTheme);

            
            
            // For rewards that are not boosters, the quantity in words is put before the bold
            // part. For example, quantity 3 with the message "Nice^Coins" gives the worded 3
            // followed by " Coins".
            if (!GameUtils.IsRCRIDBooster(mReward.Reward.ID) && RewardText.Length > 1)
            {
                RewardText[1] = Utils.NumberToWords(mReward.Reward.Quantity) + " " + RewardText[1];
            }

            RewardTextBold.text = RewardText.Length > 1 ? RewardText[1] : string.Empty;
            RewardTextBold.color = ColorUtils.GetThemeShadowColor(mTheme);

            // Only boosters with more than one item keep the quantity badge, shown with a leading
            // "x" (5 becomes "x5"). Every other reward hides the badge.
            if (mReward.Reward.Quantity > 1 && GameUtils.IsRCRIDBooster(mReward.Reward.ID))
            {
                Quantity.text = "x" + mReward.Reward.Quantity.ToString();
            }
            else
            {
                RewardQuantityContianer.SetActive(false);
            }
        }
        else
        {
            // Without a reward, the card shrinks to 550 by 400 and the reward section is hidden.
            Container.sizeDelta = new Vector2(550, 400);
            RewardContainer.SetActive(false);
        }
    }

    public void CollectReward()
    {
        // Collection is ignored until Active is set to true.
        if (!Active)
        {
            return;
        }

        if (RemoveAction != null)
        {
            // Active is cleared before the callback runs, so a re-entrant call from inside the
            // callback returns at the guard above.
            Active = false;
            RemoveAction();
            RemoveAction = null;
        }
    }



    /// <summary>
    /// The three color methods each map mTheme to a fixed color. Any theme not listed falls back to
    /// opaque white.
    /// </summary>
    private Color BackgroundColor()
    {
        switch (mTheme)
        {
            case LifeFocusType.Love:
                return Utils.PSDColor(206, 38, 38, 255);
            case LifeFocusType.Knowledge:
                return Utils.PSDColor(167, 104, 214, 255);
            case LifeFocusType.Wellness:
                return Utils.PSDColor(235, 83, 155, 255);
            case LifeFocusType.Nature:
                return Utils.PSDColor(1, 196, 139, 255);
            case LifeFocusType.Spirituality:
                return Utils.PSDColor(64, 153, 188, 255);
            case LifeFocusType.Creativity:
                return Utils.PSDColor(255, 214, 63, 255);
            default:
                return Utils.PSDColor(255, 255, 255, 255);
        }
    }

    private Color FillColor()
    {
        switch (mTheme)
        {
            case LifeFocusType.Love:
                return Utils.PSDColor(255, 219, 219, 255);
            case LifeFocusType.Knowledge:
                return Utils.PSDColor(240, 209, 249, 255);
            case LifeFocusType.Wellness:
                return Utils.PSDColor(255, 181, 218, 255);
            case LifeFocusType.Nature:
                return Utils.PSDColor(182, 254, 202, 255);
            case LifeFocusType.Spirituality:
                return Utils.PSDColor(180, 234, 253, 255);
            case LifeFocusType.Creativity:
                return Utils.PSDColor(255, 246, 195, 255);
            default:
                return Utils.PSDColor(255, 255, 255, 255);
        }
    }

    private Color GlowColor()
    {
        switch (mTheme)
        {
            case LifeFocusType.Love:
                return Utils.PSDColor(255, 240, 240, 255);
            case LifeFocusType.Knowledge:
                return Utils.PSDColor(254, 252, 255, 255);
            case LifeFocusType.Wellness:
                return Utils.PSDColor(255, 224, 240, 255);
            case LifeFocusType.Nature:
                return Utils.PSDColor(225, 255, 233, 255);
            case LifeFocusType.Spirituality:
                return Utils.PSDColor(224, 246, 254, 255);
            case LifeFocusType.Creativity:
                return Utils.PSDColor(255, 250, 230, 255);
            default:
                return Utils.PSDColor(255, 255, 255, 255);
        }
    }

}
