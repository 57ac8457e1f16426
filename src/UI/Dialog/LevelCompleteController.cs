/*
 * Runs the level-complete dialog as a timed chain of tweens tracked by a string-named state
 * machine. Initialize puts every animated piece in its hidden starting pose. Enter then plays the
 * banner, and the banner's completion animates only the stars that were reached. The button entry
 * follows and finally sets the Complete state. SkipEnterAnimation switches to the quick variants
 * and forces the Advancing state, so the state checks in the normal path's late callbacks stop it
 * from continuing. The exit actions branch on the current level's Source, and Exited runs
 * SequencerAdvance and, after a replay request, opens the pre-game dialog.
 */
using System.Collections.Generic;
using System;

using UnityEngine;
using UnityEngine.UI;

public class LevelCompleteController : DialogController
{
    // public
    public GameObject AdvanceOverlay;
    public GameObject ReplayButton;
    public Image Darken;
    public GameObject Content;
    public GameObject StarBanner;
    public GameObject QuoteContainer;
    public RectTransform Star1;
    public RectTransform Star2;
    public RectTransform Star3;
    public GameObject Title;
    public Text Level;
    public Text Complete;
    public Text Score;
    public Image TopLine;
    public Image BottomLine;
    public RectTransform ButtonsContainer;
    public RectTransform FaceBookContainer;
    public GameObject LeaderboardContainer;

    // Banner stuff
    private RectTransform StarsRect;
    private RectTransform TitleRect;
    private RectTransform TopLineRect;
    private RectTransform BotLineRect;

    // Data stuff
    private long mLevelID;
    private int mScore;

    /// <summary>
    /// Star-reached flags snapshotted in StartBanner. They decide which stars animate, and when all
    /// three are false the star step is skipped straight to the buttons.
    /// </summary>
    bool S1;
    bool S2;
    bool S3;

    // Quote stuff
    private QuoteCardController mQuoteCard;
    private RectTransform mQuoteRect;
    private QuotePictureController mQuotePic;
    private RectTransform mQuotePicRect;

    /// <summary>
    /// Invoked in Exited whenever it is non-null. The episode branches of GoToMap and
    /// AdvanceToNextLevel also invoke it and then clear it, so Exited does not run it a second
    /// time.
    /// </summary>
    public Action SequencerAdvance { get; set; }       

    /// <summary>
    /// Set by ReplayLevel and read in Exited to decide whether to reopen the pre-game dialog.
    /// </summary>
    private bool mRestartOnExit;
    private bool mAdvanceOnExit;
    /// <summary>
    /// Becomes true only when the banner slide-in sequence finishes; PreStartStars checks it.
    /// </summary>
    private bool mBannerLoaded;

    /// <summary>
    /// States are addressed by string, and transitions are forced. StartStarsSequence and the star
    /// OnComplete compare CurrentState against literal names, so renaming a state means changing
    /// those literals too.
    /// </summary>
    private StateMachine mState;

    /// <summary>
    /// Holds the composition most recently started, which Exit stops if one is set. ShowQuoteCard
    /// nulls it before running its own sequence.
    /// </summary>
    private TweenComp CurrentAnimation;

    /// <summary>
    /// Guards the episode exit branches so the episode sequence starts at most once, even if both
    /// exit actions or repeated presses reach it.
    /// </summary>
    public  bool mEpisodeExiting;

    /// <summary>
    /// Recolored by SetColors from the level theme.
    /// </summary>
    public List<Image> BannerFolds;
    public Image       ScoreBox;
    public Image       CenterBanner;

    public Image       RightTassle;
    public Image       LeftTassle;

    /// <summary>
    /// Set in StartBanner before SetColors runs; SetColors reads it, so that order must be kept.
    /// </summary>
    private LifeFocusType mTheme;

    /// <summary>
    /// Applies theme colors and gradient materials to the banner parts. It loops over every entry
    /// of BannerFolds, so every list element must be assigned.
    /// </summary>
    private void SetColors()
    {
        for (int i = 0; i < BannerFolds.Count; i++)
        {
            BannerFolds[i].color = ColorUtils.PreGameRearBannerColor(mTheme);
        }
        
        CenterBanner.material = ColorUtils.ScoreBannerCenterGradient(mTheme);
        LeftTassle.material   = ColorUtils.ScoreBannerLeftGradient(mTheme);
        RightTassle.material  = ColorUtils.ScoreBannerRightGradient(mTheme);

        ScoreBox.color = ColorUtils.PreGameScoreCardColor(mTheme);
    }

    /// <summary>
    /// Fixed in Initialize from the Facebook login state. When true, the Facebook container stays
    /// hidden and the leaderboard module loads at the end of the button entry.
    /// </summary>
    private bool mShowLeaderboard;

    /// <summary>
    /// Starting y from which the slide-in tweens lerp. Enter sets it to -600 and the event path
    /// sets it to -1200. For example, PlayInButtons at val 0.5 with -600 gives Lerp(-600, -240,
    /// 0.5) = -420.
    /// </summary>
    private float _offset = 0f;

