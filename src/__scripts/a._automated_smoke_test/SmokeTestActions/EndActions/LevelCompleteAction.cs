/*
 * Waits for the level-complete dialog to signal that it has entered, logs that the level resolved,
 * and ends; it may always start.
 */
using UnityEngine;
using VikingCrewTools.UI;
using Red;

public class LevelCompleteAction : Red.BaseAction {
    public LevelCompleteAction() {
		Name = "Level Complete Action";
	}

	public override bool CanStart() {
        return true;
	}

	public override void StartOverride() {
        SmokeTestController.Instance.LogAction(SmokeActionType.Action, "Level Complete. Waiting for resolve...");
        Signal.AddListener(SigType.LevelCompleteDialogEntered, HandleLevelCompleteDialogEntered, true);
	}

	public override void InterruptOverride(ActionFailType type) {

	}

    private void HandleLevelCompleteDialogEntered()
    {
        SmokeTestController.Instance.LogAction(SmokeActionType.Evaluation, "Level Resolved.");
        // Removing the listener before End keeps a later LevelCompleteDialogEntered signal from
        // reaching this finished action.
        Signal.RemoveListener(SigType.LevelCompleteDialogEntered, HandleLevelCompleteDialogEntered);
        End();
    }
}
