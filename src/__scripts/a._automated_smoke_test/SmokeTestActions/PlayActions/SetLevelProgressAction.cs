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
       End();
    }

    public override void InterruptOverride(ActionFailType type) {
        
    }
}