    /// <summary>
    /// Puts the dialog in its pre-animation pose: the top line at zero size, the stars banner,
    /// buttons, Facebook box and bottom line at y -600, the title at half scale, the label texts
    /// and the darken overlay fully transparent, and the stars at zero scale. It then resets the
    /// exit flags and builds the state machine.
    /// </summary>
    public override bool Initialize(string name)
    {
        base.Initialize(name);
        this.StarsRect = this.StarBanner.GetComponent<RectTransform>();
        this.TitleRect = this.Title.GetComponent<RectTransform>();
        this.TopLineRect = this.TopLine.gameObject.GetComponent<RectTransform>();
        this.BotLineRect = this.BottomLine.gameObject.GetComponent<RectTransform>();
        this.TopLineRect.sizeDelta = new Vector2(0.0f, 0.0f);
        this.StarsRect.anchoredPosition = new Vector2(0.0f, -600f);
        this.ButtonsContainer.anchoredPosition = new Vector2(0.0f, -600f);
        this.FaceBookContainer.anchoredPosition = new Vector2(0.0f, -600f);
        this.BotLineRect.anchoredPosition = new Vector2(0.0f, -600f);
        this.TitleRect.localScale = new Vector3(0.5f, 0.5f, 0.5f);
        this.Level.color = new Color(1, 1, 1, 0);
        this.Complete.color = new Color(1, 1, 1, 0);
        this.Darken.color = new Color(0, 0, 0, 0);

        this.Star1.localScale = Vector3.zero;
        this.Star3.localScale = Vector3.zero;
        this.Star2.localScale = Vector3.zero;

        mRestartOnExit = false;
        mAdvanceOnExit = false;
        mBannerLoaded = false;

        mEpisodeExiting = false;

        LoadStates();
        AdvanceOverlay.SetActive(true);

        // During an active marathon, episode levels hide the replay button.
        if (Game.Instance.CurrentLevel.Source == LevelSource.Episode)
        {
            if (EpisodeManager.Instance.MarathonActive)
            {
                ReplayButton.SetActive(false);
            }
        }

        // A logged-in account gets the leaderboard instead of the Facebook login box.
        if (FacebookManager.Instance.IsAccountLoggedIn)
        {
            mShowLeaderboard = true;
            this.FaceBookContainer.gameObject.SetActive(false);
        }
        else
        {
            mShowLeaderboard = false;
            this.FaceBookContainer.gameObject.SetActive(true);
        }

        
        return true;
    }

    /// <summary>
    /// Creates all states and begins in Start. Only Complete has an enter handler: it ends the
    /// level-complete music and, 2.5 s later, starts map music with a 0.5 s fade.
    /// </summary>
    private void LoadStates()
    {
        this.mState = new StateMachine("LevelCompleteStates");
        this.mState.CreateState("Start");
        this.mState.CreateState("Banner");
        this.mState.CreateState("Stars");
        this.mState.CreateState("Quote");
        this.mState.CreateState("Buttons");
        var completeState = this.mState.CreateState("Complete");
        completeState.OnEnter = () =>
        {
            MusicManager.Instance.LevelCompleteEnd();


            float EndFadeTime = 0.5f;
            float DelayTime = 2.5f;

            Wait.For(DelayTime, () =>
            {
                MusicManager.Instance.StartMapMusic(EndFadeTime);
            });
        };
        this.mState.CreateState("Advancing");
        
        this.mState.Begin("Start");
    }

    /// <summary>
    /// Registers the back button, which Exit unregisters by passing a delegate for the same method.
    /// </summary>
    public override void Enter()
    {
        base.Enter();
        Signal.AddListener(SigType.BackButton, new Callback(HandleBackButton));

        // This must be set before StartBanner, because the banner slide-in lerps from _offset on
        // its first frame.
        _offset = -600f;

        // Event levels override the offset and layout before the banner starts.
        if (Game.Instance.CurrentLevel.Source == LevelSource.Event)
        {
            HandleSpecialEvent();
        }

        this.StartBanner();
    }

    /// <summary>
    /// Hides the board at once and moves the slide-in elements to y -1200, so they travel further
    /// when they enter. It also raises the content to y 200 and hides the score box.
    /// </summary>
    private void HandleSpecialEvent()
    {
        _offset = -1200f;

        Globals.Board.HideBoard(0f);
        ButtonsContainer.anchoredPosition = new Vector2(0f, _offset);
        this.BotLineRect.anchoredPosition = new Vector2(0f, _offset);
        this.FaceBookContainer.anchoredPosition = new Vector2(0f, _offset);
        this.StarsRect.anchoredPosition = new Vector2(0f, _offset);

        RectTransform contentRect = this.Content.GetComponent<RectTransform>();
        contentRect.anchoredPosition = new Vector2(0f,200f);

        this.ScoreBox.gameObject.SetActive(false);
    }

