/*
 * Drives the dialog shown before a level is played or restarted. One of three setup methods (map
 * level, episode level or special event level) loads the level data and theme, then colors the
 * panel, shows the saved score and stars, builds booster and objective modules, and binds the play
 * button. In every setup SetBoosters runs before SetObjectives, because SetFinalSize reads the
 * booster count that SetBoosters stores. Enter and Exit slide the panel and present alert, fade
 * the dim backdrop, lock or resume the map, and add or remove the back-button listener. Play leads
 * to StartLevel or RestartLevel, which check for a life and may hand the transition to a
 * more-lives dialog.
 */
using LanraLix.Tools;
using Gameplay;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class PreGameController : DialogController
{
    #region Private Members

    /// <summary>
    /// Set once SetObjectives has built its module or layout, so a later call returns at once.
    /// </summary>
    private bool mObjectivesSet;
    /// <summary>
    /// Set by whichever setup method runs first; any later setup call on the same instance returns
    /// before touching the UI.
    /// </summary>
    private bool mInitialized;

    // Defaults
    private float mSlideDistance = 1100.0f;
    /// <summary>
    /// Serves as both the panel width and the starting height in SetFinalSize.
    /// </summary>
    private const float WIDTH = 590.0f;

    /// <summary>
    /// Written only by SetFinalSize and applied right after as the panel's sizeDelta height.
    /// </summary>
    private float mFinalHeight;

    /// <summary>
    /// Index handed to TransitionToLevel: the position in the unordered level list for map levels,
    /// the index found from the sequence for episode levels, and 0 for events.
    /// </summary>
    private int mLevelIndex;
    /// <summary>
    /// Count of booster modules SetBoosters created, locked ones included; a nonzero count adds 135
    /// to the panel height.
    /// </summary>
    private int mBoosterCount;
    /// <summary>
    /// Ultimate level order for map levels, the episode sequence for episode levels, 0 for events;
    /// map levels also use it as the booster unlock index and the leaderboard key.
    /// </summary>
    private int mLevelSeq;

    /// <summary>
    /// Set only when the simple objective module is used, so Exit can Kill it.
    /// </summary>
    private PG_SimpleController mSimpleController;
    /// <summary>
    /// A null value sends SetObjectives down the generic layout and makes ExcludeBooster exclude
    /// nothing.
    /// </summary>
    private LevelData mData;

    /// <summary>
    /// Picks the branch in SetColors and the theme icon shown when there is no score.
    /// </summary>
    private LifeFocusType mTheme;

    private RectTransform mMainRT;

    /// <summary>
    /// Starts empty, so on the generic path SetFinalSize still sees zero objectives and adds 65.
    /// </summary>
    private List<ObjectiveData> mObjectives = new List<ObjectiveData>();
    #endregion

    #region Public Members

    /// <summary>
    /// Assigned only by the episode and event setups; StartLevel branches on it, and either value
    /// adds 20 to the panel height.
    /// </summary>
    private LevelSource _source;

    public GameObject MainContainer;
    public GameObject MainPanel;
    public GameObject LeaderBoardContainer;
    public GameObject LevelScoreContainer;
    public GameObject LevelContainer;
    public GameObject LevelStatusContainer;
    public GameObject ObjectiveContainer;
    public GameObject BoosterContainer;
    public GameObject Darken;

    public RectTransform TopHalfContainer;
    public Image ScoreBox;
    public Image LeftTassle;
    public Image RightTassle;
    public Image CenterBanner;

    public Image ImageIconTheme;
    public Image ImageLevelStatusIcon;
    public Image PlayIcon;

    public Text EventTitle;
    public Text TextLevel;
    public Text TextScore;
    public Text TextLevelStatus;
    public Text LevelTitle;

    public Button ButtonPlay;

    public Image[] ImageStars;

    /// <summary>
    /// Tinted only in SetColors' branch for ordinary themes.
    /// </summary>
    public List<Graphic> ColoredGraphics;

    public List<Image> BannerFolds;

    public GameObject PresentAlert;
    public Button Background;

    public GameObject UninitializedContainer;

    /// <summary>
    /// Recolored only for special events and episodes, along with ButtonColor and MidTextColor.
    /// </summary>
    public Graphic[] TopColoredText;
    public Graphic[] ButtonColor;
    public Graphic MidTextColor;

    public string TitleText
    {
        // Reads mData, so it is valid only after a setup method has run.
        get { return "LEVEL " + Game.Instance.GetUltimateLevelOrder(mData.ID).ToString(); }
    }

    public long LevelID
    {
        // Also depends on mData being set by a setup method.
        get { return mData.ID; }
    }

    #endregion

    #region DialogController

    /// <summary>
    /// Moves the main container 1100 below and the present alert 200 above their laid-out spots, so
    /// Enter's slides of the same distances bring them into view.
    /// </summary>
    public override bool Initialize(string name)
    {
        // Fully transparent, so the backdrop fade in Enter starts from nothing.
        Darken.GetComponent<Image>().color = new Color(0f, 0.0f, 0f, 0f);

        base.Initialize(name);

        MoveBy(MainContainer, new Vector3(0f, -1100.0f));
        MoveBy(PresentAlert, new Vector3(0f, 200.0f));

        return true;
    }

    public override void Enter()
    {
        if (Game.Instance.CurrentMapManager != null)
        {
            Game.Instance.CurrentMapManager.Lock();
        }

        // Play stays disabled until Entered runs at the end of the slide, so taps during the
        // animation do nothing.
        ButtonPlay.interactable = false;

        // Entered is the completion callback of this slide, which starts after a 0.2 delay.
        SlideUp(MainContainer, mSlideDistance, 0.75f, Entered, 0.2f, EaseType.EaseOutQuint);
        SlideDown(PresentAlert, 200.0f, 0.75f, null, 0.0f, EaseType.EaseOutQuint);
        Fade(Darken, 0f, 0.75f, 0.3f, null, 0f, EaseType.EaseOutSine);
        // The map HUD is removed here and shown again by name from CloseWindow or by the
        // more-lives cancel path.
        DialogManager.Instance.Remove("MapHUD");
        DialogManager.Instance.Hide("MenuPanelDialog");

        // Paired with the RemoveListener in Exit, so back presses reach HandleBackButton only
        // while the dialog is up.
        Signal.AddListener(SigType.BackButton, HandleBackButton, true);

        base.Enter();
    }

    public override void Exit(bool terminate)
    {
        // Uses the same mSlideDistance as Enter, including the extra 50 added on the simple
        // objective layout.
        SlideDown(MainContainer, mSlideDistance, 0.5f, null, 0.0f, EaseType.EaseInQuart);
        SlideUp(PresentAlert, 200.0f, 0.5f, null, 0.0f, EaseType.EaseInQuart);
        // Exited is called when this backdrop fade ends.
        Fade(Darken, 0.75f, 0f, 0.5f, Exited, 0f, EaseType.EaseInQuart);

        if (Game.Instance.CurrentMapManager != null)
        {
            Game.Instance.CurrentMapManager.Resume();
        }

        if (mSimpleController != null)
        {
            mSimpleController.Kill();
        }

        // The leaderboard module is added only when a Facebook account is logged in, but it is
        // removed by name in every case.
        DialogManager.Instance.Remove("LeaderboardDialog");

        Signal.RemoveListener(SigType.BackButton, HandleBackButton);

        base.Exit(terminate);
    }

    public override void Exited()
    {
        base.Exited();
    }

    /// <summary>
    /// Enables Play and announces the open dialog once the entry slide has finished.
    /// </summary>
    public override void Entered()
    {
        base.Entered();

        ButtonPlay.interactable = true;

        Signal.Send(SigType.PreGameDialogEntered);
    }
    #endregion

    #region UI Callbacks

    /// <summary>
    /// Finds the level's slot in the unordered list, loads its data and ultimate order, and builds
    /// the leaderboard only when logged in. With inLevel true, Play restarts the current level;
    /// otherwise it starts this one.
    /// </summary>
    public void SetUpForNormalLevel(long levelId, bool inLevel = true)
    {
        if (mInitialized)
            return;

        // Reset to the default because SetObjectives may add 50 to it.
        mSlideDistance = 1100.0f;

        LevelScoreContainer.gameObject.SetActive(true);
        mMainRT = MainPanel.GetComponent<RectTransform>();
        mTheme = Game.Instance.Progress.GetThemeOfLevel(levelId);
        int tI = Game.Instance.GetLevelIndexFromUnorderedList(levelId);
        mLevelIndex = tI;
        mData = Game.Instance.GetLevelDataFromUnorderedList(tI);
        mLevelSeq = Game.Instance.GetUltimateLevelOrder(levelId);

        // The localized label and the number are joined with no space, unlike the episode and
        // event titles.
        LevelTitle.text = CSVManager.Get("GameText", "ui_level", CSVManager.Language).ToUpper() + Game.Instance.GetUltimateLevelOrder(mData.ID).ToString();

        EventTitle.gameObject.SetActive(false);
        mInitialized = true;

        SetColors();
        // The level id itself is the save key here; the episode setup passes mLevelIndex.
        UpdateLevelScoreAndStars(levelId);
        SetBoosters(mLevelSeq);
        SetObjectives();

        if (FacebookManager.Instance.IsAccountLoggedIn) {
            var leaderboard = (LeaderboardController)DialogManager.Instance.AddModuleOld("LeaderboardDialog", this, LeaderBoardContainer);
            leaderboard.SetData(mLevelSeq);
        }

        // The present alert stays only on the restart path when a daily reward can be claimed;
        // then the Background button uses the alert image as its target graphic.
        if (inLevel)
        {
            // Clearing first leaves the button with exactly one handler, even if the prefab
            // already had some.
            ButtonPlay.onClick.RemoveAllListeners();
            ButtonPlay.onClick.AddListener(RestartLevel);

            if (!DailyLoginManager.Instance.CanClaimReward)
            {
                PresentAlert.SetActive(false);
            }
            else
            {
                Background.targetGraphic = PresentAlert.GetComponent<Image>();
            }

        }
        else
        {
            ButtonPlay.onClick.RemoveAllListeners();
            ButtonPlay.onClick.AddListener(StartLevel);

            PresentAlert.SetActive(false);
        }

        RemoveErrorBox();
    }

    /// <summary>
    /// Episode levels use the Event theme and a title based on the episode sequence. For example,
    /// sequence 4 gives the localized label followed by " 5".
    /// </summary>
    public void SetUpForEpisode(LevelData level, bool inLevel)
    {
        if (mInitialized)
            return;

        mSlideDistance = 1100.0f;

        LevelScoreContainer.gameObject.SetActive(true);
        int tSeq = EpisodeManager.Instance.Current.GetLevelSequenceById(level.ID);
        mTheme = LifeFocusType.Event;

        EventTitle.text = EpisodeManager.Instance.Current.DisplayName.ToUpper();
        _source = LevelSource.Episode;

        // Shifts the top half down 20, matching the extra 20 of height SetFinalSize gives episode
        // and event sources.
        TopHalfContainer.anchoredPosition = new Vector2(0, -20f);

        mMainRT = MainPanel.GetComponent<RectTransform>();

        mLevelSeq = tSeq;
        // Converts the sequence into the index that StartLevel later passes to TransitionToLevel
        // together with true.
        mLevelIndex = EpisodeManager.Instance.Current.GetLevelIndexBySequence(tSeq);
        mData = level;

        mInitialized = true;

        SetColors();
        // mLevelIndex serves as both the save key for the score and the booster unlock index.
        UpdateLevelScoreAndStars(mLevelIndex);
        SetBoosters(mLevelIndex);
        SetObjectives();

        LevelTitle.text = CSVManager.Get("GameText", "ui_level", CSVManager.Language).ToUpper() + " " + (tSeq + 1).ToString();
        
        if (inLevel)
        {
            ButtonPlay.onClick.RemoveAllListeners();
            ButtonPlay.onClick.AddListener(RestartLevel);

            if (!DailyLoginManager.Instance.CanClaimReward)
            {
                PresentAlert.SetActive(false);
            }
            else
            {
                Background.targetGraphic = PresentAlert.GetComponent<Image>();
            }
        }
        else
        {
            ButtonPlay.onClick.RemoveAllListeners();
            ButtonPlay.onClick.AddListener(StartLevel);

            PresentAlert.SetActive(false);
        }

        RemoveErrorBox();
    }

    /// <summary>
    /// Event levels hide the score container, stars, theme icon and score text, and end the title
    /// with " EVENT" after the label.
    /// </summary>
    public void SetUpForEvent(LevelData level, bool inLevel)
    {
        if (mInitialized)
            return;

        LevelScoreContainer.gameObject.SetActive(false);

        mSlideDistance = 1100.0f;

        mTheme = LifeFocusType.SpecialEvent;
        EventTitle.text = ChallengeManager.EventInfo.Name.ToUpper();
        _source = LevelSource.Event;

        TopHalfContainer.anchoredPosition = new Vector2(0, -20f);

        mMainRT = MainPanel.GetComponent<RectTransform>();

        // Both are zero, so SetBoosters(0) unlocks only power-ups whose UnlockedAt threshold is 0
        // or less.
        mLevelSeq = 0;
        mLevelIndex = 0;
        mData = level;

        mInitialized = true;

        SetColors();

        // No save data is read for events, so every star image is hidden outright.
        for (var i = 0; i < ImageStars.Length; ++i) {
            ImageStars[i].gameObject.SetActive(false);
        }
        ImageIconTheme.gameObject.SetActive(false);
        TextScore.gameObject.SetActive(false);

        SetBoosters(mLevelIndex);
        SetObjectives();

        LevelTitle.text = CSVManager.Get("GameText", "ui_level", CSVManager.Language).ToUpper() + " EVENT";

        if (inLevel)
        {
            ButtonPlay.onClick.RemoveAllListeners();
            ButtonPlay.onClick.AddListener(RestartLevel);

            if (!DailyLoginManager.Instance.CanClaimReward)
            {
                PresentAlert.SetActive(false);
            }
            else
            {
                Background.targetGraphic = PresentAlert.GetComponent<Image>();
            }
        }
        else
        {
            ButtonPlay.onClick.RemoveAllListeners();
            ButtonPlay.onClick.AddListener(StartLevel);
            PresentAlert.SetActive(false);
        }

        RemoveErrorBox();
    }

    /// <summary>
    /// The last step of every setup: hides the uninitialized placeholder and shows the filled-in
    /// panel.
    /// </summary>
    public void RemoveErrorBox()
    {
        UninitializedContainer.SetActive(false);
        MainPanel.SetActive(true);
    }
    
    /// <summary>
    /// Does nothing until the entry slide ends. On the map it rests the map and restores the HUD
    /// and menu. In episode state it shows only the HUD. Otherwise it leaves the level the way the
    /// current level's source calls for.
    /// </summary>
    public void CloseWindow()
    {
        if (!IsEntered)
            return;

        DialogManager.Instance.Remove("PreGameDialog");

        // Next State is kept the same if closed, so the sequence moves on.
        if (Game.Instance.CurrentState == GameState.Map)
        {
            // Removing the dialog came first, so the map resumes only after the dialog is gone.
            Game.Instance.CurrentMapManager.Rest();

            // Bring back the HUD.
            ShowMapDialogs();
        }
        else if (Game.Instance.CurrentState == GameState.Episode)
        {
            DialogManager.Instance.Show("MapHUD");
            // Returns here, so the episode path never reaches the level-source handling below.
            return;
        }
        else
        {
            // With no current level, closing from any other state removes the dialog and nothing
            // more.
            if (Game.Instance.CurrentLevel != null)
            {
                if (Game.Instance.CurrentLevel.Source == LevelSource.Episode)
                {
                    SequenceManager.Instance.StartLevelToEpisodeSequence(false);
                }
                else if (Game.Instance.CurrentLevel.Source == LevelSource.Event)
                {
                    ChallengeManager.TransitionTo(ScreenTransitionController.NextState.EventLevel);
                }
                else
                {
                    Game.Instance.TransitionToMap(false, Game.Instance.CurrentArea);
                }
            }
        }
    }

    private void ShowMapDialogs()
    {
        DialogManager.Instance.Show("MapHUD");
        DialogManager.Instance.Show("MenuPanelDialog");
    }

    /// <summary>
    /// Ignored before the entry slide ends, during exit, or with no level data. The dialog is
    /// removed before any transition. With no life, the same transition becomes the success
    /// callback of the more-lives dialog, and its cancel callback restores the map dialogs.
    /// </summary>
    public void StartLevel()
    {
        if (!IsEntered || IsExiting)
            return;

        if (mData == null)
            return;

        DialogManager.Instance.Remove("PreGameDialog");

        if (LifeManager.Instance.HasLife)
        {
            if (_source == LevelSource.Episode)
            {
                // Episode levels pass true to TransitionToLevel; map levels pass only the index
                // and then lock the map.
                Game.Instance.TransitionToLevel(mLevelIndex, true);
            }
            else if (_source == LevelSource.Event)
            {
                Game.Instance.TransitionToEventLevel();
            }
            else
            {
                Game.Instance.TransitionToLevel(mLevelIndex);
                Game.Instance.CurrentMapManager.Lock();
            }
        }
        else
        {
            // The cast assumes the dialog registered as "MoreLivesDialog" carries a
            // MoreLivesController.
            var controller = (MoreLivesController)DialogManager.Instance.Show("MoreLivesDialog");
            controller.SetData(() =>
            {
                if (_source == LevelSource.Episode)
                {
                    Game.Instance.TransitionToLevel(mLevelIndex, true);
                }
                else if (_source == LevelSource.Event)
                {
                    Game.Instance.TransitionToEventLevel();
                }
                else
                {
                    Game.Instance.TransitionToLevel(mLevelIndex);
                    Game.Instance.CurrentMapManager.Lock();
                }
            }, () =>
            {
                ShowMapDialogs();
            }, 1);
        }
    }

    /// <summary>
    /// Restarts the level in place when a life is available. Otherwise the more-lives dialog
    /// restarts on success and goes to the map on cancel. The pre-game dialog is removed after
    /// either branch has run.
    /// </summary>
    private void RestartLevel()
    {
        if (!IsEntered || IsExiting)
            return;

        if (LifeManager.Instance.HasLife)
        {
            Game.Instance.RestartLevel();
        }
        else
        {
            var controller = (MoreLivesController)DialogManager.Instance.Show("MoreLivesDialog");
            controller.SetData(() =>
            {
                Game.Instance.RestartLevel();
            }, () =>
            {
                Game.Instance.TransitionToMap(false, Game.Instance.CurrentArea);
            }, 2);
        }

        DialogManager.Instance.Remove("PreGameDialog");
    }

    /// <summary>
    /// Removes the dialog and resumes the running level if one exists.
    /// </summary>
    public void ContinuePlaying()
    {
        DialogManager.Instance.Remove("PreGameDialog");
        if (Globals.Level != null)
        {
            Globals.Level.Resume(true, false);
        }
    }

    /// <summary>
    /// Example: with boosters, no objectives and a map level, 590 + 135 + 65 = 790. With boosters,
    /// two objectives and an episode source, 590 + 135 + 20 = 745.
    /// </summary>
    private void SetFinalSize()
    {
        mFinalHeight = WIDTH;

        if (mBoosterCount > 0)
        {
            mFinalHeight += 135.0f;
        }
        if (mObjectives.Count == 0)
        {
            mFinalHeight += 65.0f;
        }
        if (_source == LevelSource.Episode || _source == LevelSource.Event)
        {
            mFinalHeight += 20.0f;
        }
    }

    /// <summary>
    /// Builds the objective area once. With no level data it uses the simple module and hides the
    /// booster and status rows. Otherwise it filters the objectives, sizes the panel, and picks the
    /// simple module for zero objectives or the dynamic module for one to three.
    /// </summary>
    private void SetObjectives()
    {
        if (mObjectivesSet)
            return;

        if (mData == null)
        {
            // Generic Level Start experience.
            SetFinalSize();
            // On this path mObjectives is still its initial empty list, so the 65 for no
            // objectives is included.
            mMainRT.sizeDelta = new Vector2(WIDTH, mFinalHeight);

            RectTransform ltLevelContainerRT = LevelContainer.GetComponent<RectTransform>();
            // Resolves to y = -480, the same offset the zero-objective branch uses.
            ltLevelContainerRT.anchoredPosition = new Vector2(0, -Mathf.Abs(480));

            mSimpleController = (PG_SimpleController)DialogManager.Instance.AddModuleOld("PG_SimpleModule", this, ObjectiveContainer);
            // The simple module gets this controller as its argument; the slide distance grows by
            // 50 after this, and Enter and Exit both read it.
            mSimpleController.Play(this);

            // Adjust the slide to accomodate a larger smaller frame.
            mSlideDistance += 50;

            // Hide booster containers.
            BoosterContainer.SetActive(false);
            LevelStatusContainer.SetActive(false);

            // Adjust posiitons.
            RectTransform ltBoosterContainerRT = BoosterContainer.GetComponent<RectTransform>();
            // With the status row hidden, the booster row is raised to y = 170 to fill the gap.
            ltBoosterContainerRT.anchoredPosition = new Vector2(0, 170f);

            mObjectivesSet = true;

            return;
        }

        // Only the filtered list is counted from here on, so None and CompletePhrase objectives
        // take no space.
        mObjectives = FilterObjectives(mData.Objectives);

        SetFinalSize();
        // The size is applied before the count check, so the error path below still gets a sized
        // panel.
        mMainRT.sizeDelta = new Vector2(WIDTH, mFinalHeight);

        // With more than three objectives it logs and returns before any module is added and
        // before mObjectivesSet is set.
        if (mObjectives.Count > 3)
        {
            Logger.Log("Error! Too many objectives to handle!", 3, LogTag.Default);
            return;
        }

        // Used for standard gameplay, currently non-objected based.
        if (mObjectives.Count == 0)
        {
            RectTransform ltLevelContainerRT = LevelContainer.GetComponent<RectTransform>();
            ltLevelContainerRT.anchoredPosition = new Vector2(0, -Mathf.Abs(480));

            // Same simple module as the generic path, but the booster and status rows are handled
            // by the checks below.
            mSimpleController = (PG_SimpleController)DialogManager.Instance.AddModuleOld("PG_SimpleModule", this, ObjectiveContainer);
            mSimpleController.Play(this);

            // Adjust the slide to accomodate a larger smaller frame.
            mSlideDistance += 50;
        }
        else
        {
            PG_DynamicController tDynamic = (PG_DynamicController)DialogManager.Instance.AddModuleOld("PG_DynamicSmallModule", this, ObjectiveContainer);
            // The third argument is true for every level mode except Normal.
            tDynamic.SetData(mObjectives, mTheme, mData.Mode != LevelModeType.Normal);
        }

        // SetBoosters creates one module per pre-game power-up, so this hides the row only when
        // that list is empty.
        if (mBoosterCount == 0)
        {
            BoosterContainer.SetActive(false);
        }

        // Normal mode has no status row, so the boosters move up to y = 170. Other modes load a
        // sprite named "LevelMode_" plus the mode name and the text key "level_status_" plus the
        // lowercased mode name.
        if (mData.Mode == LevelModeType.Normal)
        {
            LevelStatusContainer.SetActive(false);
            RectTransform ltBoosterContainerRT = BoosterContainer.GetComponent<RectTransform>();
            ltBoosterContainerRT.anchoredPosition = new Vector2(0, 170f);
        }
        else
        {
            ImageLevelStatusIcon.sprite = ResourceManager.GetSprite("LevelMode_" + mData.Mode.ToString());
            TextLevelStatus.text = CSVManager.Get("GameText", "level_status_" + mData.Mode.ToString().ToLower(), CSVManager.Language);
        }
        
        mObjectivesSet = true;
    }

    /// <summary>
    /// Special events take every color and gradient from the event's pregame layout and return
    /// early, skipping the shared theme coloring at the end. Episode themes apply hex colors from
    /// the episode data, then fall through. Other themes tint ColoredGraphics, then fall through.
    /// </summary>
    private void SetColors()
    {
        if (mTheme == LifeFocusType.SpecialEvent)
        {
            ChallengeEvent.PregameLayout ltPregameLayout = ChallengeManager.EventData.PregameLayout;
            Color ltHeaderTextColor = ltPregameLayout.HeaderTextColor;
            for (int i = 0; i < TopColoredText.Length; ++i)
                TopColoredText[i].color = ltHeaderTextColor;

            MidTextColor.color = ltPregameLayout.HeaderScoreTextColor;

            Color ltPlayButtonColor = ltPregameLayout.ButtonColor;
            for (int i = 0; i < ButtonColor.Length; ++i)
                ButtonColor[i].color = ltPlayButtonColor;

            for (int i = 0; i < BannerFolds.Count; i++)
            {
                BannerFolds[i].color = ltPregameLayout.HeaderBannerOuterColor;
            }

            PlayIcon.color = ltPregameLayout.ButtonIconColor;
            ScoreBox.color = ltPregameLayout.HeaderScorePanelColor;

            CenterBanner.material = ColorUtils.ScoreBannerCenterGradient(ltPregameLayout.HeaderBannerInnerColor, ltPregameLayout.HeaderBannerOuterColor);
            LeftTassle.material = ColorUtils.ScoreBannerLeftGradient(ltPregameLayout.HeaderBannerInnerColor, ltPregameLayout.HeaderBannerOuterColor);
            RightTassle.material = ColorUtils.ScoreBannerRightGradient(ltPregameLayout.HeaderBannerInnerColor, ltPregameLayout.HeaderBannerOuterColor);

            Image tImage = MainPanel.GetComponent<Image>();
            tImage.material = ColorUtils.LargeDialogThemedGradient(ltPregameLayout.MainUpperLeftColor, ltPregameLayout.MainLowerRightColor);
            return;
        }
        else if (mTheme == LifeFocusType.Event)
        {
            // With no current episode or no data, these texts and buttons keep their prior colors,
            // but the shared theme coloring below still runs.
            if (EpisodeManager.Instance.Current != null && EpisodeManager.Instance.Current.Data != null)
            {
                Color ltEpisodeTopTextColor = Utils.HexToColor(EpisodeManager.Instance.Current.Data.UpperTextColor);
                for (int i = 0; i < TopColoredText.Length; ++i)
                    TopColoredText[i].color = ltEpisodeTopTextColor;

                MidTextColor.color = Utils.HexToColor(EpisodeManager.Instance.Current.Data.MidTextColor);

                Color ltEpisodeButtonColor = Utils.HexToColor(EpisodeManager.Instance.Current.Data.ButtonColor);
                for (int i = 0; i < ButtonColor.Length; ++i)
                    ButtonColor[i].color = ltEpisodeButtonColor;
            }
        }
        else
        {
            for (int i = 0; i < ColoredGraphics.Count; ++i)
            {
                ColoredGraphics[i].color = ColorUtils.LifeFocusButtonColor(mTheme);
            }
        }

        // Shared coloring for every theme except special events, driven only by mTheme.
        for (int i = 0; i < BannerFolds.Count; i++)
        {
            BannerFolds[i].color = ColorUtils.PreGameRearBannerColor(mTheme);
        }

        PlayIcon.color = ColorUtils.PlayIconColor(mTheme);
        CenterBanner.material = ColorUtils.ScoreBannerCenterGradient(mTheme);
        LeftTassle.material = ColorUtils.ScoreBannerLeftGradient(mTheme);
        RightTassle.material = ColorUtils.ScoreBannerRightGradient(mTheme);

        Image ltImage = MainPanel.GetComponent<Image>();
        ltImage.material = ColorUtils.LargeDialogThemedGradient(mTheme);

        ScoreBox.color = ColorUtils.PreGameScoreCardColor(mTheme);
    }

    /// <summary>
    /// Example: StarCount 2 with three star images shows the first two. A score of 0 hides all
    /// stars whatever StarCount says. It then hides the whole container for an episode theme with
    /// no marathon, and shows the theme icon otherwise.
    /// </summary>
    private void UpdateLevelScoreAndStars(long levelSaveIndex)
    {
        LevelSaveData tData = SaveUtils.GetLevelSaveData(levelSaveIndex);
        int tStarCount = tData.StarCount;

        for (int i = 0; i < ImageStars.Length; i++)
        {
            if (i < tStarCount)
            {
                ImageStars[i].gameObject.SetActive(true);
            }
            else
            {
                ImageStars[i].gameObject.SetActive(false);
            }
        }

        if (tData.Score == 0)
        {
            for (int i = 0; i < ImageStars.Length; i++)
                ImageStars[i].gameObject.SetActive(false);

            if (mTheme == LifeFocusType.Event && !EpisodeManager.Instance.MarathonActive)
            {
                LevelScoreContainer.SetActive(false);
            }
            else
            {
                ImageIconTheme.gameObject.SetActive(true);
                ImageIconTheme.color = ColorUtils.GetThemeMarkerCenterColor(mTheme);
                TextScore.gameObject.SetActive(false);

                ImageIconTheme.sprite = ResourceManager.GetSprite("Icon_" + GameUtils.GetNaturalThemeName(mTheme));
            }
        }
        else
        {
            ImageIconTheme.gameObject.SetActive(false);
            TextScore.gameObject.SetActive(true);
            LevelScoreContainer.SetActive(true);

            // The "n0" format adds group separators and no decimals in the current culture, for
            // example 12345 becomes "12,345" where the separator is a comma.
            TextScore.text = string.Format("{0:n0}", tData.Score);
        }
    }

    /// <summary>
    /// Clears earlier pre-game picks, unlocks power-ups due at ultimateIndex, then adds one module
    /// per pre-game power-up. A module is enabled only if its power-up is unlocked and not excluded
    /// by the level. The module counts are summed for an analytics event.
    /// </summary>
    private void SetBoosters(int ultimateIndex)
    {
        if (!Game.IsNull && Game.Instance.PowerUps != null)
        {
            Game.Instance.PowerUps.ResetPregamePowerups();
        }

        List<PowerUpType> ltPowerUps = GameUtils.GetPreGamePowerUpList();
        List<PG_BoosterController> ltBoosterControllers = new List<PG_BoosterController>();

        // Unlocking must come before the loop so a power-up due at this index shows as enabled
        // now.
        TryUnlock(ultimateIndex);

        int count = 0;
        for (int i = 0; i < ltPowerUps.Count; i++)
        {
            PG_BoosterController tData = (PG_BoosterController)DialogManager.Instance.AddModuleOld("PG_BoosterModule", this, BoosterContainer);
            ltBoosterControllers.Add(tData);

            if (tData != null)
            {
                if (Game.Instance.PowerUps.IsPowerupUnlocked(ltPowerUps[i]) && !ExcludeBooster(ltPowerUps[i]))
                {
                    tData.SetData(ltPowerUps[i], true);
                }
                else
                {
                    tData.SetData(ltPowerUps[i], false);
                }
            }

            count += tData.Count;
        }

        // The event is reported when the summed Count of every module is zero.
        if (count == 0)
            Analytics.Report.LogEvent("pregame_booster_empty_impression");

        mBoosterCount = ltBoosterControllers.Count;

        if (mBoosterCount > 0)
        {
            BoosterContainer.SetActive(true);
        }

        float tInc = 120.0f;
        // Centers the row on x = 0 with 120 between modules. For example, 4 modules give tTotal
        // 360 and x positions -180, -60, 60 and 180.
        float tTotal = (tInc) * (ltBoosterControllers.Count - 1);

        for (int i = 0; i < ltBoosterControllers.Count; ++i)
        {
            ltBoosterControllers[i].SetPosition(new Vector2(tInc * i - tTotal / 2.0f, 0f));
        }
    }

    /// <summary>
    /// Reads the level's ExcludeBoosters as bit flags: bit 0 bomb, bit 1 purge, bit 2 line clear,
    /// bit 3 star. For example, 5 (binary 101) excludes the bomb and line clear. Other types are
    /// never excluded.
    /// </summary>
    private bool ExcludeBooster(PowerUpType i_type)
    {
        if (mData == null)
        {
            return false;
        }

        int tPack = mData.ExcludeBoosters;

        switch (i_type)
        {
            case PowerUpType.PGBomb: return (tPack & (1 << 0)) != 0;
            case PowerUpType.PGPurge: return (tPack & (1 << 1)) != 0;
            case PowerUpType.PGLineClear: return (tPack & (1 << 2)) != 0;
            case PowerUpType.PGStar: return (tPack & (1 << 3)) != 0;
            default: 
                return false;
        }
    }

    /// <summary>
    /// Unlocks each locked pre-game power-up whose UnlockedAt threshold, looked up by the enum's
    /// name, is at or below ultimateIndex. For example, a threshold of 10 unlocks at index 10 or
    /// higher. Nothing happens when PowerUps is null.
    /// </summary>
    private void TryUnlock(int ultimateIndex)
    {
        if (Game.Instance.PowerUps == null)
            return;

        List<PowerUpType> ltPowerUps = GameUtils.GetPreGamePowerUpList();

        for (int i = 0; i < ltPowerUps.Count; i++)
        {
            if (!Game.Instance.PowerUps.IsPowerupUnlocked(ltPowerUps[i]))
            {
                if (Game.Instance.Tuning.UnlockPowerUp.UnlockedAt[ltPowerUps[i].ToString()] <= ultimateIndex)
                {
                    Game.Instance.PowerUps.UnlockPowerUp(ltPowerUps[i]);
                }
            }
        }
    }

    /// <summary>
    /// Returns a new list in the original order without None and CompletePhrase objectives; the
    /// input list is left unchanged.
    /// </summary>
    private List<ObjectiveData> FilterObjectives(List<ObjectiveData> objs)
    {
        var ret = new List<ObjectiveData>();
        
        for (var i = 0; i < objs.Count; ++i) {
            if (objs[i].Type == ObjectiveType.None) {
                continue;
            }
            if (objs[i].Type == ObjectiveType.CompletePhrase) {
                continue;
            }
            ret.Add(objs[i]);
        }
        return ret;
    }

    /// <summary>
    /// Public read of the inherited IsEntered flag.
    /// </summary>
    public bool IsParentEntered()
    {
        return IsEntered;
    }

    /// <summary>
    /// A back press closes the dialog only while neither the power-up store nor the purchase review
    /// dialog is active.
    /// </summary>
    private void HandleBackButton()
    {
        if(!DialogManager.Instance.IsActiveUI("PowerUpStoreDialog") && !DialogManager.Instance.IsActiveUI("PurchaseReviewDialog"))
            CloseWindow();
    }

    #endregion

}
