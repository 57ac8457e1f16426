/*
 * Snapshots the live board in its constructor into flat row-major arrays of ScratchTile and board
 * type, so a cascade can be tried out without touching the real board. Neighbour lookups use index
 * arithmetic on the stored width, and every query off the board returns one shared blocked,
 * unplayable sentinel, so callers never need bounds checks. MoveTile and PlaceTile rewrite cells
 * as tiles fall, and UnCheckAll clears each cell's moved mark between propagation steps. GetNextId
 * hands out ids for new tiles that cannot clash with ids from the snapshot.
 */
using System.Text;

/// <summary>
/// A copy of the board's tiles taken when a cascade is worked out step by step (see CascadeUtil),
/// so that tiles can be moved around without touching the real Grid.
/// </summary>
public class ScratchGrid
{
    private ScratchTile[] mTiles;
    private BoardTileType[] mBoards;
    private int mWidth;
    private int mNextId;
    /// <summary>
    /// One sentinel is shared by every grid; with no tile and Blocked set, it is never IsFree or
    /// IsEmpty.
    /// </summary>
    private static ScratchTile sOffBoard = new ScratchTile(GameTileType.None, BoardTileType.Empty, -1);

    public ScratchGrid()
    {
        Grid grid = Globals.Grid;
        mWidth = grid.Width;
        mTiles = new ScratchTile[grid.Size];
        mBoards = new BoardTileType[grid.Size];
        sOffBoard.Blocked = true;
        sOffBoard.Playable = false;

        for (int i = 0; i < grid.Size; i++)
        {
            bool onBoard = grid.IsOnBoard(i);
            mBoards[i] = !onBoard ? BoardTileType.Empty : (grid.IsSlick(i) ? BoardTileType.Slick : BoardTileType.Normal);
            GameTile tile = onBoard ? grid.GetGameTileAt(i) : null;
            // A tile's id starts as its cell index, while empty and off-board cells get -1.
            ScratchTile scratch = new ScratchTile(tile != null ? tile.Type : GameTileType.None, mBoards[i], tile != null ? i : -1);
            scratch.Blocked = onBoard && grid.IsLockedOrBlocked(i);
            scratch.Playable = onBoard && grid.GetBoardTileAt(i).IsPlayable;
            mTiles[i] = scratch;
        }
        // New ids start at Size, above every starting index, so they never collide with ids from
        // the snapshot.
        mNextId = grid.Size;
    }

    public bool IsOnBoard(int index)
    {
        return index >= 0 && index < mTiles.Length && mBoards[index] != BoardTileType.Empty;
    }

    public ScratchTile GetTileAt(int index)
    {
        return IsOnBoard(index) ? mTiles[index] : sOffBoard;
    }

    public ScratchTile GetBelow(int index)
    {
        // Adding the width gives the cell one row down; below the last row the index is out of
        // range and the sentinel is returned.
        return GetTileAt(index + mWidth);
    }

    public ScratchTile GetLeftBelow(int index)
    {
        // Without this check a left-column index would wrap around; with width 8, index 16 plus 7
        // is 23, the right end of the same row.
        if (index % mWidth == 0)
        {
            return sOffBoard;
        }
        return GetTileAt(index + mWidth - 1);
    }

    public ScratchTile GetRightBelow(int index)
    {
        // The right-column check does the same for the other edge.
        if (index % mWidth == mWidth - 1)
        {
            return sOffBoard;
        }
        return GetTileAt(index + mWidth + 1);
    }

    /// <summary>
    /// Moves the tile to another cell; the cell it leaves is empty.
    /// </summary>
    public void MoveTile(ScratchTile tile, int from, int to)
    {
        // A move to an off-board cell is ignored and the tile stays where it was.
        if (!IsOnBoard(to))
        {
            return;
        }
        // The cell left behind gets a new empty tile that keeps that cell's board type, so a slick
        // stays a slick.
        mTiles[from] = MakeEmpty(from);
        PlaceTile(tile, to);
    }

    /// <summary>
    /// Moves the game tile out of a cell (a slick) that keeps its own board type.
    /// </summary>
    public void MoveGameTileOnly(int from, int to)
    {
        MoveTile(GetTileAt(from), from, to);
    }

    public void PlaceTile(ScratchTile tile, int index)
    {
        if (!IsOnBoard(index))
        {
            return;
        }
        // A placed tile takes the board type of its new cell and becomes unblocked and playable,
        // whatever it was before.
        tile.Board = mBoards[index];
        tile.Blocked = false;
        tile.Playable = true;
        mTiles[index] = tile;
    }

    public int GetNextId()
    {
        return mNextId++;
    }

    public void UnCheckAll()
    {
        // Clears the moved mark of every cell; the shared sentinel is never marked.
        for (int i = 0; i < mTiles.Length; i++)
        {
            mTiles[i].UnCheck();
        }
    }

    public void PrintGrid(string title)
    {
        // Off-board cells print as blanks, empty cells as "~" on a slick and "x" otherwise, tiles
        // as "#" when blocked and "o" otherwise, with a new line after each row.
        StringBuilder sb = new StringBuilder(title + "\n");
        for (int i = 0; i < mTiles.Length; i++)
        {
            if (!IsOnBoard(i))
            {
                sb.Append("   ");
            }
            else if (mTiles[i].Type == GameTileType.None)
            {
                sb.Append(mBoards[i] == BoardTileType.Slick ? " ~ " : " x ");
            }
            else
            {
                sb.Append(mTiles[i].Blocked ? " # " : " o ");
            }
            if ((i + 1) % mWidth == 0)
            {
                sb.Append("\n");
            }
        }
        Logger.Log(sb.ToString(), Logger.Level.Debug, LogTag.Cascade);
    }

    ScratchTile MakeEmpty(int index)
    {
        // Empty cells are playable but hold no tile and have id -1.
        ScratchTile empty = new ScratchTile(GameTileType.None, mBoards[index], -1);
        empty.Playable = true;
        return empty;
    }
}
