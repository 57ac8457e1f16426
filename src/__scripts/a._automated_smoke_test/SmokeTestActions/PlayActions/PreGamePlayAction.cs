/*
 * Presses Play in the active pregame dialog, and ends when the StartLevel signal arrives and
 * Verify passes, logging the started level id.
 */
using UnityEngine;
using Red;

public class PreGamePlayAction : Red.BaseAction {
	public PreGamePlayAction() {
        Name = "PreGamePressPlay Action";
    }

	public override bool CanStart() {
        return true;
	}

	public override void StartOverride() {
        SmokeTestController.Instance.LogAction(SmokeActionType.Action,"Selecting 'Play' in Pre-Game Dialog. Waiting for level to initialize.");
        PreGameController dlg =  DialogManager.Instance.GetActiveDialog<PreGameController>("PreGameDialog");
        dlg.StartLevel();
        // The handler and InterruptOverride both remove this listener, so it is dropped whether
        // the action ends or is interrupted.
        Signal.AddListener<long>(SigType.StartLevel, HandleLevelStarted, true);
	}

    public void HandleLevelStarted(long id)
        {
            Signal.RemoveListener<long>(SigType.StartLevel, HandleLevelStarted);

            /*Verify, that this is true*/
            if(!Verify())
            {
                string msg = "PreGamePlayAction Failed Verification.";
                SmokeTestController.Instance.LogAction(SmokeActionType.Error, msg);
                Interrupt(ActionFailType.Error, msg);
                return;
            }

            SmokeTestController.Instance.LogAction(SmokeActionType.Action, "Level: "+ id + " Initialized and ready to Play.");
            End();
        }

    /// <summary>
    /// Returns true with no checks, so HandleLevelStarted always reaches End after its log line.
    /// </summary>
    private bool Verify()
    {
        return true;

    }

	public override void InterruptOverride(ActionFailType type) {
        Signal.RemoveListener<long>(SigType.StartLevel, HandleLevelStarted);
	}
}
