/*
 * Logs the start of a pre-game boost purchase and ends at once; it may always start and buys
 * nothing.
 */
using UnityEngine;
using Red;

public class PreGameBoostAction : Red.BaseAction {
	public PreGameBoostAction() {
        Name = "PurchasePreGameBoost Action";
	}

	public override bool CanStart() {
        return true;
	}

	public override void StartOverride() {
        SmokeTestController.Instance.LogAction(SmokeActionType.Action, "Start: Purchasing Pre-Game Boosts");
        End();
	}

	public override void InterruptOverride(ActionFailType type) {
        
	}
}
