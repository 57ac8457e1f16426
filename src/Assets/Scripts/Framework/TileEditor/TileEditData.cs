/*
 * Applies one editor palette entry to one cell of the current level's grid. TileEditData describes
 * what to paint on each layer: board, game tile, obstacle and deep tile. SetTile reads what is
 * already at the index and picks exactly one branch, in this order: Empty, Sink, game tile,
 * obstacle, deep tile, otherwise a plain board cell. The private helpers clear or create layers
 * through Globals.Board, and every Set helper first runs SetBoardTile. Dispenser obstacles are
 * also mirrored in the active "TileEditorUI" dialog, both when they are created and when they are
 * cleared.
 */
using UnityEngine;

public class TileEditData
{
    /// <summary>
    /// SetTile checks this first: Empty wipes every layer, Sink gets its own branch, and obstacle
    /// types go to the obstacle branch.
    /// </summary>
    public BoardTileType BoardType;
    /// <summary>
    /// Used only when Tiles.IsDeepTile accepts it (Clay or Sand); Normal means no deep layer is
    /// painted.
    /// </summary>
    public BoardTileType DeepType;
    public GameTileType Type;
    public BoostType Boost;
    public TileGroupType GroupType;
    /// <summary>
    /// Passed to CreateObstacleOnGrid; the palette stores block and frozen levels 3, 2, 1 here.
    /// </summary>
    public int ObsSettings;
    public int DeepSettings;
    /// <summary>
    /// For palette entries this is the slot in TileEditorData.Tiles; ClearTile stores the grid
    /// index here instead.
    /// </summary>
    public int Index;
    /// <summary>
    /// A true value makes SetTile treat the entry as a game tile even when Type is None, and it is
    /// copied to GameTile.Random.
    /// </summary>
    public bool Rand;
    public bool IsEdgeFall;
    public Sprite Image;

    public TileEditData()
    {
    }

    /// <summary>
    /// GroupType is reset to None here, and isEdge is false unless passed in.
    /// </summary>
    public TileEditData(BoardTileType bt, GameTileType t, BoardTileType dt, BoostType b, int os, int ds, int i, bool rand, Sprite image, bool isEdge = false)
    {
        Type = t;
        BoardType = bt;
        DeepType = dt;
        Boost = b;
        ObsSettings = os;
        DeepSettings = ds;
        Index = i;
        Rand = rand;
        IsEdgeFall = isEdge;
        GroupType = TileGroupType.None;
        Image = image;
    }
}

public static class TileEditUtil
{
    /// <summary>
    /// An Empty board type sends SetTile into its first branch, which removes the game, obstacle
    /// and deep layers and sets the board cell to Empty.
    /// </summary>
    public static void ClearTile(int index)
    {
        TileEditData tet = new TileEditData(BoardTileType.Empty, GameTileType.None, BoardTileType.Normal, BoostType.Normal, 0, 0, index, true, ResourceManager.GetSprite("Editor_EmptyGrid"));
        SetTile(index, tet);
    }

