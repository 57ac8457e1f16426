/*
 * Action that may always start and ends as soon as it is started, doing nothing else.
 */
using UnityEngine;
using VikingCrewTools.UI;
using Red;

public class PlayNextOnLevelComplete : Red.BaseAction {
    public PlayNextOnLevelComplete() {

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
