/*
 * Solves the current quote by running its own SolveQuote sequence in this action's group. It
 * presses solve and makes a first guess. After every guess, PostGuessEvaluation queues another
 * guess and another evaluation, so the loop grows one step at a time until the quote is solved,
 * which ends the action, or the solve has failed.
 */
using UnityEngine;
using Red;

public class SolveQuoteLoopAction : Red.BaseAction {
    int _seqId;
    public SolveQuoteLoopAction() {
        Name = "SolveQuoteLoop Action";
    }

    public override bool CanStart() {
        // Starts only when the solve button is active and the board is all clear, each failure
        // logging an error.
        if (!Globals.Level.Goals.SolveActive) {
            Debug.LogError("The solve button was no unlocked during solve quote loop action");
            return false;
        }
        if (!Globals.Level.BoardAllClear()) {
            Debug.LogError("The Board was not clear for Solve Quote loop action.");
            return false;
        }
       return true;
    }

    public override void StartOverride() {
        SmokeTestController.Instance.LogAction(SmokeActionType.Action,  "Starting SolveQuoteLoop...");
        _seqId = Sequencer.CreateSeq("SolveQuote", Group);
        InitialSetup();
        Sequencer.Seq(_seqId).Play();
    }

    public override void InterruptOverride(ActionFailType type) {
        
    }

    void InitialSetup()
    {
        /*Add the Initial Setup Actions*/
        Sequencer.Seq(_seqId).AddAction(new SelectSolveAction());

        /*If using Solve Boosters*/
        bool buyMoreHints = false;
        if (buyMoreHints)
        {
            Sequencer.Seq(_seqId).AddAction(new BuyMoreHintsAction());
        }

        /*Evaluate the Guess*/
        EvaluateGuess();
    }

    void EvaluateGuess()
    {
        /*Evaluate if Using a Hint*/
        bool guessCorrectLetter = false;

        // guessCorrectLetter is fixed false, so each guess is a MakeLetterGuessAction, never a
        // hint.
        if (guessCorrectLetter)
        {
            Sequencer.Seq(_seqId).AddAction(new UseHintAction());
        }
        else
        {
            Sequencer.Seq(_seqId).AddAction(new MakeLetterGuessAction());
        }

        // The evaluation is added after the guess, and MakeLetterGuessAction ends only on
        // QuoteClear.
        Sequencer.Seq(_seqId).AddSetup(new Setup(new SequencerSetup(PostGuessEvaluation)));
    }

    void PostGuessEvaluation()
    {
        bool solved = Globals.Level.Quote.Solved;
        bool failedSolve = Globals.Level.Goals.GameEnding && Globals.Level.Goals.FailCondition == FailType.FailedSolve;

        // Failure is checked before solved, so a game ending with FailedSolve goes to
        // EvaluateGameLost even if Solved is also set.
        if (failedSolve)
        {
            EvaluateGameLost();
        } else if (solved)
        {
            EndSolveQuoteLoop();
        }
        else
        {
            EvaluateMove();
        }
    }

    /// <summary>
    /// Queues the same next guess and evaluation as EvaluateGuess.
    /// </summary>
    void EvaluateMove()
    {
          /*Evaluate if Using a Hint*/
        bool guessCorrectLetter = false;

        if (guessCorrectLetter)
        {
            Sequencer.Seq(_seqId).AddAction(new UseHintAction());
        }
        else
        {
            Sequencer.Seq(_seqId).AddAction(new MakeLetterGuessAction());
        }

        Sequencer.Seq(_seqId).AddSetup(new Setup(new SequencerSetup(PostGuessEvaluation)));
    }

    public void EvaluateGameLost()
    {
        
    }

    public void EndSolveQuoteLoop()
    {
        SmokeTestController.Instance.LogAction(SmokeActionType.Action, "QuoteSolveLoop Complete");
        End();
    }
}
