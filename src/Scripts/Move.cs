/// <summary>
/// One swap made by the player, sent with SigType.Move.
/// </summary>
public class Move
{
    public GameTileType SelectedTile;
    public GameTileType TargetTile;
    public int SelectedIndex;
    public int TargetIndex;
    public bool ValidMove;

    public Move(GameTileType selected, GameTileType target, int selectedIndex, int targetIndex, bool valid)
    {
        SelectedTile = selected;
        TargetTile = target;
        SelectedIndex = selectedIndex;
        TargetIndex = targetIndex;
        ValidMove = valid;
    }
}
