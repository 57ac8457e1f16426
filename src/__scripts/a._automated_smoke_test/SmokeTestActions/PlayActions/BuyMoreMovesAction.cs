/*
 * Smoke-test action that waits for the level-continue dialog, then closes it and continues the
 * level with Globals.ContinueMoves extra moves. It ends at once, inside Start.
 */
using UnityEngine;
using Red;

public class BuyMoreMovesAction : Red.BaseAction {
    LevelContinueController _dialog;

    public BuyMoreMovesAction() {
        Name = "Buy More Moves Action";
    }

    public override bool CanStart() {
        // The sequence polls this every frame, and the dialog is looked up again on each call.
        _dialog = DialogManager.Instance.GetActiveDialog<LevelContinueController>("LevelContinueDialog");
        return _dialog != null;
    }

    public override void StartOverride() {
        SmokeTestController.Instance.LogAction(SmokeActionType.Action, "Buying " + Globals.ContinueMoves + " more moves.");
        // The dialog is removed before the level continues.
        DialogManager.Instance.Remove("LevelContinueDialog");
        Game.Instance.CurrentLevel.LevelContinue(Globals.ContinueMoves);
        End();
    }

    public override void InterruptOverride(ActionFailType type) {

    }
}
