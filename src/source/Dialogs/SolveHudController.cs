/*
 * Runs the full-screen phrase-solving panel: one button per playable letter, a hint booster and an
 * exit button. Initialize spawns a background at the game camera, parks the content and boosters
 * 1100 units below and the exit button 200 units above their places, builds the letter buttons and
 * subscribes to the end-game, win and letter-guess signals. Enter locks the level, hides the other
 * HUDs, pauses the goals and slides everything in. Each LetterGuess signal reaches
 * HandleLetterSelct, which fills the quote or, on a wrong letter, starts the pre-fail flow after a
 * delay. Exit reverses the Enter steps.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;

public class SolveHudController : LetterHudController
{
    public SnowFlakesController SnowFlakeController;
    /// <summary>
    /// Cleared by the first guess (CommitToSolve) or by SprayAndPray and set again on each Enter.
    /// While it is false, CancelGuess, CommitToSolve and the back button do nothing.
    /// </summary>
    private bool mExitAllowed = true;

    public GameObject LettersParent;
    public GameObject Content;
    public GameObject ExitButton;
    public GameObject Boosters;
    public GameObject SolvePowerUpHint;
    public Image ThemeIcon;
    public Image SolidBreak;

    /// <summary>
    /// Keyed by the playable letters from FillLetterButtons; HandleLetterSelct indexes it directly,
    /// so a letter outside that set makes the dictionary throw.
    /// </summary>
    private Dictionary<LetterType, LetterButtonController> mLetterButtons = new Dictionary<LetterType, LetterButtonController>();
   
    private SolveBackgroundControl Background;

    public bool mPickingInitial;

    private float mGap;

    private bool mPhraseSolved;

    public string SolvePowerHintLeft
    {
        get
        {
            // Shows the hint count when any hints remain and "+" otherwise, so 3 hints shows "3"
            // and 0 shows "+".
            if(Inventory.Instance.CountOf(RCRID.SolvePowerUpHint) > 0)
            {
                return Inventory.Instance.CountOf(RCRID.SolvePowerUpHint).ToString();
            }

            return "+"; 
        }
    }

    public override bool Initialize(string name)
    {
        base.Initialize(name);

        Vector3 camPos = CameraManager.Instance.GetCameraObject("Game").transform.position;
        // The background is placed at the game camera's x and y with z forced to 0.
        GameObject background = ResourceManager.Create("SolveBackground", new Vector3(camPos.x, camPos.y, 0));
        Background = background.GetComponent<SolveBackgroundControl>();

        MoveBy(Content, new Vector3(0, -1100, 0));
        MoveBy(ExitButton, new Vector3(0, 200, 0));
        MoveBy(Boosters, new Vector3 (0, -1100, 0));

        FillLetterButtons();

        // Only EndGame and LetterGuess are removed in Terminate; the WinConditionMet listener
        // removes itself inside HandlePhraseSolved.
        Signal.AddListener(SigType.EndGame, HandleEndGame, true);
        Signal.AddListener(SigType.WinConditionMet, HandlePhraseSolved, true);
        Signal.AddListener<LetterType>(SigType.LetterGuess, HandleLetterSelct, true);

        LifeFocusType theme = GameUtils.GetThemeForCurrentLevel();

        // Event levels hide the theme icon and show the solid break. Other themes load the sprite
        // named "ThemeIcon_" plus the theme's color name.
        if (theme == LifeFocusType.Event)
        {
            ThemeIcon.gameObject.SetActive(false);
            SolidBreak.gameObject.SetActive(true);
        }
        else
        {
            ThemeIcon.gameObject.SetActive(true);
            SolidBreak.gameObject.SetActive(false);

            string iconName = "ThemeIcon_" + GameUtils.GetThemeColorName(theme);
            ThemeIcon.sprite = ResourceManager.GetSprite(iconName);
        }

        ShowBoosters(true);

        return true;
    }

    public override void Terminate()
    {
        Signal.RemoveListener(SigType.EndGame, HandleEndGame);
        Signal.RemoveListener<LetterType>(SigType.LetterGuess, HandleLetterSelct);

        base.Terminate();
    }



    public void HandleEndGame()
    {

       
    }

    public override void Enter()
    {
        base.Enter();

        Background.Enter();
            
        CanGuess = true;

        // Marks the level as solving before the lock and the quote highlight; Exit clears the flag
        // again.
        Game.Instance.CurrentLevel.Solving = true;

        // Hide GameHUD and GameInfoHUD;
        DialogManager.Instance.Hide("GameHUD");
        DialogManager.Instance.Hide("GameInfoHUD");

        SetLetterTypes();

        Game.Instance.CurrentLevel.Lock();

        HighlightQuote();

        SlideUp(Content, 1100, 0.5f, Entered, 0.2f, EaseType.EaseOutQuint);

        // The exit button slides in only when the level's fail condition is not OutOfMoves;
        // otherwise it stays parked above the screen.
        if(Game.Instance.CurrentLevel.Goals.FailCondition != FailType.OutOfMoves)
        {
        SlideDown(ExitButton, 200, 0.5f, null, 0.2f, EaseType.EaseOutQuint);
        }

        SlideUp(Boosters, 1100, 0.5f, null, 0.2f, EaseType.EaseOutQuint);

        // Highlight the current QuoteArea
        Game.Instance.CurrentLevel.Quote.HighlightQuote(true);

        // Half the board header scaled by the UI scale, plus the board gap share for the level's
        // gaps, then reduced to 70 percent on the next line.
        mGap = (Game.Instance.Tuning.Board.Header / 2) * DialogManager.Instance.UIScale + (GameUtils.BoardGapPercent(0) * Globals.Level.BoardGaps);
        mGap = mGap * 0.7f;

        mExitAllowed = true;

        Game.Instance.CurrentLevel.Goals.Pause();

        AudioManager.Instance.PlayCue("Audio/Cues/SolvePanelOpen", 200);
        MusicManager.Instance.InterruptLevelMusic("Score_Solve", 0.5f);

        SnowFlakeController.Setup();

        // The back-button listener exists only while the panel is open; Exit removes it.
        Signal.AddListener(SigType.BackButton, HandleBackButton, true);
    }

    public override void Exit(bool terminate)
    {
        base.Exit(terminate);

        if (Globals.Level.Environment != null)
        {
            // Turns back on the environment object that Entered switched off.
            Globals.Level.Environment.GetObject().SetActive(true);
        }

        if (Background != null)
        {
            // The background exit is delayed by 0.2 s relative to the 0.4 s slide of the panels.
            Wait.For(0.2f, delegate {
                Background.Exit();
            });
        }

        mPickingInitial = false;

        float animationTime = 0.4f;
        float exitTime = animationTime * 0.5f;

        SlideDown(Content, 1100, animationTime, Exited, 0, EaseType.EaseInCubic);
        SlideUp(ExitButton, 200, animationTime, null, 0, EaseType.EaseInCubic);
        SlideDown(Boosters, 1100, animationTime, null, 0, EaseType.EaseInCubic);

        
        // Level-state restoration is wrapped so that an exception is only logged; the back-button
        // listener below is still removed.
        try
        {
            Game.Instance.CurrentLevel.Solving = false;
            Game.Instance.CurrentLevel.Quote.HighlightQuote(false);
            Game.Instance.CurrentLevel.Goals.UnPause();

            // Level music resumes only when the phrase was not solved; a solved phrase leaves the
            // solve music playing.
            if(!mPhraseSolved)
            {
                MusicManager.Instance.ResumeLevelMusic(0.5f);
            }
        }
        catch
        {
            Logger.Log("Solve HUD could not exit properly", LogType.Error, LogTag.Dialogs);
        }

        Signal.RemoveListener(SigType.BackButton, HandleBackButton);
    }

    public override void Entered()
    {
        // GuessHudEntered is sent before the environment is hidden and the base Entered runs;
        // SolveHudEntered is sent after.
        Signal.Send(SigType.GuessHudEntered);

        if (Globals.Level.Environment != null)
        {
            Globals.Level.Environment.GetObject().SetActive(false);
        }

        base.Entered();

        Signal.Send(SigType.SolveHudEntered);

    }

    public override void Exited()
    {
        // After the slide out, the quote resumes and the guess HUD flag is cleared. GuessClear is
        // sent again in case a guess is still showing.
        ResumeQuote();

        Game.Instance.CurrentLevel.GuessHudActive = false;

        // Just to be safe
        Signal.Send(SigType.GuessClear);

        base.Exited();
    }

    private void SetLetterTypes()
    {
        foreach(LetterButtonController control in mLetterButtons.Values)
        {
            control.RefreshLetter();
        }
    }

    private void FillLetterButtons()
    {
        // Lays the buttons out in normalized anchor space, six per row. x runs from 0.11 to 0.89
        // in steps of 0.78 / 5 = 0.156. Each row drops 0.21 starting at y = 0.895.
        int LETTER_PER_ROW = 6;

        float START_X = 0.11f;
        float BOUND_X = 1 - (START_X * 2);
        float GAP_X = BOUND_X / (LETTER_PER_ROW - 1);

        int buttonFonstSize = 32;

        mLetterButtons.Clear();

        List<LetterType> letters = Game.Instance.CurrentLevel.Quote.GetPlayableLetters();

        for(int i = 0; i < letters.Count; ++i)
        {
            LetterButtonController module = (LetterButtonController)DialogManager.Instance.AddModuleOld("LetterButtonModule", this, LettersParent);
            mLetterButtons.Add(letters[i], module);

            module.gameObject.name = "Letter" + letters[i].ToString().ToUpper() + "ButtonModule";

            // The first 24 letters fill four full rows. The next two skip two slots, so i = 24 and
            // 25 take slots 26 and 27: columns 2 and 3 at x = 0.422 and 0.578, centered on the
            // fifth row at y = 0.055. The row comes from i, the column from the shifted index.
            int index = i < 24 ? i : i + 2;
            float x = (index % LETTER_PER_ROW) * GAP_X + START_X;
            float y = 1 - ((i / LETTER_PER_ROW) * 0.21f + 0.105f);
            // Anchor min and max are the same point, so each button is pinned to that spot rather
            // than stretched.
            module.SetAnchoredPosition(new Vector2(x,y), new Vector2(x,y));
            module.SetLetter(letters[i], buttonFonstSize);
            module.SetParent(this);
        }

    }

    public void HandlePhraseSolved()
    {
        // Unsubscribing here means the win signal is handled once per Initialize.
        Signal.RemoveListener(SigType.WinConditionMet, HandlePhraseSolved);

        mGap += 1;

        mPhraseSolved = true;
    }

    public void HandleLetterSelct(LetterType letter)
    {
        if(!IsEntered)
        {
            // We are in the process of hiding, don't accept input.
            return;
        }

        if(!CanGuess)
        {
            return;
        }

        // The first accepted guess commits to the solve: exiting is disabled and the exit button
        // slides away.
        CommitToSolve();

        mLetterButtons[letter].RefreshLetter();

        // Carries the button position from the UI camera's world space through viewport space into
        // the game camera's world space, with z forced to 0 on the board plane, so the letter's
        // fill starts from where the button appears on screen.
        Vector3 captionPos = mLetterButtons[letter].transform.position;
        captionPos = CameraManager.Instance.GetCamera("UI").WorldToViewportPoint(captionPos);
        Vector3 convertedPos = CameraManager.Instance.GetCamera("Game").ViewportToWorldPoint(captionPos);
        convertedPos.z = 0;

        // Attempt to fill the quote
        Logger.Log("Screen Pos: " + InputManager.Instance.LastTouch + " - World Pos: " + convertedPos, LogType.Log, LogTag.Dialogs);

        // Returns false when the letter does not fill any slot in the quote; that case is treated
        // as a wrong guess below.
        bool result = Game.Instance.CurrentLevel.Quote.FillAllAvailableLetters(letter, convertedPos, false);

        if(result)
        {
            Globals.Quote.IncomingGuess = letter;

            // Hide cause the only thing left to guess is something they already know. 
            if(Game.Instance.CurrentLevel.Quote.MissingLetterCount == 0 && Game.Instance.CurrentLevel.Quote.CorrectGuessableLettersCount == 0)
            {
                CanGuess = false;
            }
        }
        else
        {
            // Disable other letters until we can show the new guess
            CanGuess = false;
            
            // Waits 0.75 s before starting the pre-fail flow with the wrong letter, which reaches
            // Goals.HandlePreFail as a FailedSolve.
            Wait.For(0.75f, delegate {
                HandleWrongLetterSelected(letter);
            });
            
        }

        // Every accepted guess is reported with the level ID and whether it filled the quote.
        TelemetryManager.ProcessLetterGuess(letter, Globals.Level.Data.ID, result);
    }

    /// <summary>
    /// Called by the continue dialog after a continue purchase; it re-enables guessing and lets the
    /// level apply the continue.
    /// </summary>
    public void PurchasedContinue()
    {
        CanGuess = true;
        Globals.Level.SolveContinue();
    }

    public void HandleGuessedLetterArrived()
    {
        SetLetterTypes();
    }

    public void HandleWrongLetterSelected(LetterType wrongLetter)
    {
        Globals.Level.Goals.HandlePreFail(FailType.FailedSolve, wrongLetter);
    }

    public void CancelGuess()
    {
        // Cancelling works only while the panel is fully entered and before any guess has been
        // committed.
        if(!IsEntered || !mExitAllowed)
        {
            return;
        }

        DialogManager.Instance.Remove("SolveHUD");
        // Do like just closing the modal
        Game.Instance.CurrentLevel.Resume(true, true);
        Game.Instance.CurrentLevel.Goals.UnHideSolve();
    }

    private void CommitToSolve()
    {
        // invalidate close event
        if(!IsEntered || !mExitAllowed)
        {
            return;
        }

        mExitAllowed = false;

        SlideUp(ExitButton, 200, 0.5f, null, 0, EaseType.EaseInQuart);
    }

    public void SprayAndPray()
    {
        // Blocks exiting and fades the exit button's contents to zero alpha in zero time.
        mExitAllowed = false;

        // no need for setcallback
        FadeContents(ExitButton, 0, 0, 0, null, 0, EaseType.EaseOutQuart);
    }

    public void ShowBoosters(bool i_show)
    {

    }

    public void HandlePowerGuess()
    {
        // Hint use is ignored while tile actions are still pending.
        if(Game.Instance.TileActions.HasPendingActions())
        {
            return;
        }

        // An active tutorial uses a hint even when the count is zero. In either case a random
        // available letter is picked, its button is selected, a UseBooster signal is sent and one
        // hint is spent.
        if(Inventory.Instance.CountOf(RCRID.SolvePowerUpHint) > 0 || Game.Instance.Tutorials.IsActive)
        {
            LetterType letter = Game.Instance.CurrentLevel.Quote.GetRandomAvailableLetter(true);

            SelectLetterFromHint(letter);
            Signal.Send<PowerUpType>(SigType.UseBooster, PowerUpType.SolvePowerHint);

            Inventory.Spend(RCRID.SolvePowerUpHint, 1);

        }
        // No powerups, open store
        else
        {
            // With no hints, the store opens only after a connection check; if the check fails,
            // the no-connection message is shown instead.
            if(!NetworkTest.ConnectionTest(null, null))
            {
                GenericDialogController dialog = DialogManager.Instance.Show<GenericDialogController>("GenericDialog", CanvasTarget.Main, null);
                dialog.SetData(CSVManager.Get("GameText", "no_connection_server", CSVManager.Language), null, false);
                return;
            }


            PowerUpStoreController store = (PowerUpStoreController)DialogManager.Instance.Show("PowerUpStoreDialog");
                
            // The power-up store is already showing when a missing hint slot is detected; the
            // error is logged and no item is set up.
            if(!StoreManager.Instance.Shop.StoreSlots.ContainsKey(PowerUpType.SolvePowerHint.ToString()))
            {
                Logger.Log("ERROR! StoreData does not contain a storeslot for " + PowerUpType.SolvePowerHint + "!!", LogType.Error, LogTag.Default);
                return;
            }

            StoreItem productItem = StoreManager.Instance.GetStoreItemForStoreSlot(PowerUpType.SolvePowerHint.ToString());

            // The first delegate repeats the same hint steps as the owned-hint branch above: pick
            // a letter, select its button, signal the booster and spend one.
            store.SetUp(productItem, delegate {
                LetterType letter = Game.Instance.CurrentLevel.Quote.GetRandomAvailableLetter(true);

                SelectLetterFromHint(letter);
                Signal.Send<PowerUpType>(SigType.UseBooster, PowerUpType.SolvePowerHint);


                Inventory.Spend(RCRID.SolvePowerUpHint, 1);
            }, delegate {
            });
        }
    }

    public void SelectLetterFromHint(LetterType i_type)
    {
        // Unlike HandleLetterSelct, this checks for the letter first and logs a warning if no
        // button exists for it.
        if(!mLetterButtons.ContainsKey(i_type))
        {
            Logger.Log("Hint guesses at a letter not in use", LogType.Warning, LogTag.Default);
            return;
        }

        mLetterButtons[i_type].Select();
    }

    private void HandleBackButton()
    {
        // Back is ignored after a guess is committed, or while the power-up store, shop or
        // purchase review dialog is active; otherwise it behaves like CancelGuess.
        if(!mExitAllowed       || 
           DialogManager.Instance.IsActiveUI("PowerUpStoreDialog") || 
           DialogManager.Instance.IsActiveUI("ShopDialog") ||
           DialogManager.Instance.IsActiveUI("PurchaseReviewDialog"))
        {
            return;
        }

        CancelGuess();
    }
}