    public override void Entered()
    {
        base.Entered();
    }

    /// <summary>
    /// Forces the Banner state, snapshots the level data and colors, and builds the level label.
    /// Episode levels append the episode display number, event levels show no number, and every
    /// other source appends the ultimate level order. It then plays three sequences on StarBanner:
    /// a 1.0 s slide-in whose completion sets mBannerLoaded and starts the stars, a 1.25 s top-line
    /// grow whose completion calls Entered, and a 1.25 s darken.
    /// </summary>
    public void StartBanner()
    {
        this.mState.ForceSetState("Banner");
        mLevelID = Globals.Level.Data.ID;
        mTheme = GameUtils.GetThemeForCurrentLevel();
        SetColors();

        mScore = Globals.Level.CurrentScore;
        S1 = Globals.Level.Goals.Star1Reached;
        S2 = Globals.Level.Goals.Star2Reached;
        S3 = Globals.Level.Goals.Star3Reached;

        this.Score.text = string.Format("{0:n0}", mScore);

        if (Game.Instance.CurrentLevel.Source == LevelSource.Episode)
        {
            this.Level.text = CSVManager.Get("GameText", "ui_level", CSVManager.Language).ToUpper() + " " + EpisodeManager.Instance.Current.GetLevelDisplayNumberById(Game.Instance.CurrentLevel.Data.ID);
        }
        else if (Game.Instance.CurrentLevel.Source == LevelSource.Event)
        {
            this.Level.text = CSVManager.Get("GameText", "ui_level", CSVManager.Language).ToUpper();
        }
        else
        {
            this.Level.text = CSVManager.Get("GameText", "ui_level", CSVManager.Language).ToUpper() + " " + Game.Instance.GetUltimateLevelOrder(mLevelID);
        }

        this.CurrentAnimation = Tween.CreateComp("LevelCompleteEnter1");
        TweenSequence banner = this.CurrentAnimation.AddSequence(this.StarBanner, () => {
            this.mBannerLoaded = true;
            this.StartStarsSequence();
        });
        banner.AddClip(Tween.OnUpdate(PlayBannerSlideIn, 1.0f, EaseType.EaseOutCubic, 0.0f));

        TweenSequence sequence2 = this.CurrentAnimation.AddSequence(this.StarBanner, Entered);
        sequence2.AddClip(Tween.OnUpdate(PlayTopLineGrow, 1.25f, EaseType.EaseOutQuad, 0.6f));

        TweenSequence sequence3 = this.CurrentAnimation.AddSequence(this.StarBanner, null);
        sequence3.AddClip(Tween.OnUpdate(PlayDarken, 1.25f, EaseType.EaseOutQuad, 0.6f));
        this.CurrentAnimation.Play();

        // Starts the stars right away only if an earlier banner run already set mBannerLoaded;
        // otherwise the slide-in's completion callback starts them.
        this.PreStartStars();
    }

    public void PreStartStars()
    {
      
        if (this.mBannerLoaded)
        {
          
            this.StartStarsSequence();
        }
       
    }

    /// <summary>
    /// Does nothing unless the state is still Banner, so a skip that already moved the state to
    /// Advancing turns the late banner callback into a no-op.
    /// </summary>
    public void StartStarsSequence()
    {
        if (this.mState.CurrentState != "Banner")
        {
            return;
        }

        // With no stars reached, the star step is skipped and the buttons enter straight away.
        if (!S1 && !S2 && !S3)
        {
            this.StartButtonsEnter();
            return;
        }

        this.mState.ForceSetState("Stars");

        this.CurrentAnimation = Tween.CreateComp("PlayStars");

        // The reached stars start at offsets 0, 0.5 and 1.0 s; a star that was not reached stays
        // at the zero scale set in Initialize.
        if (S1)
        {
            AnimateStar(this.Star1.gameObject, CurrentAnimation, "Audio/Cues/CompleteStar1", 0.0f);
        }

        if (S2)
        {
            AnimateStar(this.Star2.gameObject, CurrentAnimation, "Audio/Cues/CompleteStar2", 0.5f);
        }

        if (S3)
        {
            AnimateStar(this.Star3.gameObject, CurrentAnimation, "Audio/Cues/CompleteStar3", 1.0f);
        }

        // Enters the buttons only if nothing has changed the state while the stars were playing,
        // such as a skip that set Advancing.
        CurrentAnimation.OnComplete = () => 
        {
            if (this.mState.CurrentState == "Stars")
            {
                this.StartButtonsEnter();
            }
        };
        CurrentAnimation.Play();
    }

