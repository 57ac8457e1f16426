using UnityEngine;
using Red;

public class UsePreGameBoostAction : Red.BaseAction {
	public UsePreGameBoostAction() {
        Name = "UsePreGameBoost Action";
	}

	public override bool CanStart() {
        return true;
	}

	public override void StartOverride() {
        SmokeTestController.Instance.LogAction(SmokeActionType.Action, "Start: Selecting Pre-Game Boosts");
        End();
	}

	public override void InterruptOverride(ActionFailType type) {
        
	}
}
