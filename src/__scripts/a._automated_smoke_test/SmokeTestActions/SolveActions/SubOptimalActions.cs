/*
 * Groups the small actions used around solving. MakeLetterGuessAction picks a letter from the
 * quote, hands it to the active solve HUD and ends on QuoteClear. The others may always start and
 * end as soon as they start.
 */
using UnityEngine;
using Red;

/// <summary>
/// Ends immediately; PostSolveEvaluation queues it after a failed solve.
/// </summary>
public class BuySolveTriesAction : Red.BaseAction {
    public BuySolveTriesAction() {
        Name = "Buy Solve Tries Action";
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

/// <summary>
/// Ends immediately; the solve loop queues it only when guessCorrectLetter is true.
/// </summary>
public class UseHintAction : Red.BaseAction {
    public UseHintAction() {
        Name = "Use Hint Action";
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

public class MakeLetterGuessAction : Red.BaseAction {
    /// <summary>
    /// Filled by CanStart, which refuses to start when no SolveHUD dialog is active; StartOverride
    /// uses it without a further check.
    /// </summary>
    SolveHudController _dialog;
    public MakeLetterGuessAction() {
        Name = "Make Letter Guess Action";
    }

    public override bool CanStart() {

        _dialog = DialogManager.Instance.GetActiveDialog<SolveHudController>("SolveHUD");

        if(_dialog == null)
        {
            Debug.LogError("The Solve Hud is null. Could not start Letter Guess Action.");
            return false;
        }
        return true;
    }

    public override void StartOverride() {
        // Fixed to true, so the letter requested is a correct one and the log always says Correct.
        bool correctGuess = true;

        LetterType l = Globals.Level.Quote.GetRandomAvailableLetter(correctGuess);
        _dialog.HandleLetterSelct(l);

        SmokeTestController.Instance.LogAction(SmokeActionType.Action,"Making " + (correctGuess ? "Correct" : "Incorrect") + " Letter Guess: " + l );
        // Ends only when QuoteClear fires; InterruptOverride removes the listener if that never
        // happens.
        Signal.AddListener(SigType.QuoteClear, HandleQuoteClear, true);
    }

    public override void InterruptOverride(ActionFailType type) {
        Signal.RemoveListener(SigType.QuoteClear, HandleQuoteClear);
    }

    public void HandleQuoteClear()
    {
        Signal.RemoveListener(SigType.QuoteClear, HandleQuoteClear);
        End();
    }
}

public class BuyMoreHintsAction : Red.BaseAction {
    public BuyMoreHintsAction() {
        Name = "Buy More Hints Action";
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

/// <summary>
/// Unlike the others here, sets no Name.
/// </summary>
public class UseInGameBoostAction : Red.BaseAction {
    public UseInGameBoostAction() {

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