    /// <summary>
    /// Skip variant with tighter offsets of 0, 0.2 and 0.4 s. It changes no state and does nothing
    /// when it completes, because SkipEnterAnimation has already started the buttons.
    /// </summary>
    public void StartStarsSequenceQuick()
    {
        this.CurrentAnimation = Tween.CreateComp("PlayStarsQuick");

        if (S1)
        {
            AnimateStar(this.Star1.gameObject, CurrentAnimation, "Audio/Cues/CompleteStar1", 0.0f);
        }

        if (S2)
        {
            AnimateStar(this.Star2.gameObject, CurrentAnimation, "Audio/Cues/CompleteStar2", 0.2f);
        }

        if (S3)
        {
            AnimateStar(this.Star3.gameObject, CurrentAnimation, "Audio/Cues/CompleteStar3", 0.4f);
        }

        CurrentAnimation.OnComplete = () =>
        {
        };
        CurrentAnimation.Play();
    }

    /// <summary>
    /// Maps QuoteContainer's position from UI-camera world space to viewport space, then back to
    /// world space in the Alert and Game cameras. This lets the in-level quote fly to the card's
    /// on-screen spot, with the particle burst on the Alert layer appearing at 0.45 s, just before
    /// the 0.5 s flight ends.
    /// </summary>
    public void ShowQuoteCard()
    {
        CurrentAnimation = null;
        this.mState.ForceSetState("Quote");

        Vector3 guiPos = this.QuoteContainer.transform.position;
        Vector3 viewportPos = CameraManager.Instance.GetCamera("UI").WorldToViewportPoint(guiPos);
        Vector3 alertPos = CameraManager.Instance.GetCamera("Alert").ViewportToWorldPoint(viewportPos);
        Vector3 cardPos = CameraManager.Instance.GetCamera("Game").ViewportToWorldPoint(viewportPos);
        Game.Instance.CurrentLevel.Quote.AnimateToQuoteCard(cardPos, 0.5f);
        Wait.For(0.45f, () => {
            ResourceManager.Create("QuoteBurstParticles", alertPos);
        });

        // The card module starts at zero scale and grows through PlayQuoteCardEnter over 0.75 s.
        this.mQuoteCard = (QuoteCardController) DialogManager.Instance.AddModuleOld("QuoteCardModule", this, this.QuoteContainer);
        this.mQuoteCard.SetUp(Game.Instance.CurrentLevel.Data.ID);

        this.mQuoteRect = this.mQuoteCard.gameObject.GetComponent<RectTransform>();
        this.mQuoteRect.localScale = new Vector3(0,0,0);

        var sequence = Tween.CreateSequence("PlayQuote", this.mQuoteCard.gameObject);
        sequence.AddClip(Tween.OnUpdate(PlayQuoteCardEnter, 0.75f, EaseType.EaseOutCubic, 0.0f));
        sequence.Play();

        AudioManager.Instance.PlayCue("Audio/Cues/CompleteCardCollect", 0, false);
    }

    /// <summary>
    /// Follows the same three-camera mapping as ShowQuoteCard with shorter timings: a 0.25 s flight
    /// and the burst at 0.2 s. It loads the picture module instead of the card module.
    /// </summary>
    public void StartQuoteCardEnterQuick()
    {
        Vector3 guiPos = this.QuoteContainer.transform.position;
        Vector3 viewportPos = CameraManager.Instance.GetCamera("UI").WorldToViewportPoint(guiPos);
        Vector3 alertPos = CameraManager.Instance.GetCamera("Alert").ViewportToWorldPoint(viewportPos);
        Vector3 cardPos = CameraManager.Instance.GetCamera("Game").ViewportToWorldPoint(viewportPos);
        Game.Instance.CurrentLevel.Quote.AnimateToQuoteCard(cardPos, 0.25f);
        Wait.For(0.2f, () => {
            ResourceManager.Create("QuoteBurstParticles", alertPos);
        });

        this.mQuotePic = (QuotePictureController) DialogManager.Instance.AddModuleOld("QuotePictureModule", this, this.QuoteContainer);
        this.mQuotePic.SetData(mLevelID);

        this.mQuotePicRect = this.mQuotePic.gameObject.GetComponent<RectTransform>();
        this.mQuotePicRect.localScale = new Vector3(0,0,0);

        var sequence = Tween.CreateSequence("PlayQuote Quick", this.mQuotePic.gameObject);
        sequence.AddClip(Tween.OnUpdate(PlayQuoteCardEnter, 0.5f, EaseType.EaseOutCubic, 0.25f));
        sequence.Play();
    }

