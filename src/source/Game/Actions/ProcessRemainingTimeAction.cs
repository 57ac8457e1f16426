/*
 * Time-only version of the win wrap-up. It resolves the level, registers for BoardClear and
 * RemainingMovesCompleted, and asks the board to process remaining time. After both signals have
 * arrived, in either order, it sends level-success telemetry and ends 0.4 s later.
 */
using Teltaro.BelsaDex.PhraseMatch;
using UnityEngine;

public class ProcessRemainingTimeAction : BaseAction
{
    
    public bool RemainingMovesComplete = false;
    public bool BoardIsClear = false;
    public ProcessRemainingTimeAction()
        : base()
    {
    }

    public override bool CanStart()
    {
        return true;
    }

    public override bool Start()
    {
        Game.Instance.CurrentLevel.Resolve();
        // Registered before ProcessRemainingTime runs, so signals sent during it are not missed.
        Signal.AddListener(SigType.BoardClear, HandleBoardClear, true);
        Signal.AddListener(SigType.RemainingMovesCompleted, HandleProcessTimeComplete, true);
        Game.Instance.CurrentLevel.Board.ProcessRemainingTime();
        return true;
    }

	public void HandleBoardClear()
    {
        Signal.RemoveListener(SigType.BoardClear, HandleBoardClear);
        RemainingMovesComplete = true;
        if (RemainingMovesComplete && BoardIsClear)
            DoEnd();
    }

    public void HandleProcessTimeComplete()
    {
        Signal.RemoveListener(SigType.RemainingMovesCompleted, HandleProcessTimeComplete);
        BoardIsClear = true;
        if (RemainingMovesComplete && BoardIsClear)
            DoEnd();
    }


    private void DoEnd()
    {
        TelemetryManager.ProcessLevelSuccess();
        Wait.For(0.4f, End);
    }
}
