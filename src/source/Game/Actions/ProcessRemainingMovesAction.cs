/*
 * Runs the level-win wrap-up for leftover moves or time. It moves the quote display under a new
 * holder object, clears letters, may show a bonus dialog, and then has the board process the
 * remainder while waiting on two signals. The action ends only after both BoardClear and
 * RemainingMovesCompleted have arrived, in either order. DoEnd then sends level-success telemetry
 * and waits 0.4 s.
 */
using Teltaro.BelsaDex.PhraseMatch;
using UnityEngine;

public class ProcessRemainingMovesAction : BaseAction
{
    
    /// <summary>
    /// Set when BoardClear arrives, while BoardIsClear is set when RemainingMovesCompleted arrives;
    /// DoEnd runs only once both are true.
    /// </summary>
    public bool RemainingMovesComplete = false;
    public bool BoardIsClear = false;
    /// <summary>
    /// True processes remaining moves; false processes remaining time.
    /// </summary>
    public bool mMoves = true;
    public ProcessRemainingMovesAction(bool moves)
        : base()
    {
        mMoves = moves;
    }

    public override bool CanStart()
    {
        return true;
    }

    public override bool Start()
    {

        Vector3 origPos = Game.Instance.CurrentLevel.Quote.GameQuoteType.WorldPos;
        // A new empty GameObject at the quote's world position becomes the container's parent.
        // Passing true to SetParent keeps the container's world placement unchanged.
        Globals.Level.Quote.CompleteQuote = new GameObject();
        Globals.Level.Quote.CompleteQuote.transform.position = origPos;
        Game.Instance.CurrentLevel.Quote.GameQuoteType.Container.transform.SetParent(Globals.Level.Quote.CompleteQuote.transform, true);
        
        Globals.Level.ClearLetters();
        ShowBonusDialog();
        return true;
    }

    public void ShowBonusDialog()
    {
        // && binds tighter than ||. The dialog shows for a Speed level with time left, or for any
        // other mode with moves left; a Speed level with 0 time and 5 moves skips it.
        if (Globals.Level.Goals.TimeRemaining > 0 && Globals.Level.Data.Mode == LevelModeType.Speed 
            || Globals.Level.Goals.MovesRemaining > 0 && Globals.Level.Data.Mode != LevelModeType.Speed)
            DialogManager.Instance.Show("MovesBonusDialog", EndShowBonusDialog);
        else
        {
            EndShowBonusDialog();
        }
    }

    public void EndShowBonusDialog()
    {
        Wait.For(0.25f, ResolveBonusTiles);
    }

    
    public void ResolveBonusTiles()
    {
        Game.Instance.CurrentLevel.Resolve();
        if(mMoves)
        {
            // Records the move count before the board uses it up; DoEnd resets it to -1.
            Globals.Level.MovesRemainingBeforeWinResolve = Game.Instance.CurrentLevel.Goals.MovesRemaining;
            // Listeners are registered before processing starts, so signals sent during
            // ProcessRemainingMoves are caught.
            Signal.AddListener(SigType.BoardClear, HandleBoardClear, true);
            Signal.AddListener(SigType.RemainingMovesCompleted, HandleProcessMovesComplete, true);
            Game.Instance.CurrentLevel.Board.ProcessRemainingMoves();
        }
        else
        {
            Signal.AddListener(SigType.BoardClear, HandleBoardClear, true);
            // Time mode waits on the same RemainingMovesCompleted signal, but with its own
            // handler.
            Signal.AddListener(SigType.RemainingMovesCompleted, HandleProcessTimeComplete, true);
            Game.Instance.CurrentLevel.Board.ProcessRemainingTime();
        }
    }

	public void HandleBoardClear()
    {
        // Each handler removes its own listener before setting its flag, so a later repeat of the
        // signal does not reach this action again.
        Signal.RemoveListener(SigType.BoardClear, HandleBoardClear);
        RemainingMovesComplete = true;
        if (RemainingMovesComplete && BoardIsClear)
            DoEnd();
    }
    public void HandleProcessMovesComplete()
    {
        Signal.RemoveListener(SigType.RemainingMovesCompleted, HandleProcessMovesComplete);
        BoardIsClear = true;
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
        Globals.Level.MovesRemainingBeforeWinResolve = -1;
        Wait.For(0.4f, End);
    }
}