    /// <summary>
    /// Slides in the buttons, the bottom line and then the Facebook box, each over 0.5 s, with
    /// trailing timing arguments of 0, 0.2 and 0.4. When the leaderboard is shown, the third
    /// sequence has zero duration and exists only to call ShowLeaderboard when it completes.
    /// LevelCompleteDialogEntered is sent both right after the entry starts and when it completes,
    /// and completion forces the Complete state.
    /// </summary>
    public void StartButtonsEnter()
    {
        this.mState.ForceSetState("Buttons");

        TweenComp buttonsEnterComp = Tween.CreateComp("Other Buttons Enter");

        TweenSequence sequence1 = buttonsEnterComp.AddSequence(this.gameObject);
        sequence1.AddClip(Tween.OnUpdate(PlayInButtons, 0.5f, EaseType.EaseOutCubic, 0.0f));

        TweenSequence sequence2 = buttonsEnterComp.AddSequence(this.gameObject);
        sequence2.AddClip(Tween.OnUpdate(PlayInBottomLine, 0.5f, EaseType.EaseOutCubic, 0.2f));

        if (!mShowLeaderboard)
        {
            TweenSequence sequence3 = buttonsEnterComp.AddSequence(this.gameObject);
            sequence3.AddClip(Tween.OnUpdate(PlayInFacebook, 0.5f, EaseType.EaseOutCubic, 0.4f));
        }
        else
        {
            TweenSequence sequence3 = buttonsEnterComp.AddSequence(this.gameObject, () => ShowLeaderboard());
            sequence3.AddClip(Tween.OnUpdate(PlayInFacebook, 0.0f, EaseType.Linear, 0.4f));
        }

        buttonsEnterComp.OnComplete = () =>
        {
            this.mState.ForceSetState("Complete");
            Signal.Send(SigType.LevelCompleteDialogEntered);
        };
        buttonsEnterComp.Play();

        AdvanceOverlay.SetActive(false);
        Signal.Send(SigType.LevelCompleteDialogEntered);
    }

    /// <summary>
    /// Skip variant of the button entry, using 0.3 s clips. It does not set the Buttons state,
    /// because SkipEnterAnimation sets the state itself. Its completion still forces Complete.
    /// </summary>
    public void StartButtonsEnterQuick()
    {
        TweenComp buttonsEnterComp = Tween.CreateComp("Other Buttons Enter");

        TweenSequence sequence1 = buttonsEnterComp.AddSequence(this.gameObject);
        sequence1.AddClip(Tween.OnUpdate(this.PlayInButtons, 0.3f, EaseType.EaseOutCubic, 0.0f));

        TweenSequence sequence2 = buttonsEnterComp.AddSequence(this.gameObject);
        sequence2.AddClip(Tween.OnUpdate(this.PlayInBottomLine, 0.3f, EaseType.EaseOutCubic, 0.1f));

        if (!mShowLeaderboard)
        {
            TweenSequence sequence3 = buttonsEnterComp.AddSequence(this.gameObject);
            sequence3.AddClip(Tween.OnUpdate(this.PlayInFacebook, 0.3f, EaseType.EaseOutCubic, 0.2f));
        }
        else
        {
            // This leaderboard sequence has no clip; it only carries the ShowLeaderboard callback
            // and a 0.2 argument.
            TweenSequence sequence3 = buttonsEnterComp.AddSequence(this.gameObject, () => ShowLeaderboard(), 0.2f);
        }

        buttonsEnterComp.OnComplete = () =>
        {
            this.mState.ForceSetState("Complete");
            Signal.Send(SigType.LevelCompleteDialogEntered);
        };
        buttonsEnterComp.Play();

        AdvanceOverlay.SetActive(false);
        Signal.Send(SigType.LevelCompleteDialogEntered);
    }

    /// <summary>
    /// Loads the leaderboard module into LeaderboardContainer only when logged in and the level's
    /// source is not Episode. The level number comes from the ultimate level order, and the module
    /// gets data only if the cast result is non-null.
    /// </summary>
    public void ShowLeaderboard()
    {
        if (FacebookManager.Instance.IsAccountLoggedIn && Game.Instance.CurrentLevel.Source != LevelSource.Episode)
        {
            int levelId = 0;
            if (Globals.Level.Source == LevelSource.Episode)
            {
                levelId = EpisodeManager.Instance.GetLevelIndexFromId(Globals.Level.Data.ID);
            }
            else
            {
                levelId = Game.Instance.GetUltimateLevelOrder(Globals.Level.Data.ID);
            }

            var leaderboard = (LeaderboardController)DialogManager.Instance.AddModuleOld("LeaderboardDialog", this, LeaderboardContainer);
            if (leaderboard != null)
            {
                leaderboard.SetData(levelId);
            }
        }
    }

    /// <summary>
    /// Tints the overlay dark green with alpha val * 0.5, so a finished tween leaves alpha at 0.5.
    /// </summary>
    public void PlayDarken(float val)
    {
        this.Darken.color = new Color(0, 0.2f, 0.1f, val * 0.5f);
    }

    /// <summary>
    /// Reverses PlayDarken: at val 0.2 the alpha is (1 - 0.2) * 0.5 = 0.4, and at val 1 it is 0.
    /// </summary>
    public void PlayUnDarken(float val)
    {
        this.Darken.color = new Color(0, 0.2f, 0.1f, (1f - val) * 0.5f);
    }

    /// <summary>
    /// Scales the quote card uniformly from 0 up to the tween value.
    /// </summary>
    public void PlayQuoteCardEnter(float val)
    {
        mQuoteRect.localScale = new Vector3(val, val, val);
    }

