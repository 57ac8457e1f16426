/*
 * Ends immediately when started and may always start, so in a sequence it passes straight through.
 */
using UnityEngine;
using VikingCrewTools.UI;
using Red;

public class RestartOnLevelCompleteAction : Red.BaseAction {
    public RestartOnLevelCompleteAction() {

	}

	public override bool CanStart() {
        return true;
	}

	public override void StartOverride() {
        End();
	}

	public override void InterruptOverride(ActionFailType type) {

	}
}
