/*
 * Keeps the match board as parallel flat arrays indexed row-major, index = row × width + column,
 * with row 0 at the top because world y is negated. The layers are game tiles, board tiles,
 * obstacles, deep tiles, per-slot spirit override types, and an instant grid rebuilt from where
 * tiles sit in the world. Queries convert between flat index, Direction coordinates and world
 * position, then build index lists for rows, columns, crosses, V shapes, squares and
 * checkerboards, optionally collapsing groupee cells to their group index. Mutators such as
 * PlaceTile, LiftTile and PlaceObstacleTile write the arrays and call GridEvaluator.MarkDirty so
 * the evaluator can refresh those slots. Every slot needs a board tile before IsOnBoard-based
 * queries reach it, because IsOnBoard reads that tile's Type.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// This class represents a two-dimensional array of and GameTiles and is the 
/// fundamental structure of the entire game.
/// </summary>
public class Grid
{
    /// <summary>
    /// Highest tile type value that still counts as a plain colored tile
    /// </summary>
    private const int MaxColorTileType = 11;
    /// <summary>
    /// Represents actual gem tiles and the contents of all grid indices
    /// </summary>
    private GameTile[] mGameTiles;
    /// <summary>
    /// Represents the board tiles and the background of the game board
    /// </summary>
    private BoardTile[] mBoardTiles;
    /// <summary>
    /// Represents all the tiles instantiated above the board
    /// </summary>
    private ObstacleTile[] mObstacleTiles;
    /// <summary>
    /// Represents tiles that occupy the grid visually but have no behavior
    /// </summary>
    private ObstacleTile[] mDeepTiles;
    /// <summary>
    /// Represents a grid of a single game tile type that has been ordered by the spirit power "type"
    /// Each invalid or empty space is set to a game tile type of "none"
    /// </summary>
    private GameTileType[] mSpiritGrid;
    /// <summary>
    /// Self-generating grid that represents the current game tiles on the board
    /// </summary>
    private GameTile[] mInstantGrid;
    /// <summary>
    /// The number of columns of squares in the grid.
    /// </summary>
    private int mWidth;
    /// <summary>
    /// The number of rows of squares in the grid.
    /// </summary>
    private int mHeight;
    /// <summary>
    /// World position of the grid origin
    /// </summary>
    private Vector2 mOrigin;
    /// <summary>
    /// Width and height of a grid square
    /// </summary>
    private Vector2 mDims;
    /// <summary>
    /// Stores origin and square size first, then lets Instantiate set the dimensions and allocate
    /// every layer at width × height; board tiles stay null until AddBoardTile fills them.
    /// </summary>
    public Grid(int w, int h, Vector2 o, Vector2 dims)
    {
        mOrigin = o;
        mDims = dims;
        Instantiate(w,h);
    }
    /// <summary>
    /// Copies dimensions and the four tile layers slot by slot, so both grids refer to the same
    /// tile objects; the spirit and instant arrays are only allocated at the same size, their
    /// contents are not taken from g.
    /// </summary>
    public Grid(Grid g)
    {
        mOrigin = g.Offset;
        mDims = g.SquareDimensions;
        mWidth = g.Width;
        mHeight = g.Height;
        mGameTiles = new GameTile[Size];
        mBoardTiles = new BoardTile[Size];
        mObstacleTiles = new ObstacleTile[Size];
        mDeepTiles = new ObstacleTile[Size];
        mSpiritGrid = new GameTileType[Size];
        mInstantGrid = new GameTile[Size];
		for(int i = 0; i < Size; i++)
		{
            mGameTiles[i] = g.mGameTiles[i];
            mBoardTiles[i] = g.mBoardTiles[i];
            mObstacleTiles[i] = g.mObstacleTiles[i];
            mDeepTiles[i] = g.mDeepTiles[i];
		}
    }
    /// <summary>
    /// Length of every layer array; e.g. an 8 × 9 board gives 72, and flat indices run from 0 to
    /// 71.
    /// </summary>
    public int Size
    {
        get
        {
            return mWidth * mHeight;
        }
    }
    /// <summary>
    /// Total world extent of the board; e.g. squares of (1.5, 1.5) on an 8 × 9 grid give (12,
    /// 13.5).
    /// </summary>
    public Vector2 BoardDimensions
    {
        get
        {
            return new Vector2(mDims.x * mWidth, mDims.y * mHeight);
        }
    }
    public Vector2 SquareDimensions
    {
        get
        {
            return mDims;
        }
    }
    public int Width
    {
        get
        {
            return mWidth;
        }
    }
    public int Height
    {
        get
        {
            return mHeight;
        }
    }
    /// <summary>
    /// Returns the same origin as Origin, without a setter.
    /// </summary>
    public Vector2 Offset
    {
        get
        {
            return mOrigin;
        }
    }
    /// <summary>
    /// Replaces every layer with new arrays, dropping all references held before; ClearSpiritGrid
    /// then sets each spirit slot to None so GetTypeForGridEvaluator falls through to the real
    /// tiles. Board tiles must be added again afterwards, since IsOnBoard reads
    /// mBoardTiles[index].Type.
    /// </summary>
    public void Instantiate(int width, int height)
    {
        mWidth = width;
        mHeight = height;
        mGameTiles = new GameTile[Size];
        mBoardTiles = new BoardTile[Size];
        mObstacleTiles = new ObstacleTile[Size];
        mDeepTiles = new ObstacleTile[Size];
        mSpiritGrid = new GameTileType[Size];
        mInstantGrid = new GameTile[Size];
        ClearSpiritGrid();
        Logger.Log("Inastantiating Grid. Size= " + mGameTiles.Length, DebugLevel.Info, LogTag.Default);
    }
    /// <summary>
    /// Only the array range is checked here; PlaceTile then applies its own on-board, null and
    /// occupied-slot checks, so a tile aimed at an Empty board square is rejected there.
    /// </summary>
    public void AddTile(GameTile tile, int index)
    {
        if (index < 0 || index > mGameTiles.Length - 1)
        {
            Logger.Log("Could not Add tile, Index Out of Range!", DebugLevel.Error, LogTag.Default);
            return;
        }
        PlaceTile(tile, index);
    }
    /// <summary>
    /// Board tiles are what IsOnBoard, IsPlayable and GetGridData read, so each slot needs one
    /// before those queries touch it.
    /// </summary>
    public void AddBoardTile(BoardTile bt, int index)
    {
        if (index < 0 || index > mGameTiles.Length - 1)
        {
            Logger.Log("Could not Add board tile, Index Out of Range!", DebugLevel.Error, LogTag.Default);
            return;
        }
        mBoardTiles[index] = bt;
    }
    /// <summary>
    /// Stores the obstacle without setting its Index or depth or marking the slot dirty, unlike
    /// PlaceObstacleTile.
    /// </summary>
    public void AddObstacleTile(ObstacleTile ot, int index)
    {
        if (index < 0 || index > mObstacleTiles.Length - 1)
        {
            Logger.Log("Could not Add board tile, Index Out of Range!", DebugLevel.Error, LogTag.Default);
            return;
        }
        mObstacleTiles[index] = ot;
    }
    /// <summary>
    /// Stores the deep tile without the z reset, Index and SetDepth that PlaceDeepTile applies.
    /// </summary>
    public void AddDeepTile(ObstacleTile ot, int index)
    {
        if (index < 0 || index > mDeepTiles.Length - 1)
        {
            Logger.Log("Could not Add board tile, Index Out of Range!", DebugLevel.Error, LogTag.Default);
            return;
        }
        mDeepTiles[index] = ot;
    }
    /// <summary>
    /// Setting this moves where GetPositionOf and GetDirectionAt(Vector2) put squares; tiles
    /// already placed in the world are not moved by it.
    /// </summary>
    public Vector2 Origin
    {
        get
        {
            return mOrigin;
        }
        set
        {
            mOrigin = value;
        }
    }
    /// <summary>
    /// Off-board coordinates resolve to -1 through GetIndexAt, which GetGameTileAt turns into null.
    /// </summary>
    public GameTile GetGameTileAt(Direction d)
    {
        return GetGameTileAt(GetIndexAt(d));
    }
    public GameTile GetGameTileAt(Vector2 pos)
    {
        return GetGameTileAt(GetIndexAt(pos));
    }
    /// <summary>
    /// Returns null for empty slots and for any index that is out of range or on an Empty board
    /// square.
    /// </summary>
    public GameTile GetGameTileAt(int index)
    {
        return IsValid(index) ? mGameTiles[index] : null;
    }
    public BoardTile GetBoardTileAt(Direction d)
    {
        return GetBoardTileAt(GetIndexAt(d));
    }
    public BoardTile GetBoardTileAt(Vector2 pos)
    {
        return GetBoardTileAt(GetIndexAt(pos));
    }
    /// <summary>
    /// Only the range is checked, so board tiles of type Empty are returned too, unlike
    /// GetGameTileAt.
    /// </summary>
    public BoardTile GetBoardTileAt(int index)
    {
        return (index >= 0 && index < Size) ? mBoardTiles[index] : null;
    }
    public ObstacleTile GetObstacleTileAt(Direction d)
    {
        return GetObstacleTileAt(GetIndexAt(d));
    }
    public ObstacleTile GetObstacleTileAt(Vector2 pos)
    {
        return GetObstacleTileAt(GetIndexAt(pos));
    }
    public ObstacleTile GetObstacleTileAt(int index)
    {
        return (index >= 0 && index < Size) ? mObstacleTiles[index] : null;
    }
    public ObstacleTile GetDeepTileAt(Direction d)
    {
        return GetDeepTileAt(GetIndexAt(d));
    }
    public ObstacleTile GetDeepTileAt(Vector2 pos)
    {
        return GetDeepTileAt(GetIndexAt(pos));
    }
    public ObstacleTile GetDeepTileAt(int index)
    {
        return (index >= 0 && index < Size) ? mDeepTiles[index] : null;
    }
    /// <summary>
    /// Converts a flat index to column and row, e.g. width 8 and index 19 give (3, 2); the
    /// zero-width guard avoids dividing by zero before the grid has dimensions.
    /// </summary>
    public Direction GetDirectionAt(int index)
    {
        if (mWidth == 0)
        {
            return new Direction(0, 0);
        }
        return new Direction(index % mWidth, index / mWidth);
    }
    /// <summary>
    /// Goes through the tile's world position rather than its stored Index, so the result follows
    /// where the tile currently sits.
    /// </summary>
    public Direction GetDirectionAt(BaseTile t)
    {
        int index = GetIndexAt(t);
        return new Direction(index % mWidth, index / mWidth);
    }
    /// <summary>
    /// World y points up while rows count down from the top, so y is negated before the origin is
    /// subtracted; e.g. origin (0, 0), squares (1, 1) and position (2.5, -3.5) become (2.5, 3.5),
    /// giving column 2 and row 3. Positions outside the board yield out-of-range coordinates, not
    /// clamped ones.
    /// </summary>
    public Direction GetDirectionAt(Vector2 pos)
    {
        pos = new Vector2 (pos.x, -pos.y);
        int x = Mathf.FloorToInt((pos.x - mOrigin.x) / mDims.x);
        int y = Mathf.FloorToInt((pos.y - mOrigin.y) / mDims.y);
        return new Direction(x, y);
    }
    /// <summary>
    /// Uses the tile's world position, which can differ from its Index while it is moving.
    /// </summary>
    public int GetIndexAt(BaseTile tile)
    {
        return GetIndexAt((Vector2)tile.gameObject.transform.position);
    }
    /// <summary>
    /// Row-major: index = y × width + x, e.g. width 8 and (3, 2) give 19. With allowNegative the
    /// bounds check is skipped, so (8, 0) on width 8 gives 8, the first cell of row 1, and negative
    /// coordinates give negative results.
    /// </summary>
    public int GetIndexAt(Direction d, bool allowNegative=false)
    {
        if (!allowNegative)
        {
            if (d.y < 0 || d.y > mHeight-1)
            {
                return -1;
            }
            if(d.x < 0 || d.x > mWidth-1)
            {
                return -1;
            }
        }
        return d.y * mWidth + d.x;
    }
    /// <summary>
    /// Out-of-range positions come back as -1 because negatives are not allowed on this path.
    /// </summary>
    public int GetIndexAt(Vector2 pos)
    {
        return GetIndexAt(GetDirectionAt(pos), false);
    }
    /// <summary>
    /// None stands in for an empty, out-of-range or off-board slot.
    /// </summary>
    public GameTileType GetGameTileTypeAt(int index)
    {
        GameTile gt = GetGameTileAt(index);
        if (gt == null)
        {
            return GameTileType.None;
        }
        return gt.Type;
    }
    /// <summary>
    /// Counts game tiles of the given type on on-board slots only; Empty board squares are skipped
    /// even if a tile reference sits there.
    /// </summary>
    public int CountTileType(GameTileType type)
    {
        int total = 0;

        for (int index = 0; index < Size; index++)
        {
            if (IsOnBoard(index))
            {
                if (GetGameTileAt(index) != null && GetGameTileAt(index).Type == type)
                {
                    total++;
                }
            }
        }

        return total;
    }
    /// <summary>
    /// Same scan as CountTileType, but over the obstacle layer.
    /// </summary>
    public int CountObstacleType(global::BoardTileType type)
    {
        int total = 0;

        for (int index = 0; index < Size; index++)
        {
            if (IsOnBoard(index))
            {
                if (GetObstacleTileAt(index) != null && GetObstacleTileAt(index).Type == type)
                {
                    total++;
                }
            }
        }

        return total;
    }
    /// <summary>
    /// A spirit type placed by PlaceSpiritType overrides the slot even when it is empty or its tile
    /// is locked; otherwise locked or missing tiles read as None, so the evaluator does not see
    /// them as any colour.
    /// </summary>
    public GameTileType GetTypeForGridEvaluator(int index)
    {
        if(!IsOnBoard(index))
        {
            return GameTileType.None;
        }
        GameTileType spiritType = mSpiritGrid[index];
        if (spiritType != GameTileType.None)
        {
            return spiritType;
        }

        GameTile gt = mGameTiles[index];
        if (gt == null || gt.Locked)
        {
            return GameTileType.None;
        }

        return gt.Type;
    }
    /// <summary>
    /// Locked tiles report Normal, hiding their boost from callers in the same way
    /// GetTypeForGridEvaluator hides their type.
    /// </summary>
    public BoostType GetTileBoostAtIndex(int index)
    {
        if (!IsOnBoard(index))
        {
            return BoostType.Normal;
        }
        GameTile gt = mGameTiles[index];
        if (gt == null || gt.Locked)
        {
            return BoostType.Normal;
        }

        return gt.Boost;
    }
    /// <summary>
    /// E.g. width 8 and index 19 give column 3; GetRowOfIndex gives row 2 for the same index.
    /// </summary>
    public int GetColOfIndex(int index)
    {
        return index % mWidth;
    }
    public int GetRowOfIndex(int index)
    {
        return index / mWidth;
    }
    /// <summary>
    /// Moves by dir from index; a step past an edge gives -1 rather than wrapping, because
    /// GetIndexAt rejects the column. E.g. width 8 and index 23 at (7, 2) plus (1, 0) give (8, 2),
    /// which returns -1, not 24. Holes also return -1.
    /// </summary>
    public int GetIndexRelativeTo(int index, Direction dir)
    {
        Direction d = GetDirectionAt(index);
        d = d.Add(dir);
        return IsOnBoard(d) ? GetIndexAt(d) : -1;
    }
    public List<int> GetIndicesAbove(BaseTile t)
    {
        return GetIndicesAbove(GetIndexAt(t));
    }
    /// <summary>
    /// Collects every lower index in the same column, top row first; e.g. width 5 and index 12
    /// (column 2) give 2 and 7. Cells above that are off the board are included, since only the
    /// column is compared.
    /// </summary>
    public List<int> GetIndicesAbove(int index)
    {
        if (!IsValid(index))
            return new List<int>();

        int numCols = GetColOfIndex(index);
        List<int> indices = new List<int>();      
        for (int i = 0; i < index; i++)
        {
            if (i % mWidth == numCols)
            {
                indices.Add(i);
            }
        }
        return indices;
    }
    /// <summary>
    /// Returns the root group of a given index (or itself if not a groupee)
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    int GetGroupIndexIfAny(int index)
    {
        // Groupee obstacles share one GroupIndex, so callers that map through here count a
        // multi-cell group once, under that index.
        ObstacleTile obs = GetObstacleTileAt(index);
        if (obs == null || obs.Type != global::BoardTileType.Groupee)
            return index;

        GroupeeBoardTile gbt = (GroupeeBoardTile)obs;
        return gbt.GroupIndex;
    }
    /// <summary>
    /// Walks the column top to bottom in steps of Width and returns the row of the first on-board
    /// cell, or -1 when the column has none.
    /// </summary>
    public int GetFirstRowAtCol(int col)
    {
        for (int i = col; i < Size; i += Width)
        {
            if (IsOnBoard(i))
            {
                return GetRowOfIndex(i);
            }
        }

        return -1;
    }
    /// <summary>
    /// source is left out of the result; with group set, groupee cells are replaced by their
    /// GroupIndex and the Contains check keeps each group once, so the list can hold an index that
    /// lies outside this row.
    /// </summary>
    public List<int> GetIndicesAtRow(int row, int source = -1, bool group = false)
    {
        List<int> indices = new List<int>();
        
        for (int i = 0; i < mWidth; i++)
        {
            int index = row * mWidth + i;
            if (IsOnBoard(index) && source != index)
            {
                if (group)
                {
                    index = GetGroupIndexIfAny(index);
                }

                if(!indices.Contains(index))
                {
                    indices.Add(index);
                }
            }
        }
        return indices;
    }
    /// <summary>
    /// Column counterpart of GetIndicesAtRow, stepping down by mWidth; an out-of-range column
    /// returns an empty list.
    /// </summary>
    public List<int> GetIndicesAtCol(int col, int source = -1, bool group = false)
    {
        List<int> indices = new List<int>();
        if (col < 0 || col >= Width)
        {
            return indices;
        }
        for (int i = col; i < mGameTiles.Length; i += mWidth)
        {
            int index = i;
            if (IsOnBoard(index) && source != index)
            {
                if (group)
                {
                    index = GetGroupIndexIfAny(index);                    
                }

                if (!indices.Contains(index))
                {
                    indices.Add(index);
                }
            }
        }
        return indices;
    }
    /// <summary>
    /// The three row lists are appended as they come, with no check across them, so a group root
    /// met in more than one row can appear more than once.
    /// </summary>
    public List<int> GetIndicesAtRows(int row, int source, bool group = false)
    {
        List<int> indices = new List<int>();
        indices.AddRange(GetIndicesAtRow(row, source, group));
        if (row - 1 >= 0)
        {
            indices.AddRange(GetIndicesAtRow(row - 1, source, group));
        }
        if (row + 1 < Height)
        {
            indices.AddRange(GetIndicesAtRow(row + 1, source, group));
        }
        return indices;
    }
    /// <summary>
    /// Neighbouring columns are added only when they exist; e.g. col 0 yields columns 0 and 1, and
    /// the lists are appended without removing repeats between them.
    /// </summary>
    public List<int> GetIndicesAtCols(int col, int source, bool group = false)
    {
        List<int> indices = new List<int>();
        indices.AddRange(GetIndicesAtCol(col, source, group));
        if (col - 1 >= 0)
        {
            indices.AddRange(GetIndicesAtCol(col - 1, source, group));
        }
        if (col + 1 < Width)
        {
            indices.AddRange(GetIndicesAtCol(col + 1, source, group));
        }
        return indices;
    }
    public Direction GetDifferenceBetween(int indexA, int indexB)
    {
        Direction dA = GetDirectionAt(indexA);
        Direction dB = GetDirectionAt(indexB);
        Direction diff = dA.Subtract(dB);
        return diff;
    }
    /// <summary>
    /// Sums the absolute components of the difference; e.g. width 8 and indices 19 at (3, 2) and 5
    /// at (5, 0) are 2 + 2 = 4 apart.
    /// </summary>
    public int GetOrthogonalDistanceBetween(int indexA, int indexB)
    {
        Direction diff = GetDifferenceBetween(indexA, indexB);
        int ret = Mathf.Abs(diff.x) + Mathf.Abs(diff.y);
        return ret;
    }
    /// <summary>
    /// Scans a width × height block whose top-left corner is source, column by column and including
    /// source itself; rows grow downward, so source (2, 1) with a 2 × 2 block gives (2, 1), (2, 2),
    /// (3, 1), (3, 2). Cells off the board or past an edge are dropped.
    /// </summary>
    public List<int> GetIndicesToLowerRight(int source, int width, int height)
    {
        List<int> indices = new List<int>();

        for (int x = 0; x < width; x++)
        {
            for (int y = 0; y < height; y++)
            {
                Direction selection = new Direction(x, y);
                
                int index = GetIndexRelativeTo(source, selection);
                if (IsOnBoard(index))
                {
                    indices.Add(index);
                }
            }
        }

        return indices;
    }
    /// <summary>
    /// Steps from source along d until the next step leaves the board or lands on a hole, and
    /// returns the last on-board cell; source itself comes back when the first step already fails.
    /// </summary>
    public int GetFirstEdgeFrom(int source, Direction d)
    {
        int last = source;
        for (int index = GetIndexRelativeTo(source, d); IsOnBoard(index); index = GetIndexRelativeTo(index, d))
        {
            last = index;
        }
        return last;
    }
    /// <summary>
    /// Orthogonal neighbours in the order (0, 1), (-1, 0), (1, 0), (0, -1); edges and holes yield
    /// -1 and are dropped, so a corner cell gets at most two.
    /// </summary>
    public List<int> GetIndicesAdjacent(int index)
    {
        List<int> indices = new List<int>();

        int Up = GetIndexRelativeTo(index, new Direction(0, 1));
        if(Up != index && IsOnBoard(Up))
            indices.Add(Up);

        int Left = GetIndexRelativeTo(index, new Direction(-1, 0));
        if (Left != index && IsOnBoard(Left))
            indices.Add(Left);

        int Right = GetIndexRelativeTo(index, new Direction(1, 0));
        if (Right != index && IsOnBoard(Right))
            indices.Add(Right);

        int Down = GetIndexRelativeTo(index, new Direction(0, -1));
        if (Down != index && IsOnBoard(Down))
            indices.Add(Down);

        return indices;
		
    }
    public List<int> GetColoredIndicesAdjacent(int index)
    {
        List<int> indices = new List<int>();

        // check counts the nine cells of the 3 × 3 block from 0; counts 0, 2, 4, 6 and 8 fall on
        // the four corners and the centre, so only the odd counts, the orthogonal neighbours,
        // reach the match test.
        int check = 0;
        for (int y = -1; y < 2; y++)
        {
            for (int x = -1; x < 2; x++)
            {
               
                if (check++ % 2 == 0)
                {
                    //Skip corners and self.
                    continue;
                }
                Direction offset = new Direction(x, y);

                // Off-board offsets give -1 and so a null tile; the list receives the tile's own
                // Index rather than the computed index.
                GameTile potential = GetGameTileAt(GetIndexRelativeTo(index, offset));
				if(potential != null && Game.Instance.Tiles.IsMatchable(potential.Type))
                {
                    indices.Add(potential.Index);
                }
			}
        }

        return indices;
    }
    /// <summary>
    /// Scans a square of side 2 × radius + 1 centred on index, leaving out the centre; radius 1
    /// gives up to 8 cells, radius 2 up to 24. With group set, groupee cells collapse to their
    /// GroupIndex once each.
    /// </summary>
    public List<int> GetIndicesSurrounding(int index, int radius = 1, bool group = false)
    {
        List<int> indices = new List<int>();
        int start = -radius;
        int end = 1 + radius;
        for (int y = start; y < end; y++)
        {
            for (int x = start; x < end; x++)
            {
                Direction offset = new Direction(x, y);
                int i = GetIndexRelativeTo(index, offset);
                if (i != index && IsOnBoard(i))
                {
                    if (group)
                    {
                        i = GetGroupIndexIfAny(i);
                    }

                    if (!indices.Contains(i))
                    {
                        indices.Add(i);
                    }
                }
            }
        }
        return indices;
    }
    /// <summary>
    /// Walks nine steps along two diagonals that both move toward row 0, offsets (i, -i) and (-i,
    /// -i), forming a V with its point at index. Step 0 is index itself and is skipped; a hole does
    /// not end the walk, so cells beyond it still count. GetVPattern builds the same list.
    /// </summary>
    public List<int> GetIndicesAtV(int index)
    {
        List<int> indices = new List<int>();
        for (int i = 0; i < 9; ++i)
        {
            Direction upLeft = new Direction(i, -i);
            Direction upRight = new Direction(-i, -i);
            int leftIndex = GetIndexRelativeTo(index, upLeft);
            int rightIndex = GetIndexRelativeTo(index, upRight);
            if (leftIndex != index && IsOnBoard(leftIndex))
            {
                indices.Add(leftIndex);
            }
            if (rightIndex != index && IsOnBoard(rightIndex))
            {
                indices.Add(rightIndex);
            }
        }
        return indices;
    }
    /// <summary>
    /// Column then row through index, excluding index and grouping groupees; the two lists are
    /// concatenated, so a group root lying in both can appear twice.
    /// </summary>
    public List<int> GetIndicesAtCross(int index)
    {
        List<int> indices = new List<int>();
        indices.AddRange(GetIndicesAtCol(GetColOfIndex(index), index, true));
        indices.AddRange(GetIndicesAtRow(GetRowOfIndex(index), index, true));
        return indices;
    }
    /// <summary>
    /// When includeWild is set, Wild tiles are added without the colour and boost tests; every
    /// other tile must pass IsColor, and boosted tiles are dropped unless includeBoosts is set.
    /// </summary>
    public List<int> GetAllColoredIndices(bool includeBoosts = true, bool includeWild = false)
    {
        List<int> indices = new List<int>();
        for (int i = 0; i < mWidth * mHeight; i++)
        {
            if (!IsValid(i))
            {
                continue;
            }
            if (!includeWild || GetGameTileAt(i).Type != GameTileType.Wild)
            {
                if(!Game.Instance.Tiles.IsColor(GetGameTileAt(i).Type))
                {
                    continue;
                }
                if (!includeBoosts && GetGameTileAt(i).Boost != BoostType.Normal)
                {
                    continue;
                }
            }
            indices.Add(i);
        }
        return indices;
    }
	/// <summary>
	/// Only slots that also hold a game tile are considered, because of the IsValid test.
	/// </summary>
	public List<int> GetAllDestructableObstacleIndices()
	{
		List<int> indices = new List<int>();
		for(int i = 0; i < mWidth * mHeight; i++)
		{
			if(IsValid(i))
			{
				ObstacleTile tile = GetObstacleTileAt(i);
				if(tile != null && Game.Instance.Tiles.IsDestructableObstacle(tile.Type))
				{
					indices.Add(i);
				}
			}
		}
		return indices;
	}
    /// <summary>
    /// Works on a copy so startingList is untouched; iterating from the end lets RemoveAt run
    /// without shifting entries not yet visited. Indices with no game tile are kept.
    /// </summary>
    public List<int> FilterOutTileTypes(List<int> startingList, params GameTileType[] filterOut)
    {
        List<int> indices = new List<int>(startingList);
        for (int i = indices.Count-1; i >= 0; --i)
        {
            GameTile tile = GetGameTileAt(indices[i]);
            if (tile == null)
            {
                continue;
            }
            GameTileType type = tile.Type;
            for (int j = 0; j < filterOut.Length; ++j)
            {
                if (type == filterOut[j])
                {
                    indices.RemoveAt(i);
                    break;
                }
            }
        }
        return indices;
    }
    /// <summary>
    /// Scans every slot, on the board or not; GetObstacleTileAt returns null only outside the array
    /// or where no obstacle is set.
    /// </summary>
    public List<int> GetObstaclesOfType(global::BoardTileType type)
    {
        List<int> obstacles = new List<int>();

        for (int index = 0; index < mWidth * mHeight; index++)
        {
			
            ObstacleTile obstacle = GetObstacleTileAt(index);
			if (obstacle != null && obstacle.Type == type)
			{
				obstacles.Add (index);
			}
        }

        return obstacles;
    }
    
    /// <summary>
    /// Picks alternate cells such that guaranteedEffectIndex is among them. With odd width,
    /// stepping by 2 through flat indices already shifts one column per row; e.g. width 5 from 0
    /// gives 0, 2, 4, 6, 8, which is columns 0, 2, 4 on row 0 and 1, 3 on row 1.
    /// </summary>
    public List<int> GetCheckerboardIndicies(int guaranteedEffectIndex, bool group = false)
    {
        List<int> indices = new List<int>();
        bool flip = false;
        if (mWidth % 2 == 1)
        {
            if (guaranteedEffectIndex % 2 == 1)
            {
                flip = true;
            }
            for (int i = flip ? 1 : 0; i < (mWidth * mHeight); i += 2)
            {
                int index = i;
                if (group)
                {
                    index = GetGroupIndexIfAny(index);
                }

                if (!indices.Contains(index))
                {
                    indices.Add(index);
                }
            }
        }
       // With even width each row is shifted by hand: the column offset is flip XOR odd row. flip
       // is set when the row-parity and index-parity tests differ, making the offset on the
       // source's own row equal its column parity; e.g. width 4 and index 6 (row 1, column 2) give
       // flip true, offset 0 on row 1, so columns 0 and 2, including 6, are picked.
       if (mWidth % 2 == 0)
        {
            if((guaranteedEffectIndex / mWidth % 2 == 0) ^ (guaranteedEffectIndex % 2 == 0))
            {
                flip = true;
            }
            for (int row = 0; row < mHeight; row++)
            {
                bool flipRow = false;
                if(row % 2 == 1)
                {
                    flipRow = true;
                }
                for (int col = 0; col < mWidth; col += 2)
                {

                    int i = row * mWidth + col + ((flip ^ flipRow) ? 1 : 0);                
                    if (IsOnBoard(i))
                    {
                        if (group)
                        {
                            i = GetGroupIndexIfAny(i);
                        }

                        if (!indices.Contains(i))
                        {
                            indices.Add(i);
                        }
                    }
                }
            }
        }
        return indices;
    }
    /// <summary>
    /// Each flag is an exact filter: hasLetter requires a letter when true and forbids one when
    /// false, and isSpecial works the same way against IsSpecial; isPlayable only filters when
    /// true. Returns null when nothing qualifies, otherwise one candidate chosen with Unity's
    /// Random.Range, whose integer upper bound is exclusive.
    /// </summary>
    public GameTile GetRandomGameTile(bool isPlayable, bool hasLetter, bool isSpecial)
    {
        List<int> indices = new List<int>();
        for (int i = 0; i < Size; i++)
        {
            if (!IsValid(i))
            {
                continue;
            }
            bool pass = true;
            if (isPlayable && !IsPlayable(i))
            {
                pass = false;
            }

            if(!pass)
            {
                continue;
            }
            bool letterType = GetGameTileAt(i).Letter != LetterType.None;
            bool hasLetterBool = (letterType && hasLetter || (!hasLetter && !letterType));

            if(!hasLetterBool)
            {
                continue;
            }

            GameTileType type = GetGameTileAt(i).Type;
            bool isSpecialBool = Game.Instance.Tiles.IsSpecial(type);

            if(((isSpecial && isSpecialBool) || (!isSpecial && !isSpecialBool)))
            {
                indices.Add(i);
            }
          
        }

        if (indices.Count == 0)
            return null;

        int index = Random.Range(0, indices.Count);
        int target = indices[index];
        return GetGameTileAt(target);
    }
    /// <summary>
    /// Candidates are plain movable tiles: valid, playable, not locked or blocked, with no letter
    /// and no boost, not already the target colour, and with an enum value no higher than
    /// MaxColorTileType.
    /// </summary>
    public List<GameTile> GetRandomGameTilesNotThisColor(GameTileType color, int count)
    {
        List<GameTile> retVal = new List<GameTile>();
        List<GameTile> availableTiles = new List<GameTile>();
        for (int i = 0; i < Size; i++)
        {
            if (!IsValid(i))
            {
                continue;
            }

            if (!IsPlayable(i))
            {
                continue;
            }

            if (IsLockedOrBlocked(i))
            {
                continue;
            }

            GameTile gt = GetGameTileAt(i);
            if(gt.Letter != LetterType.None)
            {
                continue;
            }

            if(gt.Type == color || (int)gt.Type > MaxColorTileType)
            {
                continue;
            }

            if(gt.Boost != BoostType.Normal)
            {
                continue;
            }


            // The live tile is recoloured for the check and restored right after, so the restore
            // must stay; a tile is kept only if GridEvaluator.CountPossibleMatches at its index
            // returns zero while it carries the new colour.
            GameTileType original = gt.Type;
            gt.Type = color;
            if(GridEvaluator.CountPossibleMatches(i) == 0)
                availableTiles.Add(gt);

            gt.Type = original;
        }
        // Draws up to count tiles without replacement; with fewer candidates the returned list is
        // shorter than count.
        for (int i = 0; i < count; i++)
        {
            if (availableTiles.Count > 0)
            {
                int index = Random.Range(0, availableTiles.Count);
                retVal.Add(availableTiles[index]);
                availableTiles.RemoveAt(index);
            }
        }
        return retVal;
    }
    /// <summary>
    /// Searches the board layer only, not obstacles, and returns the tiles themselves in index
    /// order.
    /// </summary>
    public List<BoardTile> GetTileOfType(global::BoardTileType type)
    {
        List<BoardTile> retVal = new List<BoardTile>();

        for(int i = 0; i < Size; i++)
        {
            if(mBoardTiles[i] != null &&  mBoardTiles[i].Type == type)
            {
                retVal.Add(mBoardTiles[i]);
            }
        }
        return retVal;
    }
    /// <summary>
    /// Adds each tile's own Index, which PlaceTile keeps equal to its slot; VirtualPlace does not
    /// update it.
    /// </summary>
    public List<int> GetIndicesOfBoostType(BoostType type)
    {
        List<int> retVal = new List<int>();

        for(int i = 0; i < Size; i++)
        {
            if(mGameTiles[i] != null && mGameTiles[i].Boost == type)
            {
                retVal.Add(mGameTiles[i].Index);
            }
			
        }
        return retVal;
    }
    public List<int> GetIndicesOfGameTileType(GameTileType type)
    {
        List<int> retVal = new List<int>();

        for (int i = 0; i < Size; i++)
        {
            if (mGameTiles[i] != null && mGameTiles[i].Type == type)
            {
                retVal.Add(mGameTiles[i].Index);
            }
        }
        return retVal;
    }
    /// <summary>
    /// exclude drops one index, such as the source of an effect; -1 excludes nothing.
    /// </summary>
    public List<int> GetAllIndicesOnBoard(int exclude = -1)
    {
        List<int> indices = new List<int>();
        for (int i = 0; i < Size; i++)
        {
            if (IsOnBoard(i) && i != exclude)
            {
                indices.Add(i);
            }
        }
        return indices;
    }
    public List<int> GetIndicesTouchedByMatch(Match match)
    {
        return GetIndicesAdjacentToGroup(match.Indices);
    }
    /// <summary>
    /// For each input index, takes its four orthogonal neighbours on the board, maps groupee cells
    /// to their GroupIndex and keeps each result once, leaving out anything already in indices.
    /// E.g. width 8 and {10, 11} give 18, 2, 9, 19, 12, 3.
    /// </summary>
    public List<int> GetIndicesAdjacentToGroup(List<int> indices)
    {
        List<int> groupAdjacent = new List<int>();
        for (int i = 0; i < indices.Count; i++)
        {
            int[] adjacent = { 
                GetIndexRelativeTo(indices[i], new Direction(0, 1)),
                GetIndexRelativeTo(indices[i], new Direction(1, 0)),
                GetIndexRelativeTo(indices[i], new Direction(0, -1)),
                GetIndexRelativeTo(indices[i], new Direction(-1, 0)) 
            };

            for (int j = 0; j < adjacent.Length; j++)
            {
                if(!IsOnBoard(adjacent[j]))
                {
                    continue;
                }

                int relIdx = adjacent[j];
                ObstacleTile o = GetObstacleTileAt(adjacent[j]);
                if(o != null && o.Type == global::BoardTileType.Groupee)
                {
                    GroupeeBoardTile gbt = (GroupeeBoardTile)o;
                    relIdx = gbt.GroupIndex;
                }

                if (!groupAdjacent.Contains(relIdx) && !indices.Contains(relIdx))
                {
                    groupAdjacent.Add(relIdx);
                }
            }
        }
        return groupAdjacent;
    }
    /// <summary>
    /// ignoreLocked true means locked tiles are not filtered and are returned too; false keeps only
    /// unlocked tiles.
    /// </summary>
    public List<int> GetIndicesOfColor(GameTileType type, bool ignoreLocked = true)
    {
        List<int> indices = new List<int>();
        for (int i = 0; i < mGameTiles.Length; i++)
        {
            if (mGameTiles[i] != null && mGameTiles[i].Type == type)
            {
                if (ignoreLocked || !mGameTiles[i].Locked)
                {
                    indices.Add(i);
                }
            }
        }
        return indices;
    }
    public List<int> GetVPattern(int index)
    {
        List<int> indices = new List<int>();
        for(int i = 0; i < 9; ++i)
        {   
            Direction upLeft = new Direction(i, -i);        
            Direction upRight = new Direction(-i, -i);
            int leftIndex = GetIndexRelativeTo(index, upLeft);
            int rightIndex = GetIndexRelativeTo(index, upRight);
            if (leftIndex != index && IsOnBoard(leftIndex))
            {
                indices.Add(leftIndex);
            }
            if(rightIndex != index && IsOnBoard(rightIndex))
            {
                indices.Add(rightIndex);
            }
        }
        return indices;
    }
    public GameTileType GetMostPrevelantBoostableGameTileType()
    {
        return GetMostPrevelantBoostableGameTileType(new List<GameTileType>());
    }
    public GameTileType GetMostPrevelantBoostableGameTileType(GameTileType exclude)
    {
        List<GameTileType> exclusions = new List<GameTileType>();
        exclusions.Add(exclude);
        return GetMostPrevelantBoostableGameTileType(exclusions);
    }
    /// <summary>
    /// Counts unlocked matchable tiles per type, then returns the most common type not in
    /// exclusions; None when nothing qualifies.
    /// </summary>
    public GameTileType GetMostPrevelantBoostableGameTileType(List<GameTileType> exclusions)
    {
        Dictionary<GameTileType, int> map = new Dictionary<GameTileType, int>();

        for (int i = 0; i < Size; i++)
        {
            GameTile gt = GetGameTileAt(i);
            if (gt == null || gt.Locked)
            {
                continue;
            }

            if(!Game.Instance.Tiles.IsMatchable(gt.Type))
            {
                continue;
            }

            if (!map.ContainsKey(gt.Type))
            {
                map.Add(gt.Type, 0);
            }

            map[gt.Type]++;
        }

        int maxCount = 0;
        GameTileType maxType = GameTileType.None;

        foreach (KeyValuePair<GameTileType, int> entry in map)
        {
            if(exclusions.Contains(entry.Key))
            {
                continue;
            }
            // Strict greater-than keeps, among equal counts, whichever entry the dictionary
            // enumerates first.
            if (entry.Value > maxCount)
            {
                maxCount = entry.Value;
                maxType = entry.Key;
            }
        }
        return maxType;
    }
    public List<int> GetValidGameTileIndices()
    {
        List<int> indices = new List<int>();
        for(int i = 0; i < Size; i++)
        {
            if(IsValid(i))
            {
                indices.Add(i);
            }
        }
        return indices;
    }
    /// <summary>
    /// Unlike GetAllColoredIndices this tests IsMatchable rather than IsColor and applies no boost
    /// or wild filter.
    /// </summary>
    public List<int> GetValidColoredTiles()
    {
        List<int> indices = new List<int>();
        for(int i = 0; i < Size; i++)
        {
            if(IsValid(i))
            {
                GameTile gt = GetGameTileAt(i);
                if(Game.Instance.Tiles.IsMatchable(gt.Type))
                {
                    indices.Add(i);
                }
            }
        }
        return indices;
    }
    /// <summary>
    /// Returns the lowest on-board row in the column, scanning every row so holes in between do not
    /// end the search; -1 for a column out of range or one with no board cells.
    /// </summary>
    public int LastRowInCol(int col)
    {
        if(col < 0 || col > Width - 1)
        {
            return -1;
        }
        int index = -1;
        for (int row = 0; row < Height; row++)
        {
            int i = col + (row * Width);
            if(IsOnBoard(i))
            {
                index = row; 
            }
        }
        return index;
    }
    public Vector3 GetPositionOf(int index)
    {
        return GetPositionOf(GetDirectionAt(index));
    }
    /// <summary>
    /// Centre of the square in world space with y negated so rows go down; e.g. origin (0, 0),
    /// squares (1, 1) and (2, 3) give (2.5, -3.5, 0), which GetDirectionAt(Vector2) maps back to
    /// (2, 3).
    /// </summary>
    public Vector3 GetPositionOf(Direction d)
    {
        return new Vector3(mOrigin.x + d.x * mDims.x + mDims.x / 2f, -(mOrigin.y + d.y * mDims.y) - mDims.y / 2f, 0);
    }
    /// <summary>
    /// Current world position, which can differ from GetPositionOf(t.Index) while the tile moves.
    /// </summary>
    public Vector3 GetPositionOf(BaseTile t)
    {
        return t.gameObject.transform.position;
    }
    /// <summary>
    /// Serialises the board as one entry per index in row-major order. Every slot needs a board
    /// tile, since its Type and IsEdgeFall are read.
    /// </summary>
    public List<GameTileData> GetGridData()
    {
        List<GameTileData> retVal = new List<GameTileData>();
        for (int i = 0; i < Width * Height; i++)
        {
            GameTileData current;
            GameTileType gameTileType = GameTileType.None;
            global::BoardTileType boardTileType = global::BoardTileType.Normal;
            global::BoardTileType deepTileType = global::BoardTileType.Normal;
            BoostType boostType = BoostType.Normal;
            bool random = false;
            LetterType letter = LetterType.None;
            int data = 0;
            int deepData = 0;
            // For an empty slot an obstacle's type, settings and LockColor stand in; with no
            // obstacle the board tile's type is used.
            if (mGameTiles[i] == null)
            {
                boardTileType = mBoardTiles[i].Type;
                if(mObstacleTiles[i] != null)
                {
                    boardTileType = mObstacleTiles[i].Type;
                    data = mObstacleTiles[i].GetSettingsInt();
                    letter = mObstacleTiles[i].Letter;
                    gameTileType = mObstacleTiles[i].LockColor;
                }
            }
            else
            {
                // With a tile present, an obstacle's type still replaces Normal, and the tile's
                // type, random flag and boost are recorded.
                if (mObstacleTiles[i] != null)
                {
                    boardTileType = mObstacleTiles[i].Type;
                    data = mObstacleTiles[i].GetSettingsInt();
                }
                gameTileType = mGameTiles[i].Type;
                random = mGameTiles[i].Random;
                letter = mGameTiles[i].Letter;
                boostType = mGameTiles[i].Boost;
            }
            if(mDeepTiles[i] != null)
            {
                deepTileType = mDeepTiles[i].Type;
                deepData = mDeepTiles[i].GetSettingsInt();
            }
            bool edgeFall = mBoardTiles[i].IsEdgeFall;
            current = new GameTileData(boardTileType, gameTileType, deepTileType, boostType, random, data, deepData, edgeFall);
            retVal.Add(current);
        }

        return retVal;
    }
    /// <summary>
    /// Rebuilds the grid from where each tile sits in the world, not from its slot, so a tile still
    /// falling is recorded under the square it is passing through. Tiles whose position maps
    /// outside the grid are left out; when two tiles map to one square, the later index wins.
    /// </summary>
    public void SetInstantGrid()
    {
        mInstantGrid = new GameTile[Size];
        for (int i = 0; i < Size; i++)
        {
            if (IsValid(i))
            {
                int index = GetIndexAt((Vector2)mGameTiles[i].gameObject.transform.position);
                if(index >= 0 && index < Size)
                    mInstantGrid[index] = mGameTiles[i];
            }
        }
    }
    /// <summary>
    /// Reads mInstantGrid, so results reflect the last SetInstantGrid call rather than the current
    /// slots; the square shape matches GetIndicesSurrounding, without grouping.
    /// </summary>
    public List<GameTile> GetInstantSurrounding(int index, int radius)
    {
        List<GameTile> instants = new List<GameTile>();
        int start = -radius;
        int end = 1 + radius;
        for (int y = start; y < end; y++)
        {
            for (int x = start; x < end; x++)
            {
                Direction offset = new Direction(x, y);
                int i = GetIndexRelativeTo(index, offset);
                if (i != index && IsOnBoard(i) && mInstantGrid[i] != null)
                {
                    instants.Add(mInstantGrid[i]);
                }
            }
        }
        return instants;
    }
    /// <summary>
    /// Same nine-step V walk as GetIndicesAtV, but reading the instant grid and skipping squares it
    /// holds no tile for.
    /// </summary>
    public List<GameTile> GetInstantTilesAtV(int index, int radius = 9)
    {
        List<GameTile> instants = new List<GameTile>();
        for (int i = 0; i < 9; ++i)
        {
            Direction upLeft = new Direction(i, -i);
            Direction upRight = new Direction(-i, -i);
            int leftIndex = GetIndexRelativeTo(index, upLeft);
            int rightIndex = GetIndexRelativeTo(index, upRight);
            if (leftIndex != index && IsOnBoard(leftIndex) && mInstantGrid[leftIndex] != null)
            {
                instants.Add(mInstantGrid[leftIndex]);
            }
            if (rightIndex != index && IsOnBoard(rightIndex) && mInstantGrid[rightIndex] != null)
            {
                instants.Add(mInstantGrid[rightIndex]);
            }
        }
        return instants;
    }
    /// <summary>
    /// Fills eight entries in row order, (-1, -1), (0, -1), (1, -1), (-1, 0), (1, 0), (-1, 1), (0,
    /// 1), (1, 1); neighbours off the board or empty stay null, so each position keeps its meaning
    /// for callers.
    /// </summary>
    public GameTile[] GetGameTilesTouching(int index)
    {
        GameTile[] retVal = new GameTile[8];
        int retValIndex = 0;
        for (int y = -1; y < 2; y++)
        {
            for (int x = -1; x < 2; x++)
            {

                Direction offset = new Direction(x, y);
                int i = GetIndexRelativeTo(index, offset);                
                if (i != index)
                {
                    retVal[retValIndex] = GetGameTileAt(i);
                    retValIndex++;
                }
            }
        }
        return retVal;
    }
    /// <summary>
    /// Same eight-entry order as GetGameTilesTouching; missing or non-groupee obstacles give
    /// TileGroupType.None.
    /// </summary>
    public TileGroupType[] GetGroupTypesTouching(int index)
    {
        TileGroupType[] retVal = new TileGroupType[8];
        int retValIndex = 0;
        for(int y = -1; y < 2; y++)
        {
            for(int x = -1; x < 2; x++)
            {
                Direction offset = new Direction(x, y);
                int i = GetIndexRelativeTo(index, offset);
                if(i != index)
                {
                    ObstacleTile currentObstacle = GetObstacleTileAt(i);
                    if (currentObstacle == null)
                    {
                        retVal[retValIndex] = TileGroupType.None;
                    }
                    else
                    {
                        if (currentObstacle.Type == global::BoardTileType.Groupee)
                        {
                            retVal[retValIndex] = ((GroupeeBoardTile)currentObstacle).GroupType;
                        }
                        else
                        {
                            retVal[retValIndex] = TileGroupType.None;
                        }
                    }
                    retValIndex++;
                }
            }
        }
        return retVal;

    }
    /// <summary>
    /// Both tiles are lifted before either is placed, because PlaceTile destroys whatever already
    /// occupies its target. If one slot was empty, PlaceTile logs the null and returns, so the
    /// other tile simply moves.
    /// </summary>
    public void Swap(int indexA, int indexB)
    {
        if(!IsOnBoard(indexA) || !IsOnBoard(indexB))
        {
            return;
        }

        GameTile gemA = LiftTile(indexA);
        GameTile gemB = LiftTile(indexB);

        PlaceTile(gemB, indexA);
        PlaceTile(gemA, indexB);
    }
    /// <summary>
    /// Writes the arrays directly for trial arrangements; both indices must lie within the arrays,
    /// and tile Index values and dirty marks are left as they are. Calling it again with the same
    /// pair puts the tiles back.
    /// </summary>
    public void VirtualSwap(int indexA, int indexB)
    {
        GameTile gemA = GetGameTileAt(indexA);
        GameTile gemB = GetGameTileAt(indexB);
        VirtualPlace(gemA, indexB);
        VirtualPlace(gemB, indexA);
    }
    /// <summary>
    /// Same contract as VirtualSwap: the index must be within the array, and nothing besides the
    /// slot changes.
    /// </summary>
    public void VirtualRemove(int index)
    {
            mGameTiles[index] = null;
    }
    public void VirtualPlace(GameTile t, int target)
    {
            mGameTiles[target] = t;
    }
    //Lift a Gem out of the grid and return a reference, NO updating
    public GameTile LiftTile(int index)
    {
        // Off-board indices return null and change nothing; otherwise the slot is emptied and
        // marked dirty so GridEvaluator re-checks it.
        if (!IsOnBoard(index)) return null;
        GameTile tile = mGameTiles[index];
        mGameTiles[index] = null;
        GridEvaluator.MarkDirty(index);
        return tile;
    }
    /// <summary>
    /// Clears the contents of the grid at a target index if the index is on the board.
    /// The target index has no guarentee of becoming empty if the index is not on the board.
    /// </summary>
    /// <param name="target"></param>
    public void ClearAt(int targetIndex)
    {
        // Unlike LiftTile, this neither marks the slot dirty nor returns the tile.
        if (!IsOnBoard(targetIndex))
        {
            return;
        }
        mGameTiles[targetIndex] = null;
    }
    public void ClearObstacleTile(int index)
    {
		if(!IsOnBoard(index))
		{
			return;
		}
        // Marks the slot dirty, as LiftTile does for game tiles.
        mObstacleTiles[index] = null;
        GridEvaluator.MarkDirty(index);
    }
    public void ClearDeepTile(int index)
    {
        if (!IsOnBoard(index))
        {
            return;
        }
        mDeepTiles[index] = null;
    }
    /// <summary>
    /// Passing null clears the obstacle; a real obstacle gets its depth and Index set before the
    /// slot is marked dirty.
    /// </summary>
    public void PlaceObstacleTile(ObstacleTile obstacle, int index)
    {
        if (!IsOnBoard(index))
        {
            return;
        }
        mObstacleTiles[index] = obstacle;
        if (obstacle != null)
        {
            obstacle.SetDepth();
            obstacle.Index = index;
        }

        GridEvaluator.MarkDirty(index);
    }
    //Place a given Gem into the grid, link its index with its new spot. NO updating.
    public void PlaceTile(GameTile tile, int index)
    {

        if (!IsOnBoard(index))
        {
            Logger.Log("Error - Index "+index+" does not exist on the Board.", DebugLevel.Error, LogTag.Grid);
            return;
        }
        if (tile == null)
        {
            Logger.Log("Error - You are trying to place a null tile on the Board.", DebugLevel.Error, LogTag.Grid);
            return;
        }
        // An occupied target is logged as an error and its GameObject destroyed before the new
        // tile takes the slot, so callers moving tiles must lift the old one first, as Swap does.
        if (mGameTiles[index] != null)
        {
            Logger.Log("Error - You are trying to place a tile on an occupied index "+index, DebugLevel.Error, LogTag.Grid);
            GameObject.Destroy(mGameTiles[index].gameObject);
            mGameTiles[index] = null;
        }
        // Index, depth and the dirty mark are set together so GetIndicesOfBoostType,
        // GetIndicesOfGameTileType and the evaluator agree with the slot.
        mGameTiles[index] = tile;
        tile.Index = index;
        tile.SetDepth(false);
        GridEvaluator.MarkDirty(index);
    }
    /// <summary>
    /// Local z is reset to 0 before SetDepth runs, so whatever SetDepth applies is not overwritten;
    /// no dirty mark is raised for deep tiles.
    /// </summary>
    public void PlaceDeepTile(ObstacleTile tile, int index)
    {
        if (!IsOnBoard(index))
        {
            return;
        }
        mDeepTiles[index] = tile;
        if (tile != null)
        {
            Vector3 pos = tile.gameObject.transform.localPosition;
            pos.z = 0;
            tile.gameObject.transform.localPosition = pos;
            tile.Index = index;
            tile.SetDepth();
        }
    }
    /// <summary>
    /// Spirit types override the real tile in GetTypeForGridEvaluator until ClearSpiritGrid resets
    /// them.
    /// </summary>
    public void PlaceSpiritType(GameTileType type,int index)
    {
        if (!IsOnBoard(index))
        {
            return;
        }
        mSpiritGrid[index] = type;
        GridEvaluator.MarkDirty(index);
    }
    public void ClearSpiritGrid()
    {
        for (int i = 0; i < mSpiritGrid.Length; i++)
        {
            mSpiritGrid[i] = GameTileType.None;
        }
    }
    /// <summary>
    /// Obstacle overload: resets local z and sets Index but, unlike PlaceObstacleTile, neither
    /// calls SetDepth nor marks the slot dirty.
    /// </summary>
    public void PlaceTile(ObstacleTile tile, int index)
    {
        if (!IsOnBoard(index))
        {
            return;
        }
        mObstacleTiles[index] = tile;
        if (tile != null)
        {
            Vector3 pos = tile.gameObject.transform.localPosition;
            pos.z = 0;
            tile.gameObject.transform.localPosition = pos;
            tile.Index = index;
        }
    }
    /// <summary>
    /// Only raises the dirty mark, for callers that changed a tile in place.
    /// </summary>
    public void Change(int index)
    {
        GridEvaluator.MarkDirty(index);
    }
    public void ClearAt(List<int> targetIndices)
    {
        for(int i = 0; i < targetIndices.Count; i++)
        {
            if (!IsOnBoard(targetIndices[i]))
            {
                return;
            }
            mGameTiles[targetIndices[i]] = null;
        }
    }
    /// <summary>
    /// Empties the game tile layer only; board, obstacle, deep and spirit layers keep their
    /// contents.
    /// </summary>
    public void ClearAll()
    {
        for(int i = 0; i < mGameTiles.Length; i++)
        {
            mGameTiles[i] = null;
        }
    }
    /// <summary>
    /// Reports whether any slot of the whole array lacks a game tile.
    /// </summary>
    public bool HasHoles()
    {
        for (int i = 0; i < mGameTiles.Length; i++)
        {
            if (GetGameTileAt(i) == null)
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// setLock chooses between Lock and Unlock; indices with no tile are skipped.
    /// </summary>
    public void LockIndices(List<int> indices, bool setLock = true)
    {
        for(int i = 0; i < indices.Count; i++)
        {
           GameTile gt = GetGameTileAt(indices[i]);
           if(gt != null)
           {
                if(setLock)
                {
                    gt.Lock();
                }
                else
                {
                    gt.Unlock();
                }
           }
        }
    }
    /// <summary>
    /// Breadth-first search from the neighbours of indexA, moving only through cells whose board
    /// tile type matches indexA's; searched serves as both queue and visited list, so each cell is
    /// expanded once. Returns true when indexB is reached this way.
    /// </summary>
    public bool AreIndexTypesConnected(int indexA, int indexB)
    {
        List<int> searched = GetIndicesAdjacent(indexA);
        BoardTile searchFrom = GetBoardTileAt(indexA);
        int searchedIndex = 0;
        while(searched.Count > searchedIndex)
        {
            BoardTile connected = GetBoardTileAt(searched[searchedIndex]);
            if(connected.Type != searchFrom.Type)
            {
                searchedIndex++;
                continue;
            }
            if(connected.Index == indexB)
            {
                return true;
            }
            List<int> indices = GetIndicesAdjacent(searched[searchedIndex]);
            for(int i = 0; i < indices.Count; i++)
            {
                if(!searched.Contains(indices[i]))
                {
                    searched.Add(indices[i]);
                }
            }
            searchedIndex++;
        }
        return false;
    }
    /// <summary>
    /// True when the slot is empty by IsEmptyAt and no on-board cell lies above it in the column;
    /// holes above do not count.
    /// </summary>
    public bool IsEmptyAndAtTop(int index)
    {
        if (IsOnBoard(index) && IsEmptyAt(index))
        {
            for (int i = index - Width; i >= 0; i = i - Width)
            {
                if (!IsOnBoard(i))
                {
                    continue;
                }
                else
                {
                    return false;
                }
            }
            return true;
        }
        return false;
    }
    /// <summary>
    /// Same column scan without the emptiness test; row 0 is at the top, so it returns true for
    /// every cell there.
    /// </summary>
    public bool IsAtTop(int index)
    {
        for (int i = index - Width; i >= 0; i = i - Width)
        {
            if (!IsOnBoard(i))
            {
                continue;
            }
            else
            {
                return false;
            }
        }
        return true;
    }
	public bool IsEdgeFall(int i_index)
	{
		if(IsOnBoard(i_index)) return mBoardTiles[i_index].IsEdgeFall;
		return false;
	}
    //Check if there are things preventing things from falling into the space below this index
    public bool IsEmptyBelow(int index)
    {
        // Returns true when index is on the board and the cell directly below is not, which
        // includes the bottom row since index + Width then falls outside the array.
        if (IsOnBoard(index))
        {
            int check = index + Width;
            if (!IsOnBoard(check))
            {
                return true;
            }
        }

        return false;
    }
    /// <summary>
    /// Scans upward through playable cells in the column for an Item tile.
    /// </summary>
    public bool IsItemAbove(int index)
    {
        for(int i = index - Width; i >= 0; i = i - Width)
        {
            if(IsPlayable(i))
            {
                if(GetGameTileAt(i).Type == GameTileType.Item)
                {
                    return true;
                }
            }
        }
        return false;
    }
    /// <summary>
    /// Scans every cell above in the column with IsLockedOrBlocked; one blocker anywhere above is
    /// enough.
    /// </summary>
    public bool IsBlockerAbove(int index)
    {
        for (int i = index - Width; i >= 0; i = i - Width)
        {
            if (IsLockedOrBlocked(i))
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Damages the deep tile, then the game tile, then the obstacle, in that order for each of the
    /// three handled damage types; any other DamageType does nothing.
    /// </summary>
    public void ApplyDamage(int index, DamageType type, GameTileType color, int amount, ActionSet set)
    {
        ObstacleTile o = GetObstacleTileAt(index);
        GameTile g = GetGameTileAt(index);
        ObstacleTile dT = GetDeepTileAt(index);

        if(type == DamageType.Direct)
        {
            if(dT != null)
                    dT.Damage(DamageType.Direct, color, amount, set);

            if(g != null)
                    g.Damage(DamageType.Direct, color, amount, set);

            if(o != null)
                    o.Damage(DamageType.Direct, color, amount, set);
            
        }
        else if(type == DamageType.Adjacent)
        {
            if(dT != null)
                    dT.Damage(DamageType.Adjacent, color, amount, set);

            if(g != null)
                    g.Damage(DamageType.Adjacent, color, amount, set);

            if(o != null)
                    o.Damage(DamageType.Adjacent, color, amount, set);
                
        }
        else if(type == DamageType.Boost)
        {
            if(dT != null)
                    dT.Damage(DamageType.Boost, color, amount, set);

            if(g != null)
                    g.Damage(DamageType.Boost, color, amount, set);

            if(o != null)
                    o.Damage(DamageType.Boost, color, amount, set);
        }
    
		
    }
    /// <summary>
    /// Same layer order as ApplyDamage, but through InstantDamage and without an ActionSet.
    /// </summary>
    public void ApplyInstantDamage(int index, DamageType type, GameTileType color, int amount)
    {
        ObstacleTile o = GetObstacleTileAt(index);
        GameTile g = GetGameTileAt(index);
        ObstacleTile dT = GetDeepTileAt(index);

        if(type == DamageType.Direct)
        {
            if(dT != null)
                    dT.InstantDamage(DamageType.Direct, color, amount);

            if(g != null)
                    g.InstantDamage(DamageType.Direct, color, amount);
           
            if(o != null)
                    o.InstantDamage(DamageType.Direct, color, amount);
                
        }
        else if(type == DamageType.Adjacent)
        {
            if(dT != null)
                    dT.InstantDamage(DamageType.Adjacent, color, amount);
               
            if(g != null)
                    g.InstantDamage(DamageType.Adjacent, color, amount);
                
            if(o != null)
                    o.InstantDamage(DamageType.Adjacent, color, amount);
                
        }
        else if(type == DamageType.Boost)
        {
            if(dT != null)
                    dT.InstantDamage(DamageType.Boost, color, amount);
               
            if(g != null)
                    g.InstantDamage(DamageType.Boost, color, amount);
                
            if(o != null)
                    o.InstantDamage(DamageType.Boost, color, amount);
        }
      
        
    }
    //Check if a given Index is on the "Board" or not
    public bool IsOnBoard(int index)
    {
        // In-range indices must have a board tile, because its Type is read; Empty marks a hole.
        return index >= 0 && index < mWidth * mHeight && mBoardTiles[index].Type != global::BoardTileType.Empty;
    }
    public bool IsOnBoard(Direction coordinates)
    {
        return IsOnBoard(GetIndexAt(coordinates));
    }
    public bool IsOnVisibleBoard(int index)
    {
        // Also excludes board tiles flagged IsInvisible.
        if (index >= 0 && index < mWidth * mHeight && mBoardTiles[index].Type != global::BoardTileType.Empty && !mBoardTiles[index].IsInvisible)
        {
            return true;
        }

        return false;
    }
    //Checks whether the given index on the grid actually holds a Gem
    public bool IsValid(int index)
    {
        return(IsOnBoard(index) && mGameTiles[index] != null);
    }
    //Checks whether the specified index on the grid is a Playable location
    public bool IsPlayable(int index)
    {
        // Adds the board tile's IsPlayable flag to the checks of IsValid.
        return (IsOnBoard(index) && GetGameTileAt(index) != null && GetBoardTileAt(index).IsPlayable);
    }
    /// <summary>
    /// Checks whether the grid is Playable and is currently empty
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    public bool IsEmptyAt(int index)
    {
        if (!IsOnBoard(index)) return false;
        if (!GetBoardTileAt(index).IsPlayable) return false;
        if (GetGameTileAt(index) != null) return false;
        // An intrusive obstacle occupies the square even without a game tile.
        if(GetObstacleTileAt(index) != null && GetObstacleTileAt(index).Intrusive) return false;
        return true;
    }
    //Check if the given index is on the board and a slick tile
    public bool IsSlick(int index)
    {
        // Out-of-range indices give a null obstacle, so they return false without a board check.
        if(GetObstacleTileAt(index) != null && GetObstacleTileAt(index).Type == global::BoardTileType.Slick)
            return true;

        return false;
    }
    public bool IsDeepIntrusive(int index)
    {
        if(GetObstacleTileAt(index) != null && GetObstacleTileAt(index).DeepIntrusive)
            return true;

        return false;
    }
    //Check if this index holds a Gem with a letter
    public bool HasColorLetter(int index)
    {
		return IsValid(index) && !(GetGameTileAt(index).Letter == LetterType.None);
    }
    //Checks if the given index supports Gems (Playable) and is not empty
    public bool IsUnlocked(int index, bool lockedOnly=false)
    {
        // lockedOnly limits the test to Locked; otherwise Trapped tiles also count as not
        // unlocked. Empty or off-board slots return false.
        if (!IsOnBoard(index))
        {
          return false;
        }
        if (GetGameTileAt(index) == null)
        {
            return false;
        }
        if (lockedOnly)
        {
            if (GetGameTileAt(index).Locked)
            {
                return false;
            }
            return true;
        }
        if (GetGameTileAt(index).Locked || GetGameTileAt(index).Trapped)
        {
            return false;
        }
        return true;
    }
    //Check if this index holds a Gem that is not trapped
    public bool IsUnTrapped(int index)
    {
        if(!IsOnBoard(index))
        {
            return false;
        }
        if (GetGameTileAt(index) == null || GetGameTileAt(index).Trapped)
        {
            return false;
        }
        return true;
    }
    //Checks conditions where we can NOT move things (Locked, Trapped, Intrusive)
    public bool IsLockedOrBlocked(int index)
    {
        // A tile that is locked, frozen or trapped, or an intrusive obstacle, blocks the slot;
        // off-board indices return false.
        if(IsOnBoard(index))
        {
            if (GetGameTileAt(index)!=null && GetGameTileAt(index).Locked)
            {
                return true;
            }
            if(GetGameTileAt(index) != null && GetGameTileAt(index).Frozen)
            {
                return true;
            }
            if (GetGameTileAt(index) != null && GetGameTileAt(index).Trapped)
            {
                return true;
            }
            if (GetObstacleTileAt(index) != null && GetObstacleTileAt(index).Intrusive)
            {
                return true;
            }
            if (!IsOnBoard(index) && IsOnBoard(index - Width))
            {
                return true;
            }
        }
        return false;
    }
    //Prints a representation of the board to Debug Terminal
    public void PrintGrid(string s)
    {
        // Rows print top to bottom; ids below 10 get a leading zero, so 7 prints as 07, and empty
        // slots print as --.
        string m = s + "\n";
        if (mHeight == 0 && mWidth == 0)
        {
            m += "THERE IS NO GRID!!!";
        }
        for (int Row = 0; Row < mHeight; Row++)
        {
            for (int Col = 0; Col < mWidth; Col++)
            {
                GameTile g = GetGameTileAt(new Direction(Col, Row));
                if (g == null)
                {
                    m += "-- ";
                }
                else
                {
                    m += (g.id < 10 ? "0" + g.id.ToString() : g.id.ToString()) + " ";
                }
            }
            m += "\n";
        }
        Logger.Log(m, DebugLevel.Trace, LogTag.Grid);
    }
}
