/*
 * Plays one match move on the board by faking a touch and a swipe. The best move from MovesManager
 * becomes a touch at its source tile's screen position, followed 0.2 seconds later by a swipe. The
 * action ends when BoardSettled fires after the swipe.
 */
using UnityEngine;
using Red;

public class MakeMoveAction : Red.BaseAction {
    Vector2 _touch;
    Vector2 _direction;

    public MakeMoveAction() {
        Name = "Make Move Action";
    }

    public override bool CanStart() {
        // Starts only with a current level whose board is all clear and whose LevelState is
        // exactly "Playing".
        if (Game.Instance.CurrentLevel == null
           || !Game.Instance.CurrentLevel.BoardAllClear()
           || Game.Instance.CurrentLevel.LevelState != "Playing")
        {
               return false;
        }
       return true;
    }

    public override void StartOverride() {
        var move = Game.Instance.MovesManager.BestMove;
        SmokeTestController.Instance.LogAction(SmokeActionType.Action, "Making Move: " + move);
        MakeMove(move);
    }

    public override void InterruptOverride(ActionFailType type) {
        Signal.RemoveListener(SigType.BoardSettled, HandleBoardSettled);
    }

    public void MakeMove(PotentialMatch move) {
        GameTile tile = Game.Instance.CurrentLevel.Board.Grid.GetGameTileAt(move.Source);
        if (tile == null) {
            Logger.Log("Auto Move Tile is NULL!", LogLevel.Severe);
            EndMove(false);
            return;
        }
        Vector3 wp = tile.ControlObj.transform.position;
        _touch = CameraManager.Instance.GetCamera("Game").WorldToScreenPoint(wp);
        // The swipe vector is the move's swap direction with y negated, scaled by 50: a swap of
        // (1, 0) gives (50, 0), and one of (0, 1) gives (0, -50).
        _direction = new Vector2(move.Swap.x, -move.Swap.y) * 50;
        Signal.Send<Vector2>(SigType.TouchDown, _touch);
        Wait.For(.2f, Swipe, true);
    }

    void Swipe() {
        Signal.Send<Vector2, Vector2>(SigType.Swipe, _touch, _direction);
        Signal.AddListener(SigType.BoardSettled, HandleBoardSettled, true);
    }

    void HandleBoardSettled() {
        Signal.RemoveListener(SigType.BoardSettled, HandleBoardSettled);
        EndMove(true);
    }

    public void EndMove(bool success) {
        End();
    }
}
