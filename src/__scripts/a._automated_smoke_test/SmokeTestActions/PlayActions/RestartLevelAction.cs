/*
 * Smoke-test action that restarts a lost level. While waiting, it quits the level-continue offer
 * once if it is showing, then waits for the fail dialog and presses replay there. It ends at once,
 * inside Start.
 */
using UnityEngine;
using Red;

public class RestartLevelAction : Red.BaseAction {
    bool _gaveUp;

    public RestartLevelAction() {
        Name = "Restart Level Action";
    }

    public override bool CanStart() {
        /*Give up on the continue offer, then wait for the fail dialog*/
        if (!_gaveUp && DialogManager.Instance.GetActiveDialog<LevelContinueController>("LevelContinueDialog") != null)
        {
            // The flag keeps the quit from running again on later polls while the dialog closes.
            _gaveUp = true;
            DialogManager.Instance.GetActiveDialog<LevelContinueController>("LevelContinueDialog").HandleQuitGame();
        }
        // Only the fail dialog lets the action start, so it waits through any continue offer.
        return DialogManager.Instance.GetActiveDialog<LevelFailDialogController>("LevelFailDialog") != null;
    }

    public override void StartOverride() {
        SmokeTestController.Instance.LogAction(SmokeActionType.Action, "Restarting Level.");
        // The fail dialog is looked up again here; CanStart confirmed it exists in the same
        // update.
        DialogManager.Instance.GetActiveDialog<LevelFailDialogController>("LevelFailDialog").ReplayLevel();
        End();
    }

    public override void InterruptOverride(ActionFailType type) {

    }
}