    /// <summary>
    /// Each PlayIn method lerps y from _offset to a fixed resting height: -240 for the buttons,
    /// -370 for the bottom line and -400 for the Facebook box.
    /// </summary>
    public void PlayInButtons(float val)
    {
        this.ButtonsContainer.anchoredPosition = new Vector2(0f, Mathf.Lerp(_offset, -240f, val));
    }

    public void PlayInBottomLine(float val)
    {
        this.BotLineRect.anchoredPosition = new Vector2(0f, Mathf.Lerp(_offset, -370f, val));
    }

    public void PlayInFacebook(float val)
    {
        this.FaceBookContainer.anchoredPosition = new Vector2(0f, Mathf.Lerp(_offset, -400f, val));
    }

    /// <summary>
    /// At val 0.5 with _offset -600, the banner sits at y -350, the title is at scale 0.55, and
    /// both label texts are at alpha 0.5.
    /// </summary>
    public void PlayBannerSlideIn(float val)
    {
        this.StarsRect.anchoredPosition = new Vector2(0.0f, Mathf.Lerp(_offset, -100f, val));
        float s = Mathf.Lerp(0.1f, 1.0f, val);
        this.TitleRect.localScale = new Vector3(s, s, s);
        this.Level.color = new Color(1, 1, 1, val);
        this.Complete.color = new Color(1, 1, 1, val);
    }

    /// <summary>
    /// Converts a UI world position to viewport space, then to Alert-camera world space, so the
    /// burst appears over the star.
    /// </summary>
    public void PlayStarParticles(Vector3 UIpos)
    {
        Vector3 viewportPos = CameraManager.Instance.GetCamera("UI").WorldToViewportPoint(UIpos);
        Vector3 alertPos = CameraManager.Instance.GetCamera("Alert").ViewportToWorldPoint(viewportPos);
        ResourceManager.Create("StarBurstParticles", alertPos);
    }

    /// <summary>
    /// Grows the top line to a width of val * 600 with a fixed height of 2; at val 1 it is 600
    /// wide.
    /// </summary>
    public void PlayTopLineGrow(float val)
    {
        this.TopLineRect.sizeDelta = new Vector2(val * 600f, 2f);
    }

    /// <summary>
    /// Pops the star to 1.5, then 0.85, then 1.1, then 1.0, over 0.25 + 0.2 + 0.15 + 0.1 = 0.7 s
    /// after its offset. The particles and sound fire when the first clip starts, which is after
    /// that offset.
    /// </summary>
    private void AnimateStar(GameObject go, TweenComp comp, string starSound, float delay)
    {
        TweenSequence sequence = comp.AddSequence(go, null, delay);

        sequence.AddClip(Tween.ScaleTo((Vector3.one * 1.5f), 0.25f, EaseType.EaseOutCubic, 0.0f).SetOnStart(() => 
        {
            PlayStarParticles(go.transform.position);
            AudioManager.Instance.PlayCue(starSound, 0, null, false);
        }));

        sequence.AddClip(Tween.ScaleTo((Vector3.one * 0.85f), 0.2f, EaseType.EaseInOutQuad, 0.0f));
        sequence.AddClip(Tween.ScaleTo((Vector3.one * 1.1f), 0.15f, EaseType.EaseInOutQuad, 0.0f));
        sequence.AddClip(Tween.ScaleTo((Vector3.one * 1f),  0.1f, EaseType.EaseInOutSine, 0.0f));
    }

    /// <summary>
    /// Multiplies (1, 1) by val; converting that Vector2 to Vector3 leaves z at 0.
    /// </summary>
    public void PlayStar1(float val)
    {
        this.Star1.localScale = val * new Vector2(1f, 1);
    }

    public void PlayStar2(float val)
    {
        this.Star2.localScale = val * new Vector2(1f, 1);
    }

    public void PlayStar3(float val)
    {
        this.Star3.localScale = val * new Vector2(1f, 1);
    }

    /// <summary>
    /// Sets the flag before removing the dialog, because Exited reads it once the exit tween ends
    /// to open PreGameDialog.
    /// </summary>
    public void ReplayLevel()
    {
        this.mRestartOnExit = true;
        DialogManager.Instance.Remove("LevelCompleteDialog");
    }

