/*
 * Presses the level's solve button and releases it 0.2 seconds later, then ends when the solve HUD
 * reports it has entered.
 */
using UnityEngine;
using Red;

public class SelectSolveAction : Red.BaseAction {
    public SelectSolveAction() {
        Name = "Select Solve Action";
    }

    public override bool CanStart() {
        // Without an active solve button the action does not start and logs an Evaluation entry,
        // not an error, so the SMOKE group is not killed.
        if (!Globals.Level.Goals.SolveActive)
        {
            SmokeTestController.Instance.LogAction(SmokeActionType.Evaluation, "Solve button is not unlocked. Cannot Press Solve.");
           return false;
        }
        return true;
    }

    public override void StartOverride() {
       SmokeTestController.Instance.LogAction(SmokeActionType.Action,"Pressing the solve button");
       Globals.Level.Goals.HandleSolvePress();

       Wait.For(.2f, delegate {
            Globals.Level.Goals.HandleSolveRelease(Vector3.one, false);
            // The listener is added only after the release.
            Signal.AddListener(SigType.SolveHudEntered, HandleSolveEntered, true);
        }, true);
    }

    public override void InterruptOverride(ActionFailType type) {
        Signal.RemoveListener(SigType.SolveHudEntered, HandleSolveEntered);
	}

    public void HandleSolveEntered()
    {
         SmokeTestController.Instance.LogAction(SmokeActionType.Evaluation, "Solve Dialog Entered");
         Signal.RemoveListener(SigType.SolveHudEntered, HandleSolveEntered);
         End();
    }
}
