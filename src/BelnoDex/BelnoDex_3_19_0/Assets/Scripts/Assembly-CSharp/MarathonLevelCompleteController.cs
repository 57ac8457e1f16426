/*
 * Shows a themed result card over the map for a level in the current episode. The card has the
 * episode title, the level label, and the saved score and stars, or no score block if nothing is
 * saved. Initialize places the card 1100 units below its resting spot. Enter slides it up and dims
 * the background, and Exit reverses both. While the card is entered, the map is locked and the
 * back button closes it. SetUp fills the card and takes effect only the first time it is called.
 */
using System.Collections.Generic;
using BelnoDex;
using UnityEngine;
using UnityEngine.UI;

public class MarathonLevelCompleteController : DialogController
{
	public GameObject MainContainer;

	public GameObject LevelScoreContainer;

	public GameObject Darken;

	public RectTransform TopHalfContainer;

	public Image ScoreBox;

	public Image LeftTassle;

	public Image RightTassle;

	public Image CenterBanner;

	public Image ImageIconTheme;

	public Text EventTitle;

	public Text TextLevel;

	public Text TextScore;

	public Text LevelTitle;

	public Image[] ImageStars;

	public List<Graphic> ColoredGraphics;

	public List<Image> BannerFolds;

	public Button Background;

	private bool mInitialized;

	private const float WIDTH = 590f;

	/// <summary>
	/// Set to 1100 both here and in SetUp. It matches the offset Initialize applies, so sliding up
	/// by this amount brings the card back to rest.
	/// </summary>
	private float mFinalHeight;

	private int mBoosterCount;

	private LevelData mData;

	private LifeFocusType mTheme;

	private float mSlideDistance = 1100f;

	public string TitleText
	{
		get
		{
			return "LEVEL " + Game.Instance.GetUltimateLevelOrder(mData.ID);
		}
	}

	public long LevelID
	{
		get
		{
			return mData.ID;
		}
	}

	public override bool Initialize(string name)
	{
		// Darken starts fully transparent so that Enter can fade it in from zero.
		Image component = Darken.GetComponent<Image>();
		component.color = new Color(0f, 0f, 0f, 0f);
		base.Initialize(name);
		MoveBy(MainContainer, new Vector3(0f, -1100f));
		return true;
	}

	public override void Enter()
	{
		if (Game.Instance.CurrentMapManager != null)
		{
			Game.Instance.CurrentMapManager.Lock();
		}
		// Entered fires when the 0.75 s slide finishes, after a 0.2 s delay. Fade is called with 0
		// and 0.75 here and with the reverse pair on exit.
		SlideUp(MainContainer, mSlideDistance, 0.75f, Entered, 0.2f, EaseType.EaseOutQuint);
		Fade(Darken, 0f, 0.75f, 0.3f);
		DialogManager.Instance.Remove("MapHUD");
		DialogManager.Instance.Hide("MenuPanelDialog");
		// This listener is removed in Exit, so the back button closes the card only while it is
		// up.
		Signal.AddListener(SigType.BackButton, HandleBackButton);
		base.Enter();
	}

	public override void Exit(bool terminate)
	{
		// Exited is hooked to the fade rather than the slide, so it fires when the darkening has
		// cleared after 0.5 s.
		SlideDown(MainContainer, mSlideDistance, 0.5f, null, 0f, EaseType.EaseInQuart);
		Fade(Darken, 0.75f, 0f, 0.5f, Exited, 0f, EaseType.EaseInQuart);
		if (Game.Instance.CurrentMapManager != null)
		{
			Game.Instance.CurrentMapManager.Resume();
		}
		DialogManager.Instance.Remove("LeaderboardDialog");
		Signal.RemoveListener(SigType.BackButton, HandleBackButton);
		base.Exit(terminate);
	}

	public override void Exited()
	{
		base.Exited();
	}

	public override void Entered()
	{
		base.Entered();
	}