    /// <summary>
    /// Branches on the level source. Normal and unlisted sources continue the sequence with false
    /// and remove the dialog after the map loads. Episode starts the episode sequence once and
    /// fires SequencerAdvance, clearing it. Event removes both dialogs and transitions to the event
    /// screen. Editor exits to main and shows the chapter editor once the dialog has been removed.
    /// </summary>
    public void GoToMap()
    {
        mRestartOnExit = false;

        switch(Game.Instance.CurrentLevel.Source)
        {
        case LevelSource.Normal:
            SequenceManager.Instance.ContinueLevelComplete(false);
            Game.Instance.LoadMapInBackground(() =>
            {
                DialogManager.Instance.Remove("LevelCompleteDialog");
            });
            break;
        case LevelSource.Episode:
                // The guard makes repeated presses return early, so the episode sequence is not
                // started twice.
                if (mEpisodeExiting)
                    return;
                mEpisodeExiting = true;

                SequenceManager.Instance.StartLevelToEpisodeSequence(true);
                if (this.SequencerAdvance != null)
                {
                    this.SequencerAdvance();
                    this.SequencerAdvance = null;
                }
            break;
        case LevelSource.Event:
            Debug.LogWarning("[LevelComplete]: Goto special event");
            DialogManager.Instance.Remove("LevelCompleteDialog");
            DialogManager.Instance.Remove("LevelQuoteCardDialog");
      
            ChallengeManager.EventComplete();         
            ChallengeManager.TransitionTo(ScreenTransitionController.NextState.EventFromLevel );
          
            break;
        case LevelSource.Editor:
            Game.Instance.ExitToMain();
            DialogManager.Instance.Remove("LevelQuoteCardDialog");

            DialogManager.Instance.Remove("LevelCompleteDialog", ()=>
            {
                 DialogManager.Instance.Show("ChapterEditorDialog");
            });

   
            break;

        default:
            SequenceManager.Instance.ContinueLevelComplete(false);
            Game.Instance.LoadMapInBackground(() =>
            {
                DialogManager.Instance.Remove("LevelCompleteDialog");
            });
            break;
        }


    }

    /// <summary>
    /// Mirrors GoToMap, but Normal and unlisted sources pass true to ContinueLevelComplete. Editor
    /// goes through a background map load before it shows the chapter editor.
    /// </summary>
    public void AdvanceToNextLevel()
    {
        mRestartOnExit = false;

        switch(Game.Instance.CurrentLevel.Source)
        {
        case LevelSource.Normal:
            SequenceManager.Instance.ContinueLevelComplete(true);
            Game.Instance.LoadMapInBackground(() =>
            {
                DialogManager.Instance.Remove("LevelCompleteDialog");
            });
            break;

		case LevelSource.Episode:
            if (mEpisodeExiting)
                return;
            mEpisodeExiting = true;

            SequenceManager.Instance.StartLevelToEpisodeSequence(true);
			if (this.SequencerAdvance != null)
			{
				this.SequencerAdvance();
				this.SequencerAdvance = null;
			}
			break;
        case LevelSource.Event:
            DialogManager.Instance.Remove("LevelCompleteDialog");
            DialogManager.Instance.Remove("LevelQuoteCardDialog");
            ChallengeManager.EventComplete();
            ChallengeManager.TransitionTo(ScreenTransitionController.NextState.EventFromLevel);
            break;
        case LevelSource.Editor:
            SequenceManager.Instance.ContinueLevelComplete(false);
            Game.Instance.LoadMapInBackground(() =>
            {
                DialogManager.Instance.Remove("LevelCompleteDialog");

                DialogManager.Instance.Show("ChapterEditorDialog");
            });
            break;  
        default:
            SequenceManager.Instance.ContinueLevelComplete(true);
            Game.Instance.LoadMapInBackground(() =>
            {
                DialogManager.Instance.Remove("LevelCompleteDialog");
            });
            break;
       	}
    }

    /// <summary>
    /// Login results arrive through LoginSuccess and LoginFail.
    /// </summary>
    public void FBLogin()
    {
        FacebookManager.Instance.Login(LoginSuccess, LoginFail);
    }

    /// <summary>
    /// Stops the running entry composition, if any, and slides the content down 600 over 0.6 s. The
    /// 0.5 s undarken sequence calls Exited when it finishes, so Exited runs after the fade rather
    /// than here.
    /// </summary>
    public override void Exit(bool terminate)
    {
        base.Exit(terminate);
        
		if ( CurrentAnimation != null )
			CurrentAnimation.Stop();

        this.SlideDown(this.Content, 600f, 0.6f, null, 0f, EaseType.EaseInBack);
        TweenSequence sequence = Tween.CreateSequence("Undarken", this.gameObject, this.Exited);
        sequence.AddClip(Tween.OnUpdate(PlayUnDarken, 0.5f, EaseType.EaseOutQuad, 0.0f));
        sequence.Play();

        Signal.RemoveListener(SigType.BackButton, new Callback(HandleBackButton));
    }

    /// <summary>
    /// Runs SequencerAdvance if it is still set. For a replay it hides any active quote card and
    /// opens PreGameDialog, configured by SetUpDialog.
    /// </summary>
    public override void Exited()
    {
        base.Exited();

        if (this.SequencerAdvance != null)
        {
            this.SequencerAdvance();
        }

        if(this.mRestartOnExit)
        {
            var quote = (QuoteCardController)DialogManager.Instance.GetActiveDialog("LevelQuoteCardDialog");
            
            if(quote != null)
                quote.HideQuoteCard();

            DialogManager.Instance.Show<PreGameController>("PreGameDialog", SetUpDialog);
        }
    }

