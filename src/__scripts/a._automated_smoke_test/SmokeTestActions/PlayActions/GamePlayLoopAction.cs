/*
 * Drives the smoke test's play loop once the current level is playing. It opens a sequence in this
 * action's group, queues one move and then PostMoveEvaluation, which either ends the action (solve
 * active or level won), interrupts it with an error listing objective amounts (game ending), or
 * queues another move and evaluation. Whenever the sequence completes, its on-complete action
 * interrupts this action.
 */
using UnityEngine;
using Red;

public class GamePlayLoopAction : Red.BaseAction {
    int _seqId;

    public GamePlayLoopAction() {
        Name = "GamePlayLoop Action";
    }

    public override bool CanStart() {
        return Game.Instance.CurrentLevel != null && Game.Instance.CurrentLevel.LevelState == "Playing";
    }

    public override void StartOverride() {
        SmokeTestController.Instance.LogAction(SmokeActionType.Action, "Starting GamePlayLoop...");
        // Giving the sequence this action's Group lets SoftKillGroup on that group stop it too.
        _seqId = Sequencer.CreateSeq("GamePlay", Group);
        AddMove();
        // This runs however the sequence completes: after a failed move, a kill, or an evaluation
        // that queues nothing.
        Sequencer.Seq(_seqId).AddOnCompleteAction(() => Interrupt(ActionFailType.Error, "GamePlay sequence stopped"));
        Sequencer.Seq(_seqId).Play();
    }

    public override void InterruptOverride(ActionFailType type) {
        // Kill lets the running move finish first; the sequence then completes.
        Sequencer.Seq(_seqId).Kill();
    }

    void AddMove()
    {
        Sequencer.Seq(_seqId).AddAction(new MakeMoveAction());
        // The Sequencer runs a Setup only once every queued action is done, so the evaluation sees
        // the board after the move.
        Sequencer.Seq(_seqId).AddSetup(new Setup(new SequencerSetup(PostMoveEvaluation)));
    }

    void PostMoveEvaluation()
    {
        /*Play until the quote can be solved; a lost level ends the test*/
        if (Globals.Level.Goals.SolveActive || Globals.Level.Goals.LevelWon)
        {
            SmokeTestController.Instance.LogAction(SmokeActionType.Action, "GamePlayLoop Complete");
            End();
        }
        else if (Globals.Level.Goals.GameEnding)
        {
            string msg = "Level " + Globals.Level.Data.ID + " lost (" + Globals.Level.Goals.FailCondition + "), objectives:";
            for (int i = 0; i < Globals.Level.Data.Objectives.Count; i++)
            {
                msg += " " + Globals.Level.Data.Objectives[i].Type + " " + Globals.Level.Goals.GetObjectiveAmounts(Globals.Level.Data.Objectives[i].Type);
            }
            SmokeTestController.Instance.LogAction(SmokeActionType.Error, msg);
            Interrupt(ActionFailType.Error, msg);
        }
        else
        {
            // Each pass queues exactly one move and one evaluation, which keeps the loop going.
            AddMove();
        }
    }
}