    /// <summary>
    /// The lookups below capture the cell's current layers before anything changes, so every branch
    /// acts on the old state.
    /// </summary>
    public static void SetTile(int index, TileEditData setTile)
    {
        BoardTile boardTile = Game.Instance.CurrentLevel.Board.Grid.GetBoardTileAt(index);
        ObstacleTile ot = Game.Instance.CurrentLevel.Board.Grid.GetObstacleTileAt(index);
        ObstacleTile dt = Game.Instance.CurrentLevel.Board.Grid.GetDeepTileAt(index);
        GameTile gt = Game.Instance.CurrentLevel.Board.Grid.GetGameTileAt(index);
        bool isEmpty = setTile.BoardType == BoardTileType.Empty;
        // The branch order matters: the Empty and Sink palette entries also have Rand set, so they
        // would land here if they were not tested first.
        bool isGridTile = (setTile.Type != GameTileType.None || setTile.Rand) ;
        bool isObstacle = Game.Instance.Tiles.IsObstacle(setTile.BoardType);
        bool isIntrusive = Game.Instance.Tiles.IsIntrusive(setTile.BoardType);
        bool isDeepInfrusive = Game.Instance.Tiles.IsDeepIntrusive(setTile.BoardType);
        bool isDeepTile = Game.Instance.Tiles.IsDeepTile(setTile.DeepType);
        bool hasTileThere = gt != null;
        bool hasObsThere = ot != null;
        // True when the existing obstacle fills the cell or its deep layer; placing a game tile
        // then removes it.
        bool curObsIntrusive = hasObsThere && (ot.Intrusive || ot.DeepIntrusive);
        bool curDeepObsIntrusive = hasObsThere && ot.DeepIntrusive;
        bool hasDeepTile = dt != null;

        // Clear
        if (isEmpty)
        {
            // wipe out everything
            ClearGameTile(gt);
            ClearObstacleTile(ot);
            ClearDeepTile(dt);
            ClearBoardTile(boardTile);
        }
        else if (setTile.BoardType == BoardTileType.Sink)
        {
            // Tested before isGridTile because the Sink palette entry has Rand true.
            MakeSink(index);
        }

        // Grid Tile
        else if (isGridTile)
        {
            // wipe out the game tile
            ClearGameTile(gt);

            // has an obs, wipe it
            if (curObsIntrusive)
            {
                // Non-intrusive obstacles such as Net or Frozen are not in Tiles.IsIntrusive, so
                // they stay on top of the new game tile.
                ClearObstacleTile(ot);
            }

            // set the game tile
            SetGameTile(index, setTile);
        }

        // Obstacle
        else if (isObstacle)
        {
            // right in front, must ask options
            if (hasObsThere && ot.Type == setTile.BoardType && ShowOptions(index, ot) == true)
            {
                // Painting the same obstacle type again opens its options dialog instead of
                // replacing it. ShowOptions returns false for other types, or for a dispenser
                // without spawn data, and then the obstacle is rebuilt.
                return;
            }
            else
            {
                // clear the obstacle
                ClearObstacleTile(ot);

                // is it intrusive
                if (isIntrusive)
                {
                    // An intrusive obstacle takes up the cell, so the game tile under it must go.
                    ClearGameTile(gt);
                }
                // set with random tile
                else if(!hasTileThere)
                {
                    // A non-intrusive obstacle on a cell with no game tile gets a random-colour
                    // tile beneath it; for example, a Net painted on a bare cell.
                    SetGameTile(index, new TileEditData(BoardTileType.Normal, GameTileType.None, BoardTileType.Normal, BoostType.Normal, 0, 0, index, true, ResourceManager.GetSprite("Editor_RandomColor")));
                }

                // is it deep
                if (isDeepInfrusive)
                {
                    // Deep-intrusive obstacles (Consumer, FireFly, Generator, Slick, Dispenser)
                    // cannot sit over a deep tile.
                    ClearDeepTile(dt);
                }

                // set the obstacle
                SetObstacleTile(index, setTile);
            }
        }

        // InGround
        else if (isDeepTile)
        {
            // clear out the current deep tile
            ClearDeepTile(dt);

            // clear the deep obs
            if (curDeepObsIntrusive)
            {
                // A new deep tile removes any deep-intrusive obstacle already in the cell.
                ClearObstacleTile(ot);
            }
            
            // set the deep tile
            SetDeepTile(index, setTile);
        }

        // Clear
        else
        {
            // Reached by the Blank palette entry (Normal board, no game type, Rand false, Normal
            // deep): every layer is removed and the cell stays a Normal board tile.
            ClearGameTile(gt);
            ClearObstacleTile(ot);
            ClearDeepTile(dt);
            SetBoardTile(index);
        }
    }

    /// <summary>
    /// SetBoardTile runs first because it clears the edge-fall flag of the cell above; only after
    /// that is this cell flagged as a sink.
    /// </summary>
    private static void MakeSink(int index)
    {
        // just a board tile
        SetBoardTile(index);

        // cluster just below needs to clear
        Game.Instance.CurrentLevel.Board.Grid.GetBoardTileAt(index).SetAsEdgeFall(true);
        if (!Game.Instance.CurrentLevel.Board.Grid.IsEmptyBelow(index))
        {
            // Grid indices are row-major with rows growing downward, so with Width 9 the cell
            // below index 4 is 13.
            int indexBelow = index + Game.Instance.CurrentLevel.Board.Grid.Width;

            GameTile gt = Game.Instance.CurrentLevel.Board.Grid.GetGameTileAt(indexBelow);
            ClearGameTile(gt);

            ObstacleTile dt = Game.Instance.CurrentLevel.Board.Grid.GetDeepTileAt(indexBelow);
            ClearDeepTile(dt);

            ObstacleTile ot = Game.Instance.CurrentLevel.Board.Grid.GetObstacleTileAt(indexBelow);
            ClearObstacleTile(ot);

            BoardTile bt = Game.Instance.CurrentLevel.Board.Grid.GetBoardTileAt(indexBelow);
            // The cell below a sink becomes an Empty board cell with no layers.
            ClearBoardTile(bt);
        }
    }

    /// <summary>
    /// Setting the type to Empty and clearing edge-fall must happen before SetSprite so the sprite
    /// matches the new state.
    /// </summary>
    private static void ClearBoardTile(BoardTile bt)
    {
        bt.Type = BoardTileType.Empty;
        bt.SetAsEdgeFall(false);
        bt.SetSprite();
    }

    /// <summary>
    /// A null tile means the cell has no game tile, so there is nothing to remove.
    /// </summary>
    private static void ClearGameTile(GameTile gt)
    {
        if (gt == null)
        {
            return;
        }
        Globals.Board.DestroyTileObject(gt, gt.Index, false);
    }

