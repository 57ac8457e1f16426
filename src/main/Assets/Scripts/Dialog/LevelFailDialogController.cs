/*
 * Shows the level-failed screen: a content panel slides up over a dimming overlay, and its buttons
 * leave for the map, for the event screen, or replay the level. Initialize offsets the content so
 * that Enter and Exit slide it by the same 1100 units. Exited is tied to the overlay fade.
 */
using UnityEngine;
using UnityEngine.UI;

//================================================================================
//  LevelFailDialogController
//================================================================================
public class LevelFailDialogController : DialogController
{
    public GameObject Darken;
    public GameObject Content;

    #region DialogController Implementation

    //--------------------------------------------------------------------------
    //  Initialize
    //--------------------------------------------------------------------------
    public override bool Initialize(string name)
    {
        base.Initialize(name);

        // Starts 1100 units below so the Enter slide lands it in place.
        MoveBy(Content, new Vector3(0f, -1100f, 0f));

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

        // Entered fires when the content slide ends; the overlay fades to 0.75 alongside it.
        SlideUp(Content, 1100f, 0.5f, Entered, 0.5f, EaseType.EaseOutQuart);
        Fade(Darken, 0f, 0.75f, 0.3f, null, 0.2f, EaseType.EaseOutSine);
    }

    //--------------------------------------------------------------------------
    //  Exit
    //--------------------------------------------------------------------------
    public override void Exit(bool terminate)
    {
        base.Exit(terminate);

        SlideDown(Content, 1100f, 0.5f, null, 0f, EaseType.EaseInBack);
        // Exited follows the overlay fade, which fades from the same 0.75 reached in Enter.
        Fade(Darken, 0.75f, 0f, 0.5f, Exited, 0f, EaseType.EaseInQuart);
    }

    #endregion

    //--------------------------------------------------------------------------
    //  ExitGame
    //--------------------------------------------------------------------------
    public void ExitGame()
    {
        // Both branches remove the dialog and show the screen transition; only the next state
        // differs. Event levels return to the event screen and all others return to the map. No
        // state is set if Show returns null.
        if(Game.Instance.CurrentLevel.Source != LevelSource.Event) {
            DialogManager.Instance.Remove("LevelFailDialog");

            ScreenTransitionController STC = (ScreenTransitionController)DialogManager.Instance.Show("ScreenTransition");

            if(STC != null) {
                STC.SetNextState(ScreenTransitionController.NextState.MapFromLevel);  
            }
        }
        else {
            DialogManager.Instance.Remove("LevelFailDialog");

            ScreenTransitionController STC = (ScreenTransitionController)DialogManager.Instance.Show("ScreenTransition");

            if(STC != null) {
                STC.SetNextState(ScreenTransitionController.NextState.EventFromLevel);  
            }
        }
    }

    //--------------------------------------------------------------------------
    //  ReplayLevel
    //--------------------------------------------------------------------------
    public void ReplayLevel()
    {
        DialogManager.Instance.Remove("LevelFailDialog");
        // Replays the level by opening the pre-game dialog, which SetUpDialog configures for the
        // current level's ID.
        DialogManager.Instance.Show<PreGameController>("PreGameDialog", SetUpDialog);
    }

    private void SetUpDialog(PreGameController ctrl)
    {
        ctrl.SetUpForNormalLevel(Game.Instance.CurrentLevel.Data.ID);
    }
}