    /// <summary>
    /// Configures the pre-game dialog by level source: episode and event levels pass their level
    /// data, and every other source passes only the level ID.
    /// </summary>
    private void SetUpDialog(PreGameController ctrl)
    {
        if (Game.Instance.CurrentLevel.Source == LevelSource.Episode)
        {
            ctrl.SetUpForEpisode(Game.Instance.CurrentLevel.Data, true);
        }
		else if (Game.Instance.CurrentLevel.Source == LevelSource.Event)
		{
			ctrl.SetUpForEvent(Game.Instance.CurrentLevel.Data, true);
		}
        else
        {
            ctrl.SetUpForNormalLevel(Game.Instance.CurrentLevel.Data.ID, true);
        }
    }

    /// <summary>
    /// Passed as the slide-down completion callback: it hides the level background over 1 s and
    /// starts the map's quote reveal.
    /// </summary>
    public void FadeToMap()
    {
        Game.Instance.CurrentLevel.HideBackground(1f);
        Game.Instance.CurrentMapManager.AnimateQuoteReveal(0f, 2f, 3f, true);
    }

    //Advancing...
    private void AdvanceToNextLevelInternal()
    {
        // Slides the content down over 0.5 s and then calls FadeToMap. Its undarken sequence ends
        // in Entered rather than Exited, so no exit handling runs from this path.
        mAdvanceOnExit = true;
        this.SlideDown(this.Content, 600f, 0.5f, FadeToMap, 0f, EaseType.EaseInBack);
        TweenSequence sequence = Tween.CreateSequence("Undarken", this.gameObject, this.Entered);
        sequence.AddClip(Tween.OnUpdate(PlayUnDarken, 0.5f, EaseType.EaseOutQuad, 0.0f));
        sequence.Play();
    }

    public void GoToMapInternal()
    {
        mAdvanceOnExit = false;
        DialogManager.Instance.Remove("LevelCompleteDialog");
    }

    /// <summary>
    /// States Complete and Buttons only switch to Advancing. Start, Banner, Stars and Quote first
    /// start the quick button entry, which changes no state, then switch to Advancing. The final
    /// branch covers Start and Banner, where no stars have animated yet, so it also plays the quick
    /// stars. Setting Advancing makes the state checks in StartStarsSequence and the star
    /// OnComplete stop the normal path.
    /// </summary>
    public void SkipEnterAnimation()
    {
        AdvanceOverlay.SetActive(false);

        if (this.mState.CurrentState == "Complete")
            this.mState.ForceSetState("Advancing");
        else if (this.mState.CurrentState == "Buttons")
        {
            this.mState.ForceSetState("Advancing");
        }
        else
        {
            this.StartButtonsEnterQuick();

            if (this.mState.CurrentState == "Quote")
            {
                this.mState.ForceSetState("Advancing");
            }
            else if (this.mState.CurrentState == "Stars")
            {
                this.mState.ForceSetState("Advancing");

            }
            else
            {
                this.mState.ForceSetState("Advancing");
                this.StartStarsSequenceQuick();
            }
            
        }

       
    }

    /// <summary>
    /// Hides the login box. If the Facebook manager still reports no logged-in account, it saves
    /// the Facebook user ID and logs in to the account before finishing; otherwise it finishes
    /// straight away.
    /// </summary>
    private void LoginSuccess()
    {
        FaceBookContainer.gameObject.SetActive(false);

        if ( ! FacebookManager.Instance.IsAccountLoggedIn )
        {
            AccountManager.Instance.SaveFBID(FacebookManager.Instance.UserID);
            
            AccountManager.Instance.LogIn(false, EndLoginSuccess);
        }
        else
        {
            EndLoginSuccess(true);
        }
    }

    /// <summary>
    /// Runs the same whatever the result value. It recomputes the level list index and area for the
    /// current active level, transitions to the map, removes this dialog, and hides any active
    /// quote card.
    /// </summary>
    private void EndLoginSuccess(bool i_result)
    {
        long currentMarkerId = Game.Instance.Progress.CurrentActiveLevel;
        Game.Instance.LevelsDataListIndex = Game.Instance.GetLevelIndexFromUnorderedList(currentMarkerId);
        int currentAreaPath = Game.Instance.Progress.GetAreaOfMarkerId(currentMarkerId);
        Game.Instance.TransitionToMap(false, currentAreaPath);

        DialogManager.Instance.Remove("LevelCompleteDialog");
        var quote = (QuoteCardController)DialogManager.Instance.GetActiveDialog("LevelQuoteCardDialog");
        
        if(quote != null)
            quote.HideQuoteCard();
    }

    private void LoginFail()
    {
    }

    /// <summary>
    /// The back button behaves like pressing advance.
    /// </summary>
    private void HandleBackButton()
    {
        AdvanceToNextLevel();
    }
}
