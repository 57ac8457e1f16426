/*
 * Unlocks progress toward a level by choosing a theme for the player's current goal marker, ending
 * on success and interrupting with an error otherwise.
 */
using UnityEngine;
using Red;

public class SetLevelProgressAction : Red.BaseAction {
    public SetLevelProgressAction() {
        Name = "Set Level Progress Action";
    }

    public override bool CanStart() {
       return true;
    }

    public override void StartOverride() {
        SmokeTestController.Instance.LogAction(SmokeActionType.Action,"Start Set Level Progress Action");
        /*The goal marker ahead of the player asks for its slice's theme: choose the first one its pie has not used*/
        ProgressPoint goal = Game.Instance.Progress.CurrentPlayerMarker;
        // Themes 1 through LifeFocusType.Knowledge are tried in order. The loop never runs when
        // the marker is null or not of type Progress, which leads straight to the error.
        for (int t = 1; goal != null && goal.Type == MapMarkerType.Progress && t <= (int)LifeFocusType.Knowledge; t++)
        {
            bool used = false;
            // t counts as used if any slice of the same pie has it; with slices holding themes 1
            // and 2, the first free value is 3.
            for (int s = 0; s < ProgressManager.SlicesPerPie; s++) used = used || Game.Instance.Progress.GetSliceTheme(goal.Pie, s) == (LifeFocusType)t;
            if (!used)
            {
                SmokeTestController.Instance.LogAction(SmokeActionType.Action, "Choosing the theme " + (LifeFocusType)t + " for slice " + goal.Pie + ":" + goal.Slice);
                Game.Instance.Progress.SelectATheme(goal.Pie, goal.Slice, (LifeFocusType)t, true);
                End();
                return;
            }
        }
        SmokeTestController.Instance.LogAction(SmokeActionType.Error, "No level progress to set.");
        Interrupt(ActionFailType.Error, "No level progress to set.");
    }

    public override void InterruptOverride(ActionFailType type) {
        
    }
}
