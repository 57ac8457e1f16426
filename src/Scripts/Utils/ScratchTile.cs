/// <summary>
/// One cell of the cascade simulation (ScratchGrid): the game tile in it (if any) and the cell's board type.
/// </summary>
public class ScratchTile
{
    public GameTileType Type;
    public BoardTileType Board;
    public int Id;
    public bool Blocked;
    public bool Playable = true;
    bool mChecked = false;

    public ScratchTile(GameTileType type, BoardTileType board, int id)
    {
        Type = type;
        Board = board;
        Id = id;
    }

    /// <summary>
    /// Holds a tile that may still move in this propagation step.
    /// </summary>
    public bool IsFree
    {
        get { return Type != GameTileType.None && !Blocked && !mChecked; }
    }

    /// <summary>
    /// A playable cell with no tile that a falling tile can land in (slicks are passed over, not landed in).
    /// </summary>
    public bool IsEmpty
    {
        get { return Type == GameTileType.None && Playable && !Blocked && Board != BoardTileType.Slick; }
    }

    /// <summary>
    /// Marks the tile as moved in the current step.
    /// </summary>
    public void Check()
    {
        mChecked = true;
    }

    public void UnCheck()
    {
        mChecked = false;
    }
}
