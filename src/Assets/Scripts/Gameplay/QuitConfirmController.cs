/*
 * Runs the dialog that asks the player to confirm quitting or restarting a level mid-game.
 * SetCallingFunction picks the give-up path. For a restart it charges a life up front (except on
 * event levels) and stores HandleRestartLevel; otherwise it stores HandleQuitGame. The quit button
 * removes the dialog with GiveUpAction as the callback, first playing a heart-break animation
 * unless lives are infinite. Continue, also reached through the back button, undoes the restart
 * charge and resumes the level.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Spine;

public class QuitConfirmController : DialogController
{
    public GameObject Darken;
    public GameObject Content;

    public GameObject DestinationText;

    public SkeletonAnimation HeartBreak;

    public Action GiveUpAction;

    private bool mRestarting;

    public GameObject InfiniteLivesImg;
    /// <summary>
    /// Set once in Initialize, so a change to infinite lives while the dialog is open does not
    /// change how the quit button behaves.
    /// </summary>
    private bool mInfinite;

    public override bool Initialize(string name)
    {
        base.Initialize(name);
        
        if (LifeManager.Instance.HasInfinite)
        {
            HeartBreak.gameObject.SetActive(false);
            InfiniteLivesImg.SetActive(true);
            mInfinite = true;
        }
        else
        {
            HeartBreak.gameObject.SetActive(true);
            InfiniteLivesImg.SetActive(false);
            mInfinite = false;
        }

        // Content starts 1100 units down, matching the 1100 slide-up in Enter, so it settles where
        // it was laid out. Darken starts fully transparent for its fade to 0.75 alpha.
        MoveBy(Content, new Vector3(0.0f, -1100.0f, 0.0f));
        Darken.GetComponent<Image>().color = new Color(0.0f, 0.0f, 0.0f, 0.0f);

        Content.GetComponent<Image>().material = ColorUtils.GenericMaterial();
        Logger.Log("Init quit confirm");
        
        return true;
    }

    public override void Terminate()
    {
        base.Terminate();
    }

    public override void Enter()
    {
        Logger.Log("Enter quit confirm");
        
        SlideUp(Content, 1100.0f, 0.75f, Entered, 0.2f, EaseType.EaseOutQuint);
        Fade(Darken, 0.0f, 0.75f, 0.3f, null, 0.2f, EaseType.EaseOutSine);
        
        // Back presses count as continue only while the dialog is entered; Exit removes this same
        // handler.
        Signal.AddListener(SigType.BackButton, HandleBackButton);
        
        base.Enter();
    }

    public override void Exit(bool terminate)
    {
        Logger.Log("Exit quit confirm");
        
        SlideDown(Content, 1100.0f, 0.5f, null, 0.0f, EaseType.EaseInQuart);
        // Exited is tied to the fade rather than the slide; both run 0.5s with no delay, so they
        // finish together.
        Fade(Darken, 0.75f, 0.0f, 0.5f, Exited, 0.0f, EaseType.EaseInQuart);
        
        Signal.RemoveListener(SigType.BackButton, HandleBackButton);

        base.Exit(terminate);
    }

    public override void Exited()
    {
        base.Exited();
    }

    public void SetCallingFunction(bool restarting, bool episode)
    {
        Logger.Log("In set calling function");
        mRestarting = restarting;
        if (restarting)
        {
            DestinationText.GetComponent<Text>().text = CSVManager.Get("GameText", "ui_restart", CSVManager.Language).ToUpper();
            // The life is spent before the player confirms; HandleContinueButton returns it and
            // restores doom if they back out.
            LifeManager.Instance.RemoveDoom();
            
            // Event levels don't use lives, so no life is taken here either
            if (Game.Instance.CurrentLevel.Source != LevelSource.Event)
            {
                Debug.LogWarning("Use life");
                LifeManager.Instance.UseLife();
            }
            
            if (episode)
            {
                EpisodeManager.Instance.ProcessLevelFail();
            }
            
            GiveUpAction = HandleRestartLevel;
        }
        else
        {
            DestinationText.GetComponent<Text>().text = CSVManager.Get("GameText", "ui_quit", CSVManager.Language).ToUpper();
            GiveUpAction = HandleQuitGame;
        }
    }

    public void HandleQuitButton()
    {
        if (mInfinite)
        {
            DialogManager.Instance.Remove("QuitConfirmDialog", GiveUpAction);
        }
        else
        {
            HeartBreak.AnimationName = "heartBreak";
            // Removal waits for the Spine state's End event, so the dialog closes only after the
            // heart-break animation finishes.
            HeartBreak.state.End += (state, trackIndex) =>
            {
                DialogManager.Instance.Remove("QuitConfirmDialog", GiveUpAction);
            };
        }
    }

    public void HandleQuitGame()
    {
        Game.Instance.CurrentLevel.LevelGiveUp(true);
    }

    public void HandleRestartLevel()
    {
        // Each level source reopens its own pre-game setup; any source other than episode, editor
        // or event falls to the normal-level setup.
        if (Game.Instance.CurrentLevel.Source == LevelSource.Episode)
        {
            DialogManager.Instance.Show<PreGameController>("PreGameDialog", EpisodeManager.Instance.SetUpPreGameDialog, null);
        }
        else if (Game.Instance.CurrentLevel.Source == LevelSource.Editor)
        {
            Game.Instance.TransitionToEditorLevel(Game.Instance.CurrentLevel.Data);
        }
        else if (Game.Instance.CurrentLevel.Source == LevelSource.Event)
        {
            DialogManager.Instance.Show<PreGameController>("PreGameDialog", ChallengeManager.SetUpPreGameDialog, null);
        }
        else
        {
            DialogManager.Instance.Show<PreGameController>("PreGameDialog", SetUpDialog, null);
        }
        
    }

    /// <summary>
    /// Setup callback for the fallback branch, filling the pre-game dialog from the current level's
    /// ID.
    /// </summary>
    private void SetUpDialog(PreGameController ctrl)
    {
        ctrl.SetUpForNormalLevel(Game.Instance.CurrentLevel.Data.ID, true);
    }

    public void HandleContinueButton()
    {
        DialogManager.Instance.Remove("QuitConfirmDialog", null);
        
        if (mRestarting)
        {
            var episode = Game.Instance.CurrentLevel.Source == LevelSource.Episode;
            // Restores the doom cleared in SetCallingFunction, passing whether this is an episode
            // level.
            LifeManager.Instance.SetDoom(episode);
            
            if (Game.Instance.CurrentLevel.Source != LevelSource.Event)
            {
                // Uses the same event-level check as SetCallingFunction, so only a life that was
                // actually taken is returned.
                Inventory.Add(RCRID.Life, 1);
            }
        }

        // The HUD is shown again before goals and the level resume.
        DialogManager.Instance.Show("GameHUD", null);
        Globals.Level.Goals.ResumeGame();
        Game.Instance.CurrentLevel.Resume(true, false);
    }

    private void HandleBackButton()
    {
        HandleContinueButton();
    }
}
