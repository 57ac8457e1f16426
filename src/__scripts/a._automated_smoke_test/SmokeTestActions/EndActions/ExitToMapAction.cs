/*
 * Drives the game from the level-complete dialog back to the chapter map, and ends once the
 * transition is reported. CanStart stores the active level-complete dialog in _lcc, so it must run
 * before StartOverride. With a dialog, StartOverride asks it to go to the map and waits for
 * LevelEndSequenceComplete, polling for a rate prompt in the meantime. Without one, it logs a
 * warning, exits to main and waits for MapLoaded instead.
 */
using Red;
using UnityEngine;
using VikingCrewTools.UI;

public class ExitToMapAction : Red.BaseAction {
    /// <summary>
    /// Set by CanStart and read by StartOverride; null means no level-complete dialog was active
    /// when CanStart ran.
    /// </summary>
    private LevelCompleteController _lcc;
    public ExitToMapAction() {
        Name = "Exit To Map Action";
    }

    public override bool CanStart() {
                   /*Get the level complete dialog*/
        _lcc = DialogManager.Instance.GetActiveDialog<LevelCompleteController>("LevelCompleteDialog");
        if (_lcc != null) return true;

        return false;
    }

    public override void StartOverride() {
        SmokeTestController.Instance.LogAction(SmokeActionType.Action, "Exiting to Map");
                    
        if(_lcc != null)
        {
            _lcc.GoToMap();
            Signal.AddListener(SigType.LevelEndSequenceComplete, HandleExitToMapComplete, true);
            // Starts AnswerPrompt, which keeps rescheduling itself one second apart until the
            // action is finished.
            Wait.For(1f, AnswerPrompt, true);
        }
        else
        {
            Debug.LogWarning("Could not find an appropriate Dialog for exiting to the map.");
            Game.Instance.ExitToMain(null);
            Signal.AddListener<int>(SigType.MapLoaded, HandleMapLoaded, true);
        }      
    }

    public override void InterruptOverride(ActionFailType type) {
        
    }

    private void HandleExitToMapComplete()
    {
        SmokeTestController.Instance.LogAction(SmokeActionType.Action, "Transition to Chapter Map Complete.");
        Signal.RemoveListener(SigType.LevelEndSequenceComplete, HandleExitToMapComplete);
        End();
    }

    /*A rate-the-app prompt on the way to the map is answered "maybe later"*/
    private void AnswerPrompt()
    {
        if (Finished) return;
        RateFirstController rate = DialogManager.Instance.GetActiveDialog<RateFirstController>("RateFirstDialog");
        if (rate != null)
        {
            SmokeTestController.Instance.LogAction(SmokeActionType.Action, "Answering the rate prompt: Maybe Later");
            rate.HandleMaybeLater();
        }
        Wait.For(1f, AnswerPrompt, true);
    }

    private void HandleMapLoaded(int chapter)
    {
        SmokeTestController.Instance.LogAction(SmokeActionType.Action, "Transition to Chapter Map Complete.");
        Signal.RemoveListener<int>(SigType.MapLoaded, HandleMapLoaded);
        End();
    }   
}