	public void SetUp(LevelData level)
	{
		// After the first call, later calls are ignored, even with a different level.
		if (mInitialized)
		{
			return;
		}
		mSlideDistance = 1100f;
		// The level ID is turned into its display number, and that number into a sequence index.
		// UpdateLevelScoreAndStars passes the index to SaveUtils as the save slot.
		int levelDisplayNumberById = EpisodeManager.Instance.Current.GetLevelDisplayNumberById(level.ID);
		int levelIndexBySequence = EpisodeManager.Instance.Current.GetLevelIndexBySequence(levelDisplayNumberById);
		// Every colour call and the score logic use this fixed Event theme.
		mTheme = LifeFocusType.Event;
		EventTitle.text = EpisodeManager.Instance.Current.DisplayName.ToUpper();
		mData = level;
		mInitialized = true;
		SetColors();
		UpdateLevelScoreAndStars(levelIndexBySequence);
		// The label is the localised "ui_level" text in upper case, a space, and the display
		// number.
		LevelTitle.text = CSVManager.Get("GameText", "ui_level", CSVManager.Language).ToUpper() + " " + levelDisplayNumberById;
	}

	public void CloseWindow()
	{
		if (IsEntered)
		{
			// MapHUD comes back here because Enter removed it.
			DialogManager.Instance.Remove("MarathonLevelCompleteDialog");
			DialogManager.Instance.Show("MapHUD");
		}
	}

	private void SetColors()
	{
		for (int i = 0; i < ColoredGraphics.Count; i++)
		{
			ColoredGraphics[i].color = ColorUtils.LifeFocusButtonColor(mTheme);
		}
		for (int j = 0; j < BannerFolds.Count; j++)
		{
			BannerFolds[j].color = ColorUtils.PreGameRearBannerColor(mTheme);
		}
		CenterBanner.material = ColorUtils.ScoreBannerCenterGradient(mTheme);
		LeftTassle.material = ColorUtils.ScoreBannerLeftGradient(mTheme);
		RightTassle.material = ColorUtils.ScoreBannerRightGradient(mTheme);
		Image component = MainContainer.GetComponent<Image>();
		component.material = ColorUtils.LargeDialogThemedGradient(mTheme);
		ScoreBox.color = ColorUtils.PreGameScoreCardColor(mTheme);
	}

	private void UpdateLevelScoreAndStars(long levelSaveIndex)
	{
		LevelSaveData levelSaveData = SaveUtils.GetLevelSaveData(levelSaveIndex);
		// A score of zero is treated as "no result". With the Event theme set by SetUp, this
		// branch always takes the early return and hides the whole score block.
		if (levelSaveData.Score == 0)
		{
			if (mTheme == LifeFocusType.Event)
			{
				LevelScoreContainer.SetActive(false);
				return;
			}
			ImageIconTheme.gameObject.SetActive(true);
			ImageIconTheme.color = ColorUtils.GetThemeMarkerCenterColor(mTheme);
			TextScore.gameObject.SetActive(false);
			ImageIconTheme.sprite = ResourceManager.GetSprite("Icon_" + GameUtils.GetNaturalThemeName(mTheme));
			for (int i = 0; i < ImageStars.Length; i++)
			{
				ImageStars[i].gameObject.SetActive(false);
			}
		}
		else
		{
			ImageIconTheme.gameObject.SetActive(false);
			TextScore.gameObject.SetActive(true);
			LevelScoreContainer.SetActive(true);
			// "n0" gives group separators and no decimals, so 12345 shows as "12,345" under a
			// culture that uses commas.
			TextScore.text = string.Format("{0:n0}", levelSaveData.Score);
			int starCount = levelSaveData.StarCount;
			for (int j = 0; j < ImageStars.Length; j++)
			{
				// The first StarCount star images are shown and the rest hidden. For example, two
				// stars with three images shows images 0 and 1.
				if (j < starCount)
				{
					ImageStars[j].gameObject.SetActive(true);
				}
				else
				{
					ImageStars[j].gameObject.SetActive(false);
				}
			}
		}
	}

	public bool IsParentEntered()
	{
		return IsEntered;
	}

	private void HandleBackButton()
	{
		// The back button is ignored while the power-up store or purchase review dialog is active,
		// so it reaches those dialogs rather than closing this card.
		if (!DialogManager.Instance.IsActiveUI("PowerUpStoreDialog") && !DialogManager.Instance.IsActiveUI("PurchaseReviewDialog"))
		{
			CloseWindow();
		}
	}
}