    /// <summary>
    /// A dispenser is first dropped from the editor dialog's records, so that the record is removed
    /// along with the obstacle.
    /// </summary>
    private static void ClearObstacleTile(ObstacleTile ot)
    {
        if (ot != null && ot.Type == BoardTileType.Dispenser)
        {
            TileEditorController tiledits = DialogManager.Instance.GetActiveDialog("TileEditorUI") as TileEditorController;
            if (tiledits != null)
            {
                tiledits.DestroyDispenser(ot.Index);
            }
        }
        Globals.Board.DestroyObstacle(ot);
    }

    private static void ClearDeepTile(ObstacleTile dt)
    {
        Globals.Board.DestroyDeepTile(dt);
    }

    /// <summary>
    /// Also clears the edge-fall flag of the cell directly above when a row exists above it. With
    /// Width 9, index 13 clears cell 4, while index 4 has no row above and skips this step.
    /// </summary>
    private static void SetBoardTile(int index)
    {
        BoardTile bt = Game.Instance.CurrentLevel.Board.Grid.GetBoardTileAt(index);
        bt.Type = BoardTileType.Normal;
        bt.SetSprite();

        // check for any sinks
        if (index >= Game.Instance.CurrentLevel.Board.Grid.Width)
        {
            int sinkIndec = index - Game.Instance.CurrentLevel.Board.Grid.Width;
            BoardTile sink = Game.Instance.CurrentLevel.Board.Grid.GetBoardTileAt(sinkIndec);
            sink.SetAsEdgeFall(false);
        }
    }

    /// <summary>
    /// Boost and Random are assigned again after creation, and SetSprite then draws the tile with
    /// those values.
    /// </summary>
    private static void SetGameTile(int index, TileEditData tile)
    {
        SetBoardTile(index);

        GameTile gt = Globals.Board.CreateTileOnGrid(tile.Type, index, tile.Boost, tile.Rand);
        gt.Boost = tile.Boost;
        gt.Random = tile.Rand;
        gt.SetSprite();
    }

    private static void SetObstacleTile(int index, TileEditData tile)
    {
        SetBoardTile(index);
        if (tile.BoardType == BoardTileType.Dispenser)
        {
            // hide the board tile under the dispenser
            Globals.Grid.GetBoardTileAt(index).HideBoard();
            // The dispenser's board tile is hidden, and the editor dialog records a dispenser at
            // this index; ClearObstacleTile removes that record.
            ObstacleTile ot = Globals.Board.CreateObstacleOnGrid(index, tile.BoardType, tile.ObsSettings);
            TileEditorController tiledits = DialogManager.Instance.GetActiveDialog("TileEditorUI") as TileEditorController;
            if (tiledits != null)
            {
                tiledits.CreateDispenser(index);
            }
        }
        else
        {
            Globals.Board.CreateObstacleOnGrid(index, tile.BoardType, tile.ObsSettings);
        }
    }

    /// <summary>
    /// For the clay palette entries, DeepSettings is 2 or 1.
    /// </summary>
    private static void SetDeepTile(int index, TileEditData tile)
    {
        SetBoardTile(index);
        Globals.Board.CreateDeepTileOnGrid(index, tile.DeepType, tile.DeepSettings);
    }

    /// <summary>
    /// Returns true once a dialog has opened, which makes SetTile return without changing the cell.
    /// FireFly reuses ConsumerOptionsController but opens its own dialog name.
    /// </summary>
    private static bool ShowOptions(int index, ObstacleTile tile)
    {
        // Generator
        if (tile.Type == BoardTileType.Generator)
        {
            GeneratorOptionsController gen = DialogManager.Instance.Show("GeneratorOptionsDialog", null) as GeneratorOptionsController;
            gen.SetTile(tile);
            return true;
        }
        // Consumer
        if (tile.Type == BoardTileType.Consumer)
        {
            ConsumerOptionsController gen = DialogManager.Instance.Show("ConsumerOptionsDialog", null) as ConsumerOptionsController;
            gen.SetTile(tile);
            return true;
        }
        // FireFly
        if (tile.Type == BoardTileType.FireFly)
        {
            ConsumerOptionsController gen = DialogManager.Instance.Show("FireFlyOptionsDialog", null) as ConsumerOptionsController;
            gen.SetTile(tile);
            return true;
        }
        
        // Dispenser
        if (tile.Type == BoardTileType.Dispenser)
        {
            TileEditorController tiledits = DialogManager.Instance.GetActiveDialog("TileEditorUI") as TileEditorController;
            // The spawn data comes from the editor dialog; when there is none, false is returned
            // and SetTile rebuilds the dispenser.
            SpawnData spawnData = tiledits.GetDispenserAt(tile.Index);
            if (spawnData == null)
            {
                return false;
            }
            ((DispenserObstacle)tile).SetEditorSpawnSettings(spawnData);
            DispenserOptionsController dispenser = DialogManager.Instance.Show("DispenserOptionsDialog", null) as DispenserOptionsController;
            dispenser.SetTile(tile, spawnData);
            return true;
        }

        return false;
    }
}
