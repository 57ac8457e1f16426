/*
 * Builds a match-three board from level data and runs the play on it: swaps, match resolution,
 * boost combos, special tiles and end-of-level reward loops. BuildGrid creates tile GameObjects
 * under four parent objects, then fills random cells so no match exists at the start but at least
 * one move does. Later work is queued as ActionGroups, and their callbacks hand control on to
 * ProcessMatches, the chain callbacks or CascadeUtil.CascadeTiles. mMatches collects groups passed
 * to AddMatchGroup, is read by HandleNormalSwap and is drained by ProcessMatches. ActiveChains and
 * CascadeUtil.SwapsInProgress are counters that these paths raise and lower. Initialize should run
 * before BuildGrid, and Terminate undoes both.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;

public class Layout
{	
    /// <summary>
    /// Match groups waiting to be resolved. HandleNormalSwap inspects them after an evaluation,
    /// ProcessMatches consumes and clears them, and BuildGrid clears them so groups found while
    /// tiles were being created never carry into play.
    /// </summary>
    List<MatchGroup>    mMatches    = new List<MatchGroup>();
    private Grid mGrid;
    public Grid Grid
    {
        get { return mGrid; }
    }

    GameObject          mGridParent;
    GameObject          mBoardParent, mObstacleParent, mDeepParent;
    /// <summary>
    /// Incremented once per CreateTile call and given to the new tile as its id. Terminate resets
    /// it to zero, so ids differ only among tiles created since the last Terminate.
    /// </summary>
    int                 mTileIdCounter;
    /// <summary>
    /// Set true as the last step of BuildGrid and false in Terminate. DestroyBoardPieces does
    /// nothing while it is false, so the parent objects are never touched before the first build.
    /// </summary>
    public bool         Active;
    /// <summary>
    /// Stays false for the 0x0 grid made by the constructor and after Terminate, even if a grid
    /// with cells is still held.
    /// </summary>
    public bool         IsBoardSet
    {
        get { return (Active && Grid.Height > 0 && Grid.Width > 0); }
    }
    /// <summary>
    /// Raised by one on every ProcessMatches call, so a cascade of matches following one swap
    /// counts upward. HandleNormalSwap sets it and LastMatchRunCountUsed back to 0 when a swap is
    /// sent back without a match.
    /// </summary>
    int                 mMatchRunCount;
    public int MatchRunCount
    {
        get { return mMatchRunCount; }
        set { mMatchRunCount = value; }
    }
    int                 mLastMatchRunCountUsed;
    public int LastMatchRunCountUsed
    {
        get { return mLastMatchRunCountUsed; }
        set { mLastMatchRunCountUsed = value; }
    }
    /// <summary>
    /// Holds the pending half-second timer of the recursive reward loops. The timer's own callback
    /// sets it back to null when it fires.
    /// </summary>
    Timer               mMoveResolveTimer;
    /// <summary>
    /// Last cell picked by a reward loop. FilterCloseToIfPossible uses it to prefer targets in
    /// distant rows. It starts at 0, so the first pick is measured against index 0.
    /// </summary>
    int                 mLastMoveResolveTarget;
    public Color        BoardBaseColor;
    public Color        BoardAltColor;
    public Color        BoardHighlightColor;
    /// <summary>
    /// The group started by HandleHint, kept so HandleCancelHint can interrupt it. It is not
    /// cleared afterwards, so a cancel can reach a hint group that has already finished.
    /// </summary>
    public ActionGroup  HintAction;
    /// <summary>
    /// Number of groups registered through RegisterActiveChainActionCallback whose callbacks have
    /// not yet run. The cascade after boosts starts only when this count drops back to zero.
    /// </summary>
    public int ActiveChains;
    /// <summary>
    /// A 0x0 grid gives Grid a value before any level is built, so IsBoardSet and the board queries
    /// can run without a null check.
    /// </summary>
    public Layout()
    {
        mGrid = new Grid(0, 0, Vector2.zero, Vector2.zero);
    }

    public GameObject GridParent
    {
        get { return mGridParent; }
    }

    /// <summary>
    /// The listeners added here are removed in Terminate. The colors must be set before BuildGrid,
    /// because CreateBoardTile paints each new board tile with the current colors. Without a scene
    /// controller for the current scene, the fixed grey values below are used.
    /// </summary>
    public void Initialize()
    {
        Signal.AddListener(SigType.EvaluationComplete, new Callback(EndEvaluationHandler), true);
        Signal.AddListener(SigType.NoMoves, HandleNoMatchPossibilities, true);
        SceneController sc = SceneManager.Instance.GetSceneController(Game.Instance.Scene);
        if(sc != null)
        {
            BoardBaseColor = sc.BoardBaseColor;
            BoardAltColor = sc.BoardAltColor;
            BoardHighlightColor = sc.BoardHighlightColor;
        }
        else
        {
            //Theses Layouts are the grey colors I want to use for the default (Dandelions)
            BoardBaseColor          = Utils.PSDColor(42, 44, 49, 255);
            BoardAltColor           = Utils.PSDColor(53, 54, 58, 255);
            BoardHighlightColor     = Utils.PSDColor(100, 105, 125, 255);
        }
    }

    /// <summary>
    /// Should be called when leaving the game and every time we need to reset it
    /// or when the level is complete
    /// </summary>
    public void Terminate()
    {
        // Runs before Active is cleared, because DestroyBoardPieces returns at once when Active is
        // false and would leave every object standing. Queued tile actions are then dropped and
        // the id counter restarts for the next board.
        DestroyBoardPieces();
        Game.Instance.TileActions.Clear();
        mTileIdCounter = 0;
        Active = false;

        // A new Callback around the same method is built here. It has to match the one registered
        // in Initialize for the removal to take effect.
        Signal.RemoveListener(SigType.EvaluationComplete, new Callback(EndEvaluationHandler));
        Signal.RemoveListener(SigType.NoMoves, HandleNoMatchPossibilities);
    }

    /// <summary>
    /// Used when cleaning up between levels is desired, things like the swap cursor
    /// and goals need to live between levels so we just kill off what needs to be rebuilt
    /// Also, destroy all visual objects
    /// </summary>
    public void DestroyBoardPieces()
    {
        // Before the first BuildGrid the parent fields are still null, so this guard also keeps
        // the transform loops below from running on them.
        if (!Active)
        {
            return;
        }
        //Destroy Game Tile Game Objects
        for (int i = 0; i < Grid.Size; i++) {
            // Tiles held by the grid are destroyed and terminated without collection, so no score,
            // color or goal progress is granted on teardown. The child sweep that follows also
            // removes objects under the parents that the grid does not hold, such as tiles from
            // CreateTileAbove.
            GameTile t = Grid.GetGameTileAt(i);
            if (t != null) {
                DestroyTileOnTerminate(t);
            }
        }
        //Remove the Game Tile parent's children
        foreach (Transform child in mGridParent.transform) {
            // Object.Destroy is deferred until the end of the frame, so the children can be
            // destroyed while their transform is still being enumerated.
            UnityEngine.Object.Destroy(child.gameObject);
        }

        //Remove Board Tiles
        foreach (Transform child in mBoardParent.transform) {
            UnityEngine.Object.Destroy(child.gameObject);
        }

        //Remove Obstacles Tiles
        foreach (Transform child in mObstacleParent.transform) {
            UnityEngine.Object.Destroy(child.gameObject);
        }

        //Remove Deep Tiles
        foreach (Transform child in mDeepParent.transform) {
            UnityEngine.Object.Destroy(child.gameObject);
        }

        // The grid's references are cleared only after the objects they point to have been queued
        // for destruction.
        Grid.ClearAll();
    }

    /// <summary>
    /// The stored colors are updated first so that board tiles created later match. Then each
    /// index's board tile is repainted. CreateBoard makes a board tile for every index up to
    /// Grid.Size, so each lookup finds one after a build.
    /// </summary>
    public void SetColors(Color normal, Color alt, Color light)
    {
        BoardBaseColor          = normal;
        BoardAltColor           = alt;
        BoardHighlightColor     = light;

        for (int i = 0; i < Grid.Size; i++) {
            Grid.GetBoardTileAt(i).SetColors(normal, alt, light);
        }
    }

    /// <summary>
    /// Used to find matches on the board, usually after a swap
    /// </summary>
    public void AddMatchGroup(MatchGroup mg)
    {
        // The group waits in mMatches until ProcessMatches or HandleNormalSwap reads it. Nothing
        // here removes duplicates.
        mMatches.Add(mg);
    }

    /// <summary>
    /// Handles the NoMoves signal. While the level state is "Playing", the board is shuffled and
    /// the level is resumed from the shuffle's end action. In any other state the colored cells and
    /// the trapped ones among them go to FindAShape, and its result is discarded. When no shape is
    /// found there, the goals are told no matches are left.
    /// </summary>
    public void HandleNoMatchPossibilities()
    {
        if (Globals.Level.LevelState == "Playing")
        {
            ShuffleTiles(()=>
            {
                Game.Instance.CurrentLevel.Resume(true, false);
            });
        }
        else
        {
            List<int> matchIndices = Globals.Grid.GetAllColoredIndices(true, false);
            List<int> trappedIndices = new List<int>();
            for (int i = 0; i < matchIndices.Count; i++)
            {
                if (Globals.Grid.GetGameTileAt(matchIndices[i]).Trapped)
                {
                    trappedIndices.Add(matchIndices[i]);
                }
            }

            FindAShape(matchIndices, trappedIndices);
        }
    }

    private void EndEvaluationHandler()
    {
        Logger.Log("Grid Evaluation Complete.");
    }

    /// <summary>
    /// Create the grid, of the specified type, with given number of rows and cols and a matrix
    /// letting us know widch cells should not be filled
    /// </summary>
    public void BuildGrid(LevelData level, bool editor)
    {
        // The order of steps matters. Board tiles must exist before any game tile, because
        // CreateTile reads the board tile type at its index. Obstacles must come before
        // PlaceGroups, which looks for GroupeeBoardTile obstacles, and before
        // InitializeRandomTiles, which checks obstacle traps.
        Logger.Log("Building Game Grid: " + level.Width + " X " + level.Height);

        // This replaces the previous Grid. Its size comes from the level, and its square size
        // comes from Game.Instance.GridDimensions.
        mGrid = new Grid(level.Width, level.Height, Vector2.zero, Game.Instance.GridDimensions);

        InitializeParentObjects();

        CreateBoard(level, editor);

        PlaceFixedTiles(level);

        if(Game.Instance.CurrentLevel.DropItemManager != null)
        {
            Game.Instance.CurrentLevel.DropItemManager.SetInitialCounts();
        }
        PlaceObstacles(level);
        PlaceGroups(level);
        PlaceDeepTiles(level);
        InitializeRandomTiles(level, editor);
        mMatches.Clear();

        Active = true;
    }

    /// <summary>
    /// Places the designer-fixed tiles. Off-board cells, cells flagged Rand (filled later by
    /// InitializeRandomTiles) and cells with no tile type are skipped. Each placed tile keeps the
    /// boost from the level data, is created with rand false, and is set to Rest with its sprite
    /// drawn at once.
    /// </summary>
    private void PlaceFixedTiles(LevelData level)
    {
        for(int i = 0; i < mGrid.Size; i++)
        {
            if(!Grid.IsOnBoard(i))
                continue;

            if(level.Grid[i].Rand)
                continue;
            
            if(level.Grid[i].Tile == GameTileType.None)
                continue;

            GameTileType gameTyp = level.Grid[i].Tile;
            if(gameTyp == GameTileType.Cactus)
            {
                Logger.Log("Making Cacti");
            }

            // The level's own boost is used here, whereas random tiles get the default boost of
            // their type.
            GameTile t = CreateTileOnGrid(gameTyp, i, level.Grid[i].Boost, false);
            t.SetState(TileState.Rest);
            t.SetSprite();
        }
    }

    /// <summary>
    /// Normal and Empty mean no obstacle. Types that CreateObstacleOnGrid cannot build come back as
    /// null and are not added to the grid.
    /// </summary>
    private void PlaceObstacles(LevelData level)
    {
        for (int i = 0; i < level.Grid.Count; i++) {
            if (level.Grid[i].Board != BoardTileType.Normal && level.Grid[i].Board != BoardTileType.Empty) {
                ObstacleTile obstacle = CreateObstacleOnGrid(level.Grid[i], i);
                if (obstacle != null) {
                    Grid.AddObstacleTile(obstacle, i);
                }
            }
        }
    }

    /// <summary>
    /// Reads the Deep field of each cell. CreateDeepTileOnGrid builds only Sand and Clay, so any
    /// other value yields null and is skipped.
    /// </summary>
    private void PlaceDeepTiles(LevelData level)
    {
        for (int i = 0; i < level.Grid.Count; i++) {
            if (level.Grid[i].Deep != BoardTileType.Normal && level.Grid[i].Deep != BoardTileType.Empty) {
                ObstacleTile obstacle = CreateDeepTileOnGrid(level.Grid[i], i);
                if (obstacle != null) {
                    Grid.AddDeepTile(obstacle, i);
                }
            }
        }
    }

    /// <summary>
    /// indices holds every on-board cell flagged Rand, in grid order. matchable holds the subset
    /// covered by a trap obstacle, which is passed on as the trapped list for GetShuffledTilesList.
    /// </summary>
    private void InitializeRandomTiles(LevelData level, bool editor)
    {
        List<int> indices = new List<int>();
        List<int> matchable = new List<int>();

        for (int i = 0; i < level.Grid.Count; i++) {
            if (!Grid.IsOnBoard(i))
                continue;
            
            if (!level.Grid[i].Rand)
                continue;
            
            indices.Add(i);

            // This reads obstacles placed by PlaceObstacles, so it depends on BuildGrid running
            // that step first.
            ObstacleTile obstacle = Grid.GetObstacleTileAt(i);
            if (obstacle != null && obstacle.Trap) {
                matchable.Add(i);
            }
        }

        // In the editor each random cell gets a placeholder tile of type None. No types are
        // chosen, so the slow search below is skipped.
        if (editor) {
            for (int i = 0; i < indices.Count; i++) {
                GameTile t = CreateTileOnGrid(GameTileType.None, indices[i], BoostType.Normal, true);
                t.SetSprite();
            }
            return;
        }

        // A null result means no move shape could be forced onto the board, and then no random
        // tiles are created at all.
        List<GameTileType> tiles = GetShuffledTilesList(indices, matchable);

        if (tiles == null)
            return;

        // tiles[i] is paired with indices[i] by position. A None entry becomes a Block obstacle
        // with settings 1 instead of a game tile.
        for (int i = 0; i < indices.Count; i++) {
            if (tiles[i] != GameTileType.None) {
                CreateTileOnGrid(tiles[i], indices[i], Game.Instance.Tiles.GetDefaultBoost(tiles[i]), true);
            } else {
                CreateObstacleOnGrid(indices[i], BoardTileType.Block, 1);
            }
        }
    }

    /// <summary>
    /// Used by BoardEditor when loading, rebuilds a grid of the same type as the level or
    /// copies desired colors of series and tile matchable properties
    /// </summary>
    public void BuildNewGrid(long id, int width, int height)
    {
        // The LevelData holds width*height cells: Normal board, no tile, Rand true. Building it in
        // editor mode therefore gives every cell a None placeholder tile and draws no edges.
        List<GameTileData> tiles = new List<GameTileData>();

        for (int i = 0; i < width * height; i++) {
            GameTileData data = new GameTileData(BoardTileType.Normal, GameTileType.None, BoardTileType.Normal, BoostType.Normal, true, 0);
            tiles.Add(data);
        }

        LevelData level = new LevelData(id, string.Empty, 0, width, height, tiles, new List<ObjectiveData>(), new List<int>());

        // Editor mode also means InitializeRandomTiles skips the type search and CreateBoard skips
        // SetEdges.
        BuildGrid(level, true);
    }

    /// <summary>
    /// Centers the camera on the board, then shifts it vertically by the space left over, less the
    /// footer and the gap allowance.
    /// </summary>
    public void CenterCamera()
    {
        float height = CameraManager.Instance.OrthographicViewSize * 2;
        float board = GetBoardHeight();

        float space = height - board;
        float spaceHalf = space / 2f;

        float footer = Game.Instance.Tuning.Board.Footer * DialogManager.Instance.UIScale;
        float boardOffset = GameUtils.BoardGapPercent(3) * Globals.Level.BoardGaps;
        // Example: an orthographic size of 5 gives a view height of 10. A board 6 high leaves 4,
        // half of which is 2. With a footer of 0.5 at UI scale 1 and no board gaps, vert is 1.5,
        // and the camera goes to the board center plus (0, 1.5).
        float vert = spaceHalf - footer - boardOffset;

        Logger.Log("Center Camera - Screen Height: " + height + "   Board Height: " + board + "   VerticalOffset: " + vert, 1);

        CameraManager.Instance.MoveCameraTo("Game", GetBoardCenter() + new Vector2(0, vert));
    }

    /// <summary>
    /// Generates empty parent objects for Tiles.
    /// </summary>
    private void InitializeParentObjects()
    {
        //Check to see if already created?
        if (mGridParent == null)
        {
            // Each parent is reused if already cached. Otherwise it is looked up in the scene by
            // name, and only created when neither exists, so repeated builds do not pile up
            // duplicate parents.
            mGridParent = GameObject.Find("Grid");
            if (mGridParent == null) {
                mGridParent = new GameObject("Grid");
            }
        }

        if (mBoardParent == null)
        {
            mBoardParent = GameObject.Find("Board");
            if (mBoardParent == null) {
                mBoardParent = new GameObject("Board");
            }
        }
        if (mObstacleParent == null)
        {
            mObstacleParent = GameObject.Find("Obstacles");
            if (mObstacleParent == null) {
                mObstacleParent = new GameObject("Obstacles");
            }
        }

        if (mDeepParent == null)
        {
            mDeepParent = GameObject.Find("Deep");
            if (mDeepParent == null) {
                mDeepParent = new GameObject("Deep");
            }
        }

        // The tile, board and obstacle parents go to the "Game" scene, while the deep parent goes
        // to its own "Deep" scene.
        SceneManager.Instance.MoveToScene(mGridParent, "Game");
        SceneManager.Instance.MoveToScene(mBoardParent, "Game");
        SceneManager.Instance.MoveToScene(mObstacleParent, "Game");
        SceneManager.Instance.MoveToScene(mDeepParent, "Deep");
    }

    /// <summary>
    /// Generates actual objects at each grid location. The grid must already
    /// be laid out before calling
    /// </summary>
    public void CreateBoard(LevelData level, bool editor)
    {
        // A board tile is created for every index up to Grid.Size, including off-board cells, so
        // later index lookups such as SetColors always find one.
        for (int i = 0; i < Grid.Size; i++) {
            CreateBoardTile(level.Grid[i], i);
        }

        //This shouldn't be needed since there are no borders to show during editing, 
        //and the level editor does this when placing plates
        if (editor) {
            return;
        }

        // Edges are computed only for cells on the visible board, after all board tiles exist,
        // because SetEdges reads each neighbor's visibility.
        for (int i = 0; i < Grid.Size; i++) {
            if (Grid.IsOnVisibleBoard(i)) {
                SetEdges(i);
            }
        }
    }

    /// <summary>
    /// The level's tile groups (volcano, koi pond): their Groupee tiles learn their group, the level keeps the group.
    /// </summary>
    private void PlaceGroups(LevelData level)
    {
        // A level with no group list places nothing and skips the group visuals.
        if (level.Groups == null)
            return;

        for (int i = 0; i < level.Groups.Count; i++) {
            TileGroupData group = level.Groups[i];
            for (int j = 0; j < group.Indices.Count; j++) {
                GroupeeBoardTile groupee = Grid.GetObstacleTileAt(group.Indices[j]) as GroupeeBoardTile;
                if (groupee != null) {
                    // Each groupee receives three strings: the group type, the source index, and
                    // whether this cell is the source. Example: a group with source 12 and indices
                    // [12, 13] gives cell 12 "True" and cell 13 "False". Cells without a
                    // GroupeeBoardTile obstacle are passed over.
                    groupee.SetSettings(new string[] { group.Type.ToString(), group.SourceIndex.ToString(), (group.Indices[j] == group.SourceIndex).ToString() });
                    groupee.SetSprite();
                }
            }
            Game.Instance.CurrentLevel.AddGroup(group);
        }
        // Visuals are built only after every group is registered with the level, because
        // InitializeGroupVisuals fetches each group back by its SourceIndex.
        InitializeGroupVisuals(level.Groups);
    }

    /// <summary>
    /// Relies on PlaceGroups having called CurrentLevel.AddGroup for every entry. GetGroup is
    /// looked up by SourceIndex, and its result is used without a null check.
    /// </summary>
    private void InitializeGroupVisuals(List<TileGroupData> groups)
    {
        if (groups == null)
            return;

        Logger.Log("Initializing Groups --- Count = " + groups.Count, 1);
        for(int i = 0; i < groups.Count; i++)
        {
            Logger.Log("Initialize Group " + groups[i].Type, 1);
            Game.Instance.CurrentLevel.GetGroup(groups[i].SourceIndex).BuildVisuals();
        }
    }

    /// <summary>
    /// Sends the board tile a 3x3 visibility map of its own cell and its neighbors, which the tile
    /// uses to draw its border.
    /// </summary>
    private void SetEdges(int index)
    {
        BoardTile t = Grid.GetBoardTileAt(index);

        bool[] neighbors = new bool[9];

        for (int i = -1; i < 2; i++) {
            for (int j = -1; j < 2; j++) {
                int relative = Grid.GetIndexRelativeTo(index, new Direction(i, j));
                // The slot is (i + 1) * 3 + (j + 1), where i is the direction's first component.
                // So (-1, -1) goes to slot 0, (0, 0), the cell itself, to slot 4, and (1, 1) to
                // slot 8.
                neighbors[(i + 1) * 3 + (j + 1)] = Grid.IsOnVisibleBoard(relative);
            }
        }

        t.SetEdges(neighbors);
    }

    /// <summary>
    /// Picks a type for each matchable cell so that no match exists at the start. It then makes
    /// sure at least one move is possible. Candidate types are staged with PlaceSpiritType so
    /// GridEvaluator can test them before real tiles exist, and the staging is cleared at the end.
    /// The result lines up with the Wild-filtered index list. It returns null when no move shape
    /// can be found.
    /// </summary>
    public List<GameTileType> GetShuffledTilesList(List<int> matchableIndices, List<int> trappedIndices)
    {
        // Make sure there are no Wilds already active--this can happen since double wilds in the
        // collection form of cascade panic will wind up in the grid at this point

        List<int> matchableIndicesFilteredOfAllExceptColors = null;
        // Without a grid the list is used unfiltered.
        if(mGrid != null)
        {
            matchableIndicesFilteredOfAllExceptColors = mGrid.FilterOutTileTypes(matchableIndices, GameTileType.Wild);
        }
        else
        {
            matchableIndicesFilteredOfAllExceptColors = matchableIndices;
        }

        List<GameTileType> newTypes = new List<GameTileType>();

        //Get the available tiles in the level
        List<GameTileType> availableTiles = CascadeUtil.GetAvailableTileTypesForCurrentLevel();
        //And remove any non-matchable tile types
        for(int i = availableTiles.Count - 1; i >=0; i--)
        {
            // Only color types stay. Walking backwards lets RemoveAt run without skipping the next
            // entry.
            if(!Game.Instance.Tiles.IsColor(availableTiles[i]))
            {
                availableTiles.RemoveAt(i);
            }
        }

        // None goes last as a marker. Every RandomizeTypeList call below stops short of the end,
        // so None stays at the back of the list.
        availableTiles.Add(GameTileType.None);

        // A pool with one new type per cell. Each pick draws from it at random and then removes
        // the entry, so the overall mix of types follows what CascadeUtil produced.
        List<GameTileType> shuffledTiles = CascadeUtil.SelectNewTileTypes(matchableIndicesFilteredOfAllExceptColors.Count, false);
        for (int i = 0; i < matchableIndicesFilteredOfAllExceptColors.Count; i++)
        {
            bool trap = trappedIndices.Contains(matchableIndicesFilteredOfAllExceptColors[i]);

            // Example: with a pool of [A, B, C], a roll of 1 stages B at the cell. If no fallback
            // is needed, B is then removed, leaving [A, C] for the next cell.
            int type = UnityEngine.Random.Range(0, shuffledTiles.Count);
            newTypes.Add(shuffledTiles[type]);
            mGrid.PlaceSpiritType(newTypes[i], matchableIndicesFilteredOfAllExceptColors[i]);
            int tries = 0;
            // A trapped cell is given up to 15 re-rolls. This happens only while it holds a
            // non-color that would form a match there.
            while (trap
                && !Game.Instance.Tiles.IsColor(newTypes[i])
                && GridEvaluator.Evaluate(matchableIndicesFilteredOfAllExceptColors[i]) > 0
                && tries < 15) {
                tries++;
                Logger.Log("Found Match placing index " + matchableIndicesFilteredOfAllExceptColors[i] + " as " + newTypes[i] + " on try " + tries);
                type = UnityEngine.Random.Range(0, shuffledTiles.Count);
                newTypes[i] = shuffledTiles[type];
                mGrid.PlaceSpiritType(newTypes[i], matchableIndicesFilteredOfAllExceptColors[i]);
            }
            // Fallback when the pick still makes a match, or leaves a trapped cell without a
            // color. The color list is shuffled and walked from the front until the cell evaluates
            // to no match.
            if (GridEvaluator.Evaluate(matchableIndicesFilteredOfAllExceptColors[i]) > 0 || ((trap && !Game.Instance.Tiles.IsColor(newTypes[i])))) {
                RandomizeTypeList(ref availableTiles, 0, availableTiles.Count - 2);
                type = 0;
                newTypes[i] = availableTiles[type];
                mGrid.PlaceSpiritType(newTypes[i], matchableIndicesFilteredOfAllExceptColors[i]);

                // Each step moves type one position further. On a trapped cell, non-color entries
                // other than None are passed over without being staged, so the last staged type
                // stays in place for the next evaluation.
                while (GridEvaluator.Evaluate(matchableIndicesFilteredOfAllExceptColors[i]) > 0) {
                    type++;
                    newTypes[i] = availableTiles[type];
                    if (trap && !Game.Instance.Tiles.IsColor(availableTiles[type]) && availableTiles[type] != GameTileType.None) {
                        continue;
                    }
                    mGrid.PlaceSpiritType(newTypes[i], matchableIndicesFilteredOfAllExceptColors[i]);
                }
            }

            // After a fallback, type holds a position in availableTiles, and the pool entry at
            // that same position is the one removed.
            if (shuffledTiles.Count > type) {
                shuffledTiles.RemoveAt(type);
            }
        }

        //At the end of this loop the last FEW tiles evaluated of the board MIGHT have been place correctly
        //since we started evaluating around these tiles, those around the end MIGHT have been missed simply because they
        //could not cause conflicts... but they could make possible matches at the end.
        //If they were not caught by the above,  they could potentially appear as the last possible match whiich would then initiate a shuffle when a player made that match.
        //So, we'll cross our fingers that for those few tiles, everything was okay, and that no matches were created in the wierdness that is the border.

        //Next, lets make sure there's a match on the board
        if (!GridEvaluator.EvaluateAllPossibleMoves(true)) {
            // Runs only when no possible move exists after all types are chosen. FindAShape
            // searches the unfiltered list, and an empty result makes the whole method return
            // null.
            Logger.Log("Verify there's a possible match, or place one", 1);

            // if there's no match found, we may be in a checkerboard position, to fix this,
            // arbitrarily pick a shape on the board for a match
            List<int> shape = FindAShape(matchableIndices, trappedIndices);

            if (shape.Count == 0) {
                return null;
            }

            // The first three cells of the shape are painted one shuffled color at a time.
            // Painting moves on to the next color only while the current color already forms a
            // match at one of those cells.
            RandomizeTypeList(ref availableTiles, 0, availableTiles.Count - 2);
            bool matched = false;
            // The last slot, None, is never tried.
            for (int i = 0; i < availableTiles.Count - 1; i++) {
                matched = false;
                for (int j = 0; j < 3; j++) {
                    // if the tile type is wild, let the wild punch though
                    if (mGrid.GetGameTileAt(shape[j])!= null && mGrid.GetGameTileAt(shape[j]).Type == GameTileType.Wild) {
                        continue;
                    }

                    // place a new tile type in the position
                    mGrid.PlaceSpiritType(availableTiles[i], shape[j]);
                    // The color is copied into newTypes wherever the shape cell also appears in
                    // the filtered list, so the painted cell is the one actually created.
                    for (int k = 0; k < matchableIndicesFilteredOfAllExceptColors.Count; k++) {
                        if (matchableIndicesFilteredOfAllExceptColors[k] == shape[j]) {
                            newTypes[k] = availableTiles[i];
                        }
                    }

                    // Cells already holding a Wild are skipped. Evaluate still runs on the current
                    // cell, so the staged grid decides whether a match was formed.
                    if (GridEvaluator.Evaluate(shape[j]) > 0) {
                        matched = true;
                    }

                    // if there was a match, we don't want to override that tile later, so we break out
                    // if the match was not made at this location, keep the change and repeat on the next location
                    if (matched) {
                        break;
                    }
                }
                
                // if we found a match, stop. If not, try another tile. If we tried all, stop
                if (!matched) {
                    // Stops as soon as a color paints all three cells without forming an immediate
                    // match.
                    break;
                }
            }

            // If we didn't find a match, we can arbitrarily try on the same segment
            // we're still guaranteed there's a match
            for (int i = 0; i < availableTiles.Count - 1; i++) {
                // The fourth cell is tried with each color, stopping at the first that Evaluate
                // reports as forming a match there. Its type is not written into newTypes.
                mGrid.PlaceSpiritType(availableTiles[i], shape[3]);
                if (GridEvaluator.Evaluate(shape[3]) > 0) {
                    break;
                }
            }

            // there's no need to store these droplets in the original list, they are part of the
            // segment found
        }

        // The staged types are cleared on every path that reaches the return. The caller creates
        // the real tiles from newTypes afterwards.
        mGrid.ClearSpiritGrid();

        return newTypes;
    }

    /// <summary>
    /// Looks for the first cell in the given list that starts a move shape. Only Direction(2) and
    /// Direction(3) are tried, and the first shape found ends the search.
    /// </summary>
    public List<int> FindAShape(List<int> matchableIndices, List<int> trapped)
    {
        List<int> indices = new List<int>();
        for (int i = 0; i < matchableIndices.Count; i++) {
            for (int j = 2; j < 4; j++) {
                indices = FindMatchShape(matchableIndices[i], new Direction(j), trapped);
                if (indices.Count > 0) {
                    break;
                }
            }

            if (indices.Count > 0) {
                break;
            }
        }

        // With no shape anywhere, the staged types are cleared and the goals are told no matches
        // are left. The empty list goes back to the caller, and GetShuffledTilesList turns it into
        // null.
        if (indices.Count == 0) {
            Logger.Log("No match shapes found.", 1);
            Globals.Grid.ClearSpiritGrid();
            Game.Instance.CurrentLevel.Goals.NoMatchesLeft();
        }
        else {
            // print the segment found, so we can tell which array index was a good path
            StringBuilder sb = new StringBuilder();
            sb.Append("Shape found using indices: ");
            for (int i = 0; i < indices.Count; i++) {
                sb.Append(" " + indices[i] + ",");
            }
            Logger.Log(sb.ToString(), 1);
        }

        return indices;
    }

    /// <summary>
    /// Returns true once any bonus tile on the grid has a neighbor that passes NullOrLockedFilter.
    /// That filter can quick-release the player's active tile as a side effect.
    /// </summary>
    public bool CheckForSwappableBonusTiles()
    {
        for (int i = 0; i < Globals.Grid.Size; i++) {
            if (Game.Instance.Tiles.IsBonusTile(Globals.Grid.GetGameTileTypeAt(i))) {

                // The filter also keeps cells under Block, Virus, Net or FireFly obstacles and
                // Clay deep tiles, so such neighbors count as free here.
                List<int> freeAdjacents = NullOrLockedFilter(Globals.Grid.GetIndicesAdjacent(i));

                if (freeAdjacents.Count > 0) {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Checks whether three cells in a line from i1 along dir, i1, i2 = i1+dir and i3 = i2+dir, are
    /// all color or Wild. If so, it looks for a neighbor that could be swapped in. It returns four
    /// indices: the first three are meant to share one color, and the last is the line cell that a
    /// single swap would fill.
    /// </summary>
    public List<int> FindMatchShape(int i1, Direction dir, List<int> trapped)
    {
        List<int> indices = new List<int>();

        // A zero direction would make all three indices the same cell, so it yields no shape.
        if (dir.x == 0 && dir.y == 0) {
            return indices;
        }

        GameTileType t1 = Globals.Grid.GetTypeForGridEvaluator(i1);
        if (!Game.Instance.Tiles.IsColor(t1) && t1 != GameTileType.Wild) {
            return indices;
        }
        // GetTypeForGridEvaluator is used for all three cells, so types staged by
        // GetShuffledTilesList count here as well.
        int i2 = Globals.Grid.GetIndexRelativeTo(i1, dir);

        GameTileType t2 = Globals.Grid.GetTypeForGridEvaluator(i2);
        if (!Game.Instance.Tiles.IsColor(t2) && t2 != GameTileType.Wild) {
            return indices;
        }

        int i3 = Globals.Grid.GetIndexRelativeTo(i2, dir);
        GameTileType t3 = Globals.Grid.GetTypeForGridEvaluator(i3);
        if (!Game.Instance.Tiles.IsColor(t3) && t3 != GameTileType.Wild) {
            return indices;
        }

        // nomatch test
        // check to see if it's a match shape by using the same 2 colors
        // with the 3rd flipped, then swap it. this way only 1 move is NEEDED
        // to make a match
        // checks: 
        // yx
        // xxy
        // and none
        // xxx
        // then swap the left most x with one of the above
        // doing it this way, we can look at a 3x4 grid, 
        // Each square must have 2 checks, 2*12=24 checks per possible match
        // if the nomatch test is true, any pattern will work

        if (!trapped.Contains(i3)) {
            List<int> adjacent = Globals.Grid.GetIndicesAdjacent(i3);
            for (int r = 0; r < adjacent.Count; r++) {
                if (trapped.Contains(adjacent[r])) {
                    continue;
                }

                if (adjacent[r] == i2) {
                    continue;
                }

                GameTileType type = Globals.Grid.GetTypeForGridEvaluator(adjacent[r]);
                if (!Game.Instance.Tiles.IsColor(type) && type != GameTileType.Wild) {
                    continue;
                }
                indices.Add(i1);
                indices.Add(i2);
                indices.Add(adjacent[r]);
                indices.Add(i3);
                return indices;
            }
        }
        // Second try: a free neighbor of the middle cell, other than i1 and i3. It returns [i1,
        // neighbor, i3, i2], so the gap to fill is the middle of the line.
        if (!trapped.Contains(i2)) {
            List<int> adjacent = Globals.Grid.GetIndicesAdjacent(i2);
            for (int r = 0; r < adjacent.Count; r++) {
                if (trapped.Contains(adjacent[r])) {
                    continue;
                }

                if (adjacent[r] == i1 || adjacent[r] == i3) {
                    continue;
                }

                GameTileType type = Globals.Grid.GetTypeForGridEvaluator(adjacent[r]);
                if (!Game.Instance.Tiles.IsColor(type) && type != GameTileType.Wild) {
                    continue;
                }
                indices.Add(i1);
                indices.Add(adjacent[r]);
                indices.Add(i3);
                indices.Add(i2);
                return indices;
            }
        }
        // Third try: a free neighbor of i1, other than i2, returning [neighbor, i2, i3, i1].
        // Trapped cells are never used as either the gap or the swap partner.
        if (!trapped.Contains(i1)) {
            List<int> adjacent = Globals.Grid.GetIndicesAdjacent(i1);
            for (int r = 0; r < adjacent.Count; r++) {
                if (trapped.Contains(adjacent[r])) {
                    continue;
                }

                if (adjacent[r] == i2) {
                    continue;
                }

                GameTileType type = Globals.Grid.GetTypeForGridEvaluator(adjacent[r]);
                if (!Game.Instance.Tiles.IsColor(type) && type != GameTileType.Wild) {
                    continue;
                }
                indices.Add(adjacent[r]);
                indices.Add(i2);
                indices.Add(i3);
                indices.Add(i1);
                return indices;
            }
        }
        // No usable neighbor at any of the three cells gives an empty list.
        return indices;
    }

    /// <summary>
    /// Randomizes start..end
    /// </summary>
    private void RandomizeTypeList(ref List<GameTileType> types, int start, int end)
    {
        // Swaps each position i with a random position from i to end-1, because Random.Range with
        // ints excludes its maximum. Entries from end onward never move. Example: for [A, B, C,
        // None] with start 0 and end 2, only A and B can trade places.
        for (int i = start; i < end; i++) {
            int r = UnityEngine.Random.Range(i, end);
            GameTileType temp = types[i];
            types[i] = types[r];
            types[r] = temp;
        }
    }

    /// <summary>
    /// Creates a game tile and places it on the grid
    /// </summary>
    public void CreateBoardTile(GameTileData data, int index)
    {
        // The prefab is parented without keeping its world position, and the world position is set
        // afterwards, so it ends up on the grid cell regardless of where the parent is.
        GameObject obj = ResourceManager.Create("BoardTile");
        obj.transform.SetParent(mBoardParent.transform, false);
        obj.transform.position = Grid.GetPositionOf(index);
        obj.transform.localScale = Game.Instance.GridDimensions;

        BoardTile tile = obj.GetComponent<BoardTile>();
        tile.Initialize(data);
        tile.Index = index;
        // Board tiles use their grid index as both Index and id, unlike game tiles, which draw
        // their id from mTileIdCounter.
        tile.id = index;
        tile.SetColors(BoardBaseColor, BoardAltColor, BoardHighlightColor);
        Grid.AddBoardTile(tile, index);
    }

    /// <summary>
    /// Add GameObject and place on grid.
    /// </summary>
    public ObstacleTile CreateDeepTileOnGrid(int index, BoardTileType type, int settings)
    {
        // Builds data that sets only the deep type and its settings value. The board and tile
        // fields stay Normal and None.
        GameTileData data = new GameTileData(BoardTileType.Normal, GameTileType.None, type, BoostType.Normal, false, 0, settings);

        return CreateDeepTileOnGrid(data, index);
    }

    /// <summary>
    /// Add GameObject and place on grid.
    /// </summary>
    public ObstacleTile CreateDeepTileOnGrid(GameTileData data, int index)
    {
        ObstacleTile tile = null;
        GameObject obj = null;

        // Only Sand and Clay are built. For any other deep type obj stays null, and the method
        // returns null before touching it.
        switch (data.Deep) {
            case BoardTileType.Sand:
                obj = ResourceManager.Create("SandDeepTile");
                tile = obj.GetComponent<SandDeepTile>();
                break;
            case BoardTileType.Clay:
                obj = ResourceManager.Create("ClayDeepTile");
                tile = obj.GetComponent<ClayDeepTile>();
                break;
        }

        if (tile == null) {
            return null;
        }

        obj.transform.position = Grid.GetPositionOf(index);
        // The position is set first and the parent is attached keeping world position, so the tile
        // stays on its cell. Index and id are assigned before Initialize runs.
        obj.transform.SetParent(mDeepParent.transform, true);
        obj.transform.localScale = new Vector3(Game.Instance.InnerGridDimensions.x, Game.Instance.InnerGridDimensions.y, 1f);
        obj.transform.eulerAngles = Vector3.zero;
        tile.Index = index;
        tile.id = index;
        tile.Initialize(data);

        Grid.PlaceDeepTile(tile, index);

        return tile;
    }

    /// <summary>
    /// Add GameObject and place on grid.
    /// </summary>
    public ObstacleTile CreateObstacleOnGrid(int index, BoardTileType type, int settings = 0)
    {
        // Builds data that sets only the board obstacle type. The settings value is passed through
        // as given.
        GameTileData data = new GameTileData(type, GameTileType.None, BoardTileType.Normal, BoostType.Normal, false, settings, 0);

        return CreateObstacleOnGrid(data, index);
    }

    /// <summary>
    /// Add GameObject and place on grid.
    /// </summary>
    public ObstacleTile CreateObstacleOnGrid(GameTileData data, int index)
    {
        ObstacleTile tile = null;
        GameObject obj = null;

        // Types without a case here create no object and return null. LetterLock uses the same
        // rock prefab and component as Block.
        switch (data.Board) {
            case BoardTileType.Block:
                obj = ResourceManager.Create("RockTile");
                tile = obj.GetComponent<RockTile>();
                break;
            case BoardTileType.Consumer:
                obj = ResourceManager.Create("ConsumerObstacle");
                tile = obj.GetComponent<ConsumerObstacle>();
                break;
            case BoardTileType.Enemy:
                obj = ResourceManager.Create("EnemyObstacle");
                break;
            case BoardTileType.Generator:
                obj = ResourceManager.Create("GeneratorObstacle");
                tile = obj.GetComponent<GeneratorObstacle>();
                break;
            case BoardTileType.Groupee:
                obj = ResourceManager.Create("GroupeeTile");
                tile = obj.GetComponent<GroupeeBoardTile>();
                break;
            case BoardTileType.LetterLock:
                obj = ResourceManager.Create("RockTile");
                tile = obj.GetComponent<RockTile>();
                break;
            case BoardTileType.Frozen:
                obj = ResourceManager.Create("FrozenObstacle");
                tile = obj.GetComponent<FrozenObstacle>();
                break;
            case BoardTileType.Net:
                obj = ResourceManager.Create("NetObstacle");
                tile = obj.GetComponent<NetObstacle>();
                break;
            case BoardTileType.Virus:
                obj = ResourceManager.Create("ThornsObstacle");
                tile = obj.GetComponent<ThornsObstacle>();
                break;
            case BoardTileType.Slick:
                obj = ResourceManager.Create("SlickObstacle");
                tile = obj.GetComponent<SlickObstacle>();
                break;
            case BoardTileType.FireFly:
                obj = ResourceManager.Create("FireFlyObstacle");
                tile = obj.GetComponent<FireFlyObstacle>();
                break;
            case BoardTileType.Dispenser:
                obj = ResourceManager.Create("DispenserObstacle");
                tile = obj.GetComponent<DispenserObstacle>();
                break;
        }

        // Only a matched case that also yields a component gets past this check.
        if (tile == null) {
            return null;
        }

        obj.transform.position = Grid.GetPositionOf(index);
        obj.transform.SetParent(mObstacleParent.transform, true);
        obj.transform.localScale = new Vector3(Game.Instance.InnerGridDimensions.x, Game.Instance.InnerGridDimensions.y, 1f);
        obj.transform.eulerAngles = Vector3.zero;
        tile.Index = index;
        tile.id = index;
        tile.Initialize(data);

        Grid.PlaceObstacleTile(tile, index);

        return tile;
    }

    /// <summary>
    /// Creates a game tile and places it on the grid
    /// </summary>
    public GameTile CreateTileOnGrid(GameTileType t, int i, BoostType boost = BoostType.Normal, bool rand = false)
    {
        // CreateTile also stores the tile in the grid when the index is on the board. Arm is then
        // called on it.
        GameTile tile = CreateTile(t, mGrid.GetPositionOf(i), i, boost, rand);
        tile.Arm();

        return tile;
    }

    /// <summary>
    /// Creates a game tile and does not place on the grid
    /// </summary>
    public GameTile CreateTileAbove(GameTileType t, Vector3 pos)
    {
        // Index -1 keeps the tile out of the grid, because CreateTile adds to the grid only
        // indices that IsOnBoard accepts. The tile is still parented under the grid parent, which
        // is why DestroyBoardPieces also sweeps that parent's children.
        return CreateTile(t, pos, -1, Game.Instance.Tiles.GetDefaultBoost(t), false);
    }

    /// <summary>
    /// Creates a Tile Game Object, initializes it and returns a handle to it
    /// </summary>
    private GameTile CreateTile(GameTileType type, Vector3 pos, int index, BoostType boost, bool rand)
    {
        // Shared builder for tiles on and off the grid. It parents the object, attaches the
        // behavior for the type, initializes it, hooks up any trap, assigns a letter and updates
        // the clear-all goal. The tile enters the grid only for an on-board index.
        GameObject obj = ResourceManager.Create("GameTile");

        obj.transform.position = pos;
        // Keeping the world position means pos is honored for tiles placed above the board.
        obj.transform.SetParent(mGridParent.transform, true);
        obj.transform.localScale = new Vector3(Game.Instance.InnerGridDimensions.x, Game.Instance.InnerGridDimensions.y, 1f);
        obj.transform.eulerAngles = Vector3.zero;

        //Create the type of tile we want and add the matching game tile component
        GameTile gt = AttachGameTileComponent(obj, type);

        // The board tile type at the index goes into the tile's data. Normal is used when there is
        // no board tile, as for the -1 index of CreateTileAbove.
        BoardTile board = Grid.GetBoardTileAt(index);

        // A live tile's data never carries a deep type, whatever the cell holds.
        GameTileData data = new GameTileData(board == null ? BoardTileType.Normal : board.Type, type, BoardTileType.Normal, boost, rand, string.Empty, false);
        gt.Initialize(data);
        // The id is taken before the counter is incremented further down, so the first tile after
        // a reset gets 0.
        gt.id = mTileIdCounter;

        gt.DefaultColor();

        // A trap obstacle that still has health takes hold of the new tile. A trap with no health
        // left is ignored.
        ObstacleTile o = Grid.GetObstacleTileAt(index);
        if (o != null && o.Trap && o.Health > 0) {
            o.SetTrap(gt);
        }

        gt.Boost = boost;
        // Without a letter manager, letter-boosted tiles fall back to letter A. All other boosts
        // clear the letter.
        if (boost == BoostType.Letter) {
            if (Globals.Level.LetterManager == null) {
                gt.SetLetter(LetterType.A);
            }
            else {
                Globals.Level.LetterManager.AssignLetterToTile(gt, DistributionListType.Color);
            }
        }
        else {
            gt.SetLetter(LetterType.None);
        }

        // Runs for every tile created, including placeholders and tiles above the board.
        Globals.Level.Goals.ChangeClearAllTarget(GameUtils.GetObjectiveTypeFromGameTile(gt.Type));

        mTileIdCounter++;

        // Tiles for indices that are not on the board are never added to the grid.
        if (Grid.IsOnBoard(index)) {
            //We get an NRE later if you tell the Grid to make a nonexistant index active, yo
            Grid.AddTile(gt, index);
        }

        // The type is written again after Initialize and the goal bookkeeping, so it ends up being
        // the requested type.
        gt.Type = type;

        return gt;
    }

    /// <summary>
    /// Attaches the proper script to a new Game Tile
    /// </summary>
    private GameTile AttachGameTileComponent(GameObject obj, GameTileType type)
    {
        GameTile newTile = null;

        // Water, Wild and Cactus get their own subclasses, and every other type gets the base
        // GameTile. ProcessWildMatch depends on this when it casts Wild tiles to WildCardTile.
        switch (type) {
            case GameTileType.Water:
                newTile = obj.AddComponent<WaterGameTile>();
                break;
            case GameTileType.Wild:
                newTile = obj.AddComponent<WildCardTile>();
                break;
            case GameTileType.Cactus:
                newTile = obj.AddComponent<CactusTile>();
                break;
            default:
                newTile = obj.AddComponent<GameTile>();
                break;
        }

        return newTile;
    }

    /// <summary>
    /// Find a tile that should be destroyed and destroy its game object
    /// </summary>
    public void DestroyTileObject(GameTile gt, int indexClear, bool collect = true)
    {
        // Null tiles and tiles whose object is already gone are ignored, so calling this twice on
        // one tile is harmless.
        if (gt == null || gt.gameObject == null) {
            return;
        }

        if(Game.Instance.CurrentLevel.DropItemManager != null)
        {
            Game.Instance.CurrentLevel.DropItemManager.RemoveTile(gt);
        }

        int index = gt.Index;

        // Collection credits any letter, the tile, its color and consumption to the level. Pass
        // collect false to remove a tile without any reward.
        if (collect) {
            if (gt.Letter != LetterType.None) {
                Game.Instance.CurrentLevel.CollectLetter(gt);
            }
            Game.Instance.CollectTile(gt);
            Game.Instance.CurrentLevel.CollectColor(gt.Type);
            Game.Instance.CurrentLevel.ConsumeTile(gt);
        }

        // The tile is lifted from the grid by its own Index. Tiles made by CreateTileAbove carry
        // -1 and skip this.
        if (index > -1) {
            Grid.LiftTile(gt.Index);
        }
        // Objects go back through ResourceManager.Destroy, matching the ResourceManager.Create
        // that built them.
        ResourceManager.Destroy(gt.gameObject);
        gt.Terminate();
    }
    /// <summary>
    /// Destroys, but doesn't collect
    /// </summary>
    public void DestroyTileOnTerminate(GameTile gt)
    {
        // Unlike DestroyTileObject, this neither collects nor lifts the tile from the grid.
        // DestroyBoardPieces clears the grid wholesale afterwards.
        if (gt != null && gt.gameObject != null) {
            ResourceManager.Destroy(gt.gameObject);
            gt.Terminate();
        }
    }

    /// <summary>
    /// Kills the obstacle.
    /// </summary>
    public void DestroyObstacle(ObstacleTile obstacle)
    {
        if (obstacle == null || obstacle.gameObject == null) {
            return;
        }

        // The grid slot is cleared before the object goes away.
        Grid.ClearObstacleTile(obstacle.Index);
        ResourceManager.Destroy(obstacle.gameObject);
        obstacle.Terminate();
    }

    /// <summary>
    /// Kills the deep tile.
    /// </summary>
    public void DestroyDeepTile(ObstacleTile deep)
    {
        if (deep == null || deep.gameObject == null) {
            return;
        }

        // Same order as DestroyObstacle, applied to the deep layer.
        Grid.ClearDeepTile(deep.Index);
        ResourceManager.Destroy(deep.gameObject);
        deep.Terminate();
    }

    #region PLAYER TUP LOGIC

    /// <summary>
    /// Runs when the swap animation of two boost tiles ends. It commits the swap in the grid,
    /// counts it, and marks both boosts used. It then hands off to the first combo handler that
    /// fits: a LineClear type, then a ColorPurge boost, then a Bomb boost, then two arrows.
    /// </summary>
    private void HandleComboSwap(GameTile t1, int index1, GameTile t2, int index2, bool force)
    {
        Signal.Send(SigType.Swap, index1, index2);
        t1.Unlock();
        t2.Unlock();
        // The grid is updated only now, after the animation, so it matches where the tiles are
        // drawn.
        Grid.Swap(index1, index2);

        // A forced swap also resolves the board at once, through ProcessMatches or a cascade,
        // before the combo runs.
        if (force) {
            bool match = GridEvaluator.EvaluateGrid(index1, index2);
            if (match) {
                ProcessMatches();
            }
            else {
                CascadeUtil.CascadeTiles();
            }
        }

        t1.CountSwap();
        t2.CountSwap();
        t1.BoostUsed = true;
        t2.BoostUsed = true;

        if (t1.Type == GameTileType.LineClear || t2.Type == GameTileType.LineClear) {
            HandleNeutralLineClearCombos(t1, t2, index2);
        }
        else if (t1.Boost == BoostType.ColorPurge || t2.Boost == BoostType.ColorPurge) {
            HandleColorPurgeCombos(t1, t2, index2);
        }
        else if (t1.Boost == BoostType.Bomb || t2.Boost == BoostType.Bomb) {
            HandleBombCombos(t1, t2, index2);
        }
        else if ((t1.Boost == BoostType.Horz || t1.Boost == BoostType.Vert)
            && (t2.Boost == BoostType.Horz || t2.Boost == BoostType.Vert)) {
            HandleColorRowClearCombo(t1, t2, index2);
        }
        else {
            // No handler fits, so the tiles animate back and their boosts are marked unused again.
            // The early return skips the Move signal. EndReturnSwap then swaps the grid back and
            // lowers SwapsInProgress.
            ActionGroup group = Game.Instance.TileActions.CreateGroup("Return Swap" + index1 + "_" + index2);
            ActionSet set = group.AddActionSet();

            Logger.Log("Error: HandleComboSwap was called on two tiles that were not combos!", 2);
            t1.BoostUsed = false;
            t2.BoostUsed = false;
            ActionGetters.GetReturnSwapActions(t1, t2, set);
            group.SetCallback(() => { EndReturnSwap(t1, index1, t2, index2); });
            group.Play();
            return;
        }

        // Reached only after one of the combo handlers has started, and reports the move as
        // successful.
        Signal.Send(SigType.Move, new Move(t1.Type, t2.Type, index1, index2, true));
    }

    /// <summary>
    /// One of the two tiles is a LineClear type. The partner decides the effect: another line
    /// clear, a purge, a bomb or an arrow. Each effect group is either registered as a chain or
    /// given a callback that starts one, and the group is played at the end.
    /// </summary>
    private void HandleNeutralLineClearCombos(GameTile t1, GameTile t2, int center)
    {
        GameTile line = t1.Type == GameTileType.LineClear ? t1 : t2;
        GameTile other = t1.Type == GameTileType.LineClear ? t2 : t1;

        // combos already have boostused set

        ActionGroup group = Game.Instance.TileActions.CreateGroup("NeutralLineClearCombos");

        // In the chain-registered branches, the cascade waits for
        // RegisterActiveChainActionCallback to see ActiveChains reach zero.
        if (other.Type == GameTileType.LineClear) {
            // NEUTRAL ROW AND COL

            List<int> boosted = ActionGetters.GetDoubleLineClearActions(line.Index, other.Index, group);

            ActionGetters.GetChainReactionActions(1, boosted);

            RegisterActiveChainActionCallback(group);
        }
        else if (other.Boost == BoostType.ColorPurge) {
            // PURGE AND LINE CLEAR COMBO
            Game.Instance.CurrentLevel.Lock();

            // The level is locked while the purge plays. Once the group finishes, the level is
            // resumed and the chain reaction gets a fresh registered group, unless the level has
            // stopped in the meantime.
            List<int> boosted = ActionGetters.GetPurgeLineClearActions(other, line, center, group);

            group.SetCallback(() => {
                // A stopped level ends here, so no chain starts and the level is not resumed.
                if (Game.Instance.CurrentLevel != null && Game.Instance.CurrentLevel.LevelState == "Stopped") {
                    return;
                }

                Game.Instance.CurrentLevel.Resume(true, false);
                ActionGroup newgroup = Game.Instance.TileActions.CreateGroup("Chain group");
                ActionGetters.GetChainReactionActions(1, boosted);

                RegisterActiveChainActionCallback(newgroup);
                newgroup.Play();
            });
        }
        else if (other.Boost == BoostType.Bomb || other.Boost == BoostType.Bomb) {
            // BOMB AND LINE CLEAR COMBO

            List<int> boosted = ActionGetters.GetBombLineClearActions(line.Index, other.Index, group);
            ActionGetters.GetChainReactionActions(1, boosted);

            RegisterActiveChainActionCallback(group);
        }
        else if (other.Boost == BoostType.Horz || other.Boost == BoostType.Vert) {
            // ARROW AND LINE CLEAR COMBO

            List<int> boosted = ActionGetters.GetLineClearColorLineClearActions(line.Index, other.Index, t1.Index, group);
            ActionGetters.GetChainReactionActions(1, boosted);

            RegisterActiveChainActionCallback(group);
        }

        group.Play();
    }

    /// <summary>
    /// One tile carries ColorPurge. The partner's boost picks a double purge, a purge with a bomb,
    /// or a purge with an arrow, and the group is played at the end.
    /// </summary>
    private void HandleColorPurgeCombos(GameTile t1, GameTile t2, int center)
    {
        GameTile purge = t1.Boost == BoostType.ColorPurge ? t1 : t2;
        GameTile other = t1.Boost == BoostType.ColorPurge ? t2 : t1;

        // combos already have boostused set

        ActionGroup group = Game.Instance.TileActions.CreateGroup("PurgeCombos");

        if (other.Boost == BoostType.ColorPurge) {
            // DOUBLE PURGE

            Game.Instance.CurrentLevel.Lock();

            ActionGetters.StartDoublePurgeActions(purge, other, center, group);
        }
        else if (other.Boost == BoostType.Bomb) {
            // BOMB AND COLOR PURGE

            Game.Instance.CurrentLevel.Lock();

            // As in the purge and line clear branch, the chain reaction is deferred to a new
            // registered group that starts only after this group's callback resumes the level.
            List<int> boosted = ActionGetters.GetPurgeBombActions(purge, other, center, group);

            group.SetCallback(() => {
                if (Game.Instance.CurrentLevel != null && Game.Instance.CurrentLevel.LevelState == "Stopped") {
                    return;
                }

                Game.Instance.CurrentLevel.Resume(true, false);
                ActionGroup newgroup = Game.Instance.TileActions.CreateGroup("Chain group");
                ActionGetters.GetChainReactionActions(1, boosted);

                RegisterActiveChainActionCallback(newgroup);
                newgroup.Play();
            });
        }
        else if (other.Boost == BoostType.Horz || other.Boost == BoostType.Vert) {
            // ARROW AND COLOR PURGE

            List<int> boosted = ActionGetters.GetPurgeColorLineClearActions(purge, other, center, group);
            // This is the only combo that passes 2 instead of 1 as the first chain-reaction
            // argument.
            ActionGetters.GetChainReactionActions(2, boosted);

            RegisterActiveChainActionCallback(group);
        }

        group.Play();
    }

    private void HandleColorRowClearCombo(GameTile t1, GameTile t2, int center)
    {
        // combos already have boostused set

        ActionGroup group = Game.Instance.TileActions.CreateGroup("DoubleColorLineClearCombo");
        // Both tiles carry Horz or Vert boosts. A single registered group runs the effect and then
        // the cascade.
        List<int> boosted = ActionGetters.GetDoubleColorLineClearActions(t1.Index, t2.Index, group);

        ActionGetters.GetChainReactionActions(1, boosted);

        RegisterActiveChainActionCallback(group);
        group.Play();
    }

    /// <summary>
    /// Used to Handle two bombs, or a bomb and a line clear
    /// </summary>
    private void HandleBombCombos(GameTile t1, GameTile t2, int center)
    {
        // combos already have boostused set

        GameTile bomb = t1.Boost == BoostType.Bomb ? t2 : t1;
        // bomb holds the tile that is not the first bomb found: t2 when t1 is a bomb, otherwise
        // t1. It carries a Bomb boost itself only when both tiles are bombs, which picks the
        // double-bomb branch.
        if (bomb.Boost == BoostType.Bomb) {
            // DOUBLE BOMB

            ActionGroup group = Game.Instance.TileActions.CreateGroup("DoubleBombCombo");
            List<int> boosted = ActionGetters.GetDoubleBombComboActions(t1.Index, t2.Index, group, 3);
            ActionGetters.GetChainReactionActions(1, boosted);

            RegisterActiveChainActionCallback(group);
            group.Play();
        }
        else if (bomb.Boost == BoostType.Horz || bomb.Boost == BoostType.Vert) {
            // BOMB AND ARROW

            ActionGroup group = Game.Instance.TileActions.CreateGroup("BombColorLineClearCombo");
            List<int> boosted = ActionGetters.GetBombColorLineClearComboActions(t1.Index, t2.Index, bomb.Boost, group);
            ActionGetters.GetChainReactionActions(1, boosted);

            RegisterActiveChainActionCallback(group);
            group.Play();
        }
    }

    /// <summary>
    /// Starts the switch
    /// </summary>
    /// <param name="t1"></param>
    /// <param name="d"></param>
    public void StartSwap(GameTile t1, Direction d)
    {
        // Entry point for a player's drag. It checks both cells and the target tile, and any
        // failure releases the touch with Vector2.zero and returns without swapping.
        int t1idx = t1.Index;

        // A locked or blocked source cell ends the swap before the target is even looked at.
        if (Grid.IsLockedOrBlocked(t1idx)) {
            Game.Instance.CurrentLevel.Release(Vector2.zero);
            return;
        }

        int t2idx = Grid.GetIndexRelativeTo(t1.Index, d);

        // The target cell must pass the same check before its tile is read.
        if (Grid.IsLockedOrBlocked(t2idx)) {
            Logger.Log("One of the Swap Tiles is already locked or blocked");
            Game.Instance.CurrentLevel.Release(Vector2.zero);
            return;
        }

        Logger.Log("StartSwap " + t1idx + " with " + t2idx + " - " + TimeKeeper.GameSeconds, 1);

        //Get the tiles involved in the swap
        GameTile t2 = Grid.GetGameTileAt(Grid.GetIndexRelativeTo(t1.Index, d));
        // An empty target cell also ends the swap.
        if (t2 == null) {
            Logger.Log("There is no tile to swap with at " + t2idx);
            Game.Instance.CurrentLevel.Release(Vector2.zero);
            return;
        }

        // Player swaps go through with force false, so they can anger the virus, send Move signals
        // and be sent back when no match forms.
        SwapTiles(t1, t1idx, t2, t2idx, false);
    }

    private void SwapTiles(GameTile t1, int index1, GameTile t2, int index2, bool force)
    {
        // begin swap
        CascadeUtil.SwapsInProgress++;
        // SwapsInProgress goes up here. Each boost path's callback lowers it, while the normal
        // paths leave that to HandleNormalSwap or EndReturnSwap.
        Game.Instance.BoardSettled = false;

        //Instantiate a group and a set, for the initial swap actions
        ActionGroup group = Game.Instance.TileActions.CreateGroup("StartSwap" + index1 + "_" + index2);
        ActionSet set = group.AddActionSet();

        bool regular = false;

        // A combo's animation is chosen from t1's boost first: purge, then bomb, then Cross on
        // either tile, then a plain swap.
        if (Game.Instance.Tiles.IsBoostCombo(t1.Boost, t2.Boost)) {
            // A forced combo adds no swap animation, so the group's callback fires straight away
            // with an empty set.
            if (!force) {
                if (t1.Boost == BoostType.ColorPurge) {
                    ActionGetters.GetColorPurgeSwapActions(t1, t2, set);
                }
                else if (t1.Boost == BoostType.Bomb) {
                    ActionGetters.GetBombSwapActions(t1, t2, set);
                }
                else if (t1.Boost == BoostType.Cross || t2.Boost == BoostType.Cross) {
                    ActionGetters.GetLineClearSwapActions(t1, t2, set, true);
                }
                else {
                    ActionGetters.GetNormalSwapActions(t1, t2, set);
                }
            }

            // Only the first tile is forced to Rest before the handler runs.
            group.SetCallback(() => {
                CascadeUtil.SwapsInProgress--;
                t1.mStates.ForceSetState("Rest");
                HandleComboSwap(t1, index1, t2, index2, force);
            });
        }
        else if (t1.Boost == BoostType.ColorPurge || t2.Boost == BoostType.ColorPurge) {
            // A purge swap runs only when at least one tile's type is matchable. Otherwise it is
            // treated as a regular swap.
            if (Game.Instance.Tiles.IsMatchable(t1.Type) || Game.Instance.Tiles.IsMatchable(t2.Type)) {
                ActionGetters.GetColorPurgeSwapActions(t1, t2, set);
                group.SetCallback(() => {
                    CascadeUtil.SwapsInProgress--;
                    t1.mStates.ForceSetState("Rest");
                    HandleColorPurgeSwap(t1, index1, t2, index2);
                });
            }
            else {
                // Regular swaps leave SwapsInProgress to be lowered after the outcome is known, in
                // HandleNormalSwap or EndReturnSwap.
                regular = true;
                ActionGetters.GetNormalSwapActions(t1, t2, set);
                group.SetCallback(() => {
                    t1.mStates.ForceSetState("Rest");
                    HandleNormalSwap(t1, index1, t2, index2, force);
                });
            }
        }
        else if (t1.Boost == BoostType.Bomb || t2.Boost == BoostType.Bomb) {
            ActionGetters.GetBombSwapActions(t1, t2, set);
            group.SetCallback(() => {
                CascadeUtil.SwapsInProgress--;
                t1.mStates.ForceSetState("Rest");
                HandleBombSwap(t1, index1, t2, index2);
            });
        }
        else if (t1.Type == GameTileType.LineClear || t2.Type == GameTileType.LineClear) {

            ActionGetters.GetLineClearSwapActions(t1, t2, set, false);
            group.SetCallback(() => {
                CascadeUtil.SwapsInProgress--;
                t1.mStates.ForceSetState("Rest");
                HandleLineClearSwap(t1, index1, t2, index2);
            });
        }
        else {
            // Plain swap of two tiles, neither a combo nor a boost handled above.
            regular = true;

            ActionGetters.GetNormalSwapActions(t1, t2, set);
            group.SetCallback(() => {
                t1.mStates.ForceSetState("Rest");
                HandleNormalSwap(t1, index1, t2, index2, force);
            });
        }

        //Anger the virus right away when a boost or combo is being swapped
        if (!force && !regular) {
            // Boost and combo swaps anger the virus at once. Regular swaps do so only in
            // HandleNormalSwap, once a match is confirmed.
            Globals.Level.AngerTheVirus();
        }

        // Nothing changes in the grid until the callback runs, after the animation.
        group.Play();
    }

    /// <summary>
    /// Runs when the return animation ends. It lowers SwapsInProgress for the failed swap and
    /// unlocks both tiles.
    /// </summary>
    private void EndReturnSwap(GameTile t1, int index1, GameTile t2, int index2)
    {
        CascadeUtil.SwapsInProgress--;
        t1.Unlock();
        t2.Unlock();
        // This second Grid.Swap undoes the one made when the swap landed, so the grid matches the
        // tiles' drawn positions again.
        Grid.Swap(index1, index2);

        // -1 and -2 are passed here, as in the other full-board checks in this class. Anything
        // found is processed, and otherwise a cascade starts.
        bool match = GridEvaluator.EvaluateGrid(-1, -2);
        if (match) {
            ProcessMatches();
        }
        else {
            CascadeUtil.CascadeTiles();
        }
    }

    /// <summary>
    /// Iterates all recenetly found matches
    /// </summary>
    public void ProcessMatches(Action endAction = null)
    {
        // Resolves all pending groups in mMatches. Groups with a wild contract are recolored first
        // and come back later through FinishWildColorChange. The others deal direct damage to
        // their cells and adjacent damage to neighbors, are scored, and have their tiles split
        // into plain removals, award cells and boosted tiles.
        MatchRunCount++;

        ActionGroup group = Game.Instance.TileActions.CreateGroup("ProcessMatchesActionGroup");
        ActionSet set = group.AddActionSet();
        ActionGroup wildGroup = Game.Instance.TileActions.CreateGroup("ProcessWildMatchesGroup");
        ActionSet wildSet = wildGroup.AddActionSet();
        List<MatchGroup> wildMatches = new List<MatchGroup>();

        List<int> removals = new List<int>();
        List<MatchAward> awards = new List<MatchAward>();
        List<int> boostAwards = new List<int>();

        // Both groups are created before the loop, and actions for every pending match go into
        // their two sets.
        for (int i = 0; i < mMatches.Count; i++) {
            //The match contains wild tiles, they have to have colors assigned;
            if (mMatches[i].CurrentContract != null) {
                // These groups are held back until FinishWildColorChange re-queues them, so they
                // are not damaged, scored or removed here.
                wildMatches.Add(mMatches[i]);
                ProcessWildMatch(mMatches[i], wildSet);
            }
            else {

                //Deal all the Adjacent and Internal damages
                ApplyBulkDamage(mMatches[i].Indices, DamageType.Direct, mMatches[i].Type, set);

                //Remove indices that make the adjacent judgment fail
                List<int> trappedIndices = new List<int>();
                // Only cells for which IsUnTrapped is true are used to find neighbors for adjacent
                // damage, despite the name of the list holding them.
                for (int j = 0; j < mMatches[i].Indices.Count; j++) {
                    if (Globals.Grid.IsUnTrapped(mMatches[i].Indices[j])) {
                        trappedIndices.Add(mMatches[i].Indices[j]);
                    }
                }

                // Neighbors that are themselves in the match are removed, so no cell gets both
                // direct and adjacent damage from one match.
                List<int> adj = Grid.GetIndicesAdjacentToGroup(trappedIndices);
                //Remove any that are in the match pool
                for (int j = 0; j < mMatches[i].Indices.Count; j++) {
                    if (adj.Contains(mMatches[i].Indices[j])) {
                        adj.Remove(mMatches[i].Indices[j]);
                    }
                }
                // Adjacent damage uses the match's type as its source, like the direct damage
                // above.
                ApplyBulkDamage(adj, DamageType.Adjacent, mMatches[i].Type, set);

                //Score the match and add to up total
                Globals.Level.LevelScore.ScoreMatch(mMatches[i]);

                // Example: match [10, 11, 12] with an award at 11 and a Bomb tile at 12. After the
                // loops below, removals is [10], awards holds the award for 11, and boostAwards
                // holds 12.
                removals.AddRange(mMatches[i].Indices);

                // An award with index -1 has no cell, so it takes nothing out of the removals.
                for (int j = 0; j < mMatches[i].Awards.Count; j++) {
                    if (mMatches[i].Awards[j].Index == -1) {
                        continue;
                    }

                    removals.Remove(mMatches[i].Awards[j].Index);
                    awards.Add(mMatches[i].Awards[j]);
                }

                // Tiles with any boost other than Normal or Letter are not removed. They go to
                // boostAwards so their effect can fire.
                for (int j = 0; j < mMatches[i].Indices.Count; j++) {
                    GameTile t = Grid.GetGameTileAt(mMatches[i].Indices[j]);
                    if (t == null || t.Boost == BoostType.Normal || t.Boost == BoostType.Letter) {
                        continue;
                    }

                    removals.Remove(mMatches[i].Indices[j]);
                    boostAwards.Add(mMatches[i].Indices[j]);
                }
            }
        }

        // The removal and award actions all go into one set, so they play together.
        ActionGetters.GetRemovalActionsForMatchTiles(removals, set);
        List<int> active = ActionGetters.GetAwardActionsForMatchTiles(awards, boostAwards, set);
        // Boosts that fire start a chain reaction, and endAction runs at once instead of after the
        // animation. In that case this group gets no cascade callback.
        if (active.Count > 0) {
            ActionGetters.GetChainReactionActions(1, active);
            if (endAction != null) {
                endAction();
            }
        }
        else {
            // With nothing fired, the cascade, with endAction passed along, waits until the
            // removal animation ends.
            group.SetCallback(() => {
                Logger.Log("Cascade From Match Action", 1);
                CascadeUtil.CascadeTiles(endAction);
            });
        }

        // The wild groups are resolved again only after the recoloring animation has set their
        // colors.
        if (wildMatches.Count > 0) {
            wildGroup.SetCallback(() => { FinishWildColorChange(wildMatches); });
        }

        // Cleared before any group plays, so matches added by later callbacks start a fresh list.
        mMatches.Clear();
        // The wild group starts before the main group.
        wildGroup.Play();
        group.Play();
    }

    /// <summary>
    /// Unlocks the tiles that ProcessWildMatch locked, puts the groups back into mMatches and
    /// resolves them with ProcessMatches.
    /// </summary>
    public void FinishWildColorChange(List<MatchGroup> wildMatches)
    {
        for (int i = 0; i < wildMatches.Count; i++) {
            for (int j = 0; j < wildMatches[i].Indices.Count; j++) {
                GameTile t = Globals.Grid.GetGameTileAt(wildMatches[i].Indices[j]);
                if (t == null) {
                    continue;
                }

                t.Unlock();
            }
        }
        // Groups added to mMatches in the meantime are resolved in the same pass.
        mMatches.AddRange(wildMatches);

        ProcessMatches();

    }

    /// <summary>
    /// The group's contract is released. Its tiles are locked so nothing moves them during the
    /// recoloring, and Wild tiles get an action that sets them to the match's type.
    /// </summary>
    public void ProcessWildMatch(MatchGroup mg, ActionSet set)
    {
        mg.CurrentContract.ReleaseContract();

        for (int i = 0; i < mg.Indices.Count; i++) {
            GameTile gt = Globals.Grid.GetGameTileAt(mg.Indices[i]);
            if (gt == null) {
                continue;
            }

            // The lock holds until FinishWildColorChange unlocks the tile.
            gt.Lock();

            if (gt.Type == GameTileType.Wild) {
                // This cast relies on AttachGameTileComponent giving Wild tiles a WildCardTile.
                set.AddAction(new SetWildColorAction((WildCardTile)gt, mg.Type));
            }
        }
    }

    /// <summary>
    /// The snowball stays locked while it grows, then is unlocked and a cascade follows.
    /// </summary>
    public void GrowSnowball(GameTile snowball)
    {
        snowball.Lock();

        ActionGroup group = Game.Instance.TileActions.CreateGroup("GrowSnowballActionGroup");
        ActionSet set = group.AddActionSet();

        SnowballAction snow = new SnowballAction(snowball);
        set.AddAction(snow);

        group.SetCallback(() => {
            snowball.Unlock();
            CascadeUtil.CascadeTiles();
        });

        group.Play();
    }

    /// <summary>
    /// Plays a single replacement that puts the award's match-type tile, in its color, at the award
    /// index. No callback is set.
    /// </summary>
    public void HandleAwardAction(MatchAward award)
    {
        ActionGroup group = Game.Instance.TileActions.CreateGroup("AwardTile" + award.Index + "ForMatch" + award.MatchType.ToString());
        ActionSet set = group.AddActionSet();

        ReplaceTileAction action = new ReplaceTileAction(award.Index, award.MatchType, award.Color, null);

        set.AddAction(action);

        group.Play();
    }

    /// <summary>
    /// Shows the swap suggested by a potential match. It animates the tile at pm.Source and its
    /// neighbor in the pm.Swap direction, and keeps the group so it can be cancelled.
    /// </summary>
    public void HandleHint(PotentialMatch pm)
    {
        if (pm == null) {
            Logger.Log("ERROR! There are no available moves, but hint has been called!!", 3);
            return;
        }

        GameTile t1 = Grid.GetGameTileAt(pm.Source);
        // If either cell is empty, the hint is dropped without starting a group.
        GameTile t2 = Grid.GetGameTileAt(Grid.GetIndexRelativeTo(pm.Source, pm.Swap));

        if (t1 == null || t2 == null) {
            return;
        }

        ActionGroup group = Game.Instance.TileActions.CreateGroup("HintAction");
        ActionSet set = group.AddActionSet();

        ActionGetters.GetHintActions(t1, t2, set);
        // Stored before Play, so a cancel can interrupt it at any point.
        HintAction = group;

        group.Play();
    }

    /// <summary>
    /// Interrupting the stored group is the only effect. HintAction keeps its value afterwards.
    /// </summary>
    public void HandleCancelHint()
    {
        if (HintAction != null) {
            HintAction.Interrupt();
        }
    }

    /// <summary>
    /// The new tile's select and the old tile's unselect go into one set, so they play together. A
    /// Snowball gets no select animation.
    /// </summary>
    public void ActivateTileAction(GameTile oldTile, GameTile newTile)
    {
        if (newTile == null) {
            return;
        }

        // ReleaseActiveTile finds this group by its exact name, so renaming it on either side
        // breaks the early end.
        ActionGroup group = Game.Instance.TileActions.CreateGroup("Activate Touched Tile");
        ActionSet set = group.AddActionSet();

        if (newTile.Type == GameTileType.Snowball) {
            //Intentionally Empty to prevent Snowball animation!
        }
        else {
            TileSelectionAction sel = new TileSelectionAction(newTile);
            set.AddAction(sel);
        }

        if (oldTile != null) {
            TileUnselectAction unsel = new TileUnselectAction(oldTile);
            set.AddAction(unsel);
        }
        group.Play();
    }

    /// <summary>
    /// A selection still animating is cut short first, so the unselect starts from a finished
    /// state. The move timer is then reset, and after the unselect the tile rests, leaves its
    /// raised depth and a cascade starts.
    /// </summary>
    public void ReleaseActiveTile(GameTile tile)
    {
        //If a tile is being re-selected we need to end the current animation early
        ActionGroup activateTile = Game.Instance.TileActions.GetGroup("Activate Touched Tile");
        // No group by that name means there is nothing to end early.
        if (activateTile != null) {
            Logger.Log("Releaseing Active Early");
            activateTile.EndActionsInGroup();
        }

        Game.Instance.ResetMoveTime();

        ActionGroup group = Game.Instance.TileActions.CreateGroup("Release Touched Tile");
        ActionSet set = group.AddActionSet();

        set.AddAction(new TileUnselectAction(tile, () => {
            tile.mStates.ForceSetState("Rest");
            tile.SetDepth(false);
            CascadeUtil.CascadeTiles();
        }));
        group.Play();
    }

    /// <summary>
    /// Picks up to GenerateQuantity random tiles that are not of the target color and splashes them
    /// from the generator. With AddLetter the filter color is None, and each target gets letter A
    /// instead of a new type. After all targets, the board is checked for matches or cascaded.
    /// </summary>
    public void HandleActivateGenerator(GeneratorBoardTile generator, GameTileType color)
    {
        ActionGroup group = Game.Instance.TileActions.CreateGroup("GenerateColorsFrom" + generator.Index);
        ActionSet set = group.AddActionSet();
        List<GameTile> targets = new List<GameTile>();
        // A letter generator ignores color when choosing targets, while a color generator skips
        // tiles that already have its color.
        if (generator.AddLetter) {
            targets = Grid.GetRandomGameTilesNotThisColor(GameTileType.None, generator.GenerateQuantity);
        }
        else {
            targets = Grid.GetRandomGameTilesNotThisColor(color, generator.GenerateQuantity);
        }

        if (targets.Count > 0) {
            for (int i = 0; i < targets.Count; i++) {
                // Each target stays locked until its own splash callback unlocks it.
                targets[i].Lock();
                GameTile tileToChange = targets[i];

                TileAction action = null;

                if (generator.AddLetter) {
                    // tileToChange is a copy made inside the loop, so each callback closes over
                    // its own target. The emitter id is computed the same way when the splash
                    // starts and when KillEmitter runs, so each target's emitter is shut down.
                    // ResetGenerator runs once for each target.
                    action = new TileAction(tileToChange, generator.Index, ActionType.GeneratorSplash, 987345 + tileToChange.id, "GenerateColor", 0f, () => {
                        tileToChange.Unlock();
                        tileToChange.SetLetter(LetterType.A);
                        VFXEffectManager.Instance.KillEmitter(987345 + tileToChange.id);
                        generator.ResetGenerator();
                    });
                }
                else {
                    action = new TileAction(tileToChange, generator.Index, ActionType.GeneratorSplash, 987345 + tileToChange.id, "GenerateColor", 0f, () => {
                        tileToChange.Unlock();
                        tileToChange.Type = color;
                        tileToChange.SetSprite();
                        VFXEffectManager.Instance.KillEmitter(987345 + tileToChange.id);
                        generator.ResetGenerator();
                    });
                }
                set.AddAction(action);
            }
        }

        // Runs even when no targets were found, so the board is still checked and cascaded.
        group.SetCallback(() => {
            if (GridEvaluator.EvaluateGrid(-1, -2)) {
                ProcessMatches();
            }
            else {
                CascadeUtil.CascadeTiles();
            }
        });

        group.Play();
    }

    /// <summary>
    /// When the level has a Blossom objective, the tile is collected towards it. Otherwise the
    /// plain break animation plays.
    /// </summary>
    public void BreakBlossom(GameTile tile)
    {
        ActionGroup group = Game.Instance.TileActions.CreateGroup("BreakBlossom");

        if (Globals.Level.Goals.HasObjective(ObjectiveType.Blossom)) {
            ActionGetters.GetBlossomCollectActions(tile, group);
        }
        else {
            ActionGetters.GetBlossomBreakActions(tile, group);
        }
        group.Play();
    }

    /// <summary>
    /// Runs after a regular swap animation. The swap counts as a match only when a pending group
    /// contains one of the two swapped cells. Matches elsewhere are still processed, but they do
    /// not keep the swap.
    /// </summary>
    private void HandleNormalSwap(GameTile t1, int index1, GameTile t2, int index2, bool force)
    {
        Signal.Send(SigType.Swap, index1, index2);
        t1.Unlock();
        t2.Unlock();
        // The grid is committed before the evaluation, so the evaluator sees the tiles in their
        // new cells.
        Grid.Swap(index1, index2);

        //indices are stored in the grid class as a 2 d array of points so it is easy to see if found indices are adjacent
        bool match = GridEvaluator.EvaluateGrid(index1, index2);

        // Example: swapping 20 with 21 while the evaluation finds only [40, 41, 42] leaves
        // matchFound false. The outside match is processed, and the two tiles still go back.
        bool matchFound = false;
        if (match) {
            for (int j = 0; j < mMatches.Count; j++) {
                for (int i = 0; i < mMatches[j].Indices.Count; i++) {
                    if (mMatches[j].Indices[i] == index1 || mMatches[j].Indices[i] == index2) {
                        matchFound = true;
                        break;
                    }
                }
                if (matchFound) {
                    break;
                }
            }
        }

        // SwapsInProgress is lowered here, for a swap that made a match.
        if (matchFound) {
            CascadeUtil.SwapsInProgress--;
            //Anger the the virus unless it is a no touch cascade being triggered by a tutorial forceswap
            if (!force) {
                Globals.Level.AngerTheVirus();
            }

            t1.CountSwap();
            t2.CountSwap();

            ProcessMatches();

            if (!force) {
                Signal.Send(SigType.Move, new Move(t1.Type, t2.Type, index1, index2, true));
            }
        }
        else {

            // This ProcessMatches runs before the return animation starts. EndReturnSwap's own
            // evaluation happens later.
            if (match) {
                //If the match is not a match group but a match outside of the swap area (collection panic spawn match), we still want to process
                //Since if we return it will hit the eval grid after cascade and re-find it.. because we don't know how to stop it
                ProcessMatches();
            }

            // A forced swap that makes no match stays where it is. The counter is lowered, and no
            // Move signal or return follows.
            if (force) {
                CascadeUtil.SwapsInProgress--;
                return;
            }

            // The failed move is reported with success false before the tiles animate back.
            Logger.Log("No Match!! RETURN " + t1 + " and " + t2, 1);
            Signal.Send(SigType.Move, new Move(t1.Type, t2.Type, index1, index2, false));

            ActionGroup group = Game.Instance.TileActions.CreateGroup("ReturnSwap" + index1 + "_" + index2);
            ActionSet set = group.AddActionSet();

            ActionGetters.GetReturnSwapActions(t1, t2, set);

            group.SetCallback(() => { EndReturnSwap(t1, index1, t2, index2); });
            group.Play();

            // A failed swap resets the match-run counters.
            MatchRunCount = 0;
            LastMatchRunCountUsed = 0;
        }
    }

    /// <summary>
    /// Only the partner tile is unlocked here. The blast is centered on bomb.Index after the grid
    /// swap, and then the chain group is registered and played.
    /// </summary>
    private void HandleBombSwap(GameTile t1, int index1, GameTile t2, int index2)
    {
        Logger.Log("COLOR BOX SWAP");

        Signal.Send(SigType.Swap, index1, index2);
        // The tile with the Bomb boost is found by checking t1 first.
        GameTile bomb = t1.Boost == BoostType.Bomb ? t1 : t2;
        GameTile other = t1.Boost == BoostType.Bomb ? t2 : t1;
        other.Unlock();
        Grid.Swap(index1, index2);

        t1.CountSwap();
        t2.CountSwap();

        ActionGroup group = Game.Instance.TileActions.CreateGroup("BombSwap_" + bomb.Index);
        // The cells the bomb sets off start the chain reaction. The cascade waits until every
        // registered chain has finished.
        List<int> boosted = ActionGetters.GetBombActions(bomb.Index, group);

        ActionGetters.GetChainReactionActions(1, boosted);

        RegisterActiveChainActionCallback(group);

        Signal.Send(SigType.Move, new Move(t1.Type, t2.Type, index1, index2, true));
        group.Play();
    }

    /// <summary>
    /// The LineClear tile clears its line from the position it reaches after the swap. Its group is
    /// registered as a chain before the chain reaction actions are requested.
    /// </summary>
    private void HandleLineClearSwap(GameTile t1, int index1, GameTile t2, int index2)
    {
        Logger.Log("LINE CLEAR SWAP");

        Signal.Send(SigType.Swap, index1, index2);

        GameTile line = t1.Type == GameTileType.LineClear ? t1 : t2;
        GameTile other = t1.Type == GameTileType.LineClear ? t2 : t1;
        other.Unlock();
        Grid.Swap(index1, index2);

        t1.CountSwap();
        t2.CountSwap();

        ActionGroup group = Game.Instance.TileActions.CreateGroup("LineClear_" + line.Index);
        List<int> boosted = ActionGetters.GetNeutralLineClearActions(line.Index, group);

        RegisterActiveChainActionCallback(group);
        ActionGetters.GetChainReactionActions(1, boosted);

        Signal.Send(SigType.Move, new Move(t1.Type, t2.Type, index1, index2, true));
        group.Play();
    }

    /// <summary>
    /// The purge removes every tile of the partner's type. That type is read before the swap, so it
    /// reflects the tile that was dragged into the purge.
    /// </summary>
    private void HandleColorPurgeSwap(GameTile t1, int index1, GameTile t2, int index2)
    {
        Signal.Send(SigType.Swap, index1, index2);
        GameTile purge = t1.Boost == BoostType.ColorPurge ? t1 : t2;
        GameTile other = t1.Boost == BoostType.ColorPurge ? t2 : t1;

        Logger.Log("COLOR PURGE SWAP WITH: " + other.Type);

        //Remove Touched Tile Locks
        other.Unlock();

        t1.CountSwap();
        t2.CountSwap();
        Grid.Swap(index1, index2);

        ActionGroup group = Game.Instance.TileActions.CreateGroup("ColorPurge_" + purge.Index + "_" + other.Type);

        // The partner tile is passed along too, so the purge actions can include it.
        List<int> boosted = ActionGetters.GetColorPurgeActions(purge, other.Type, group, other);
        ActionGetters.GetChainReactionActions(1, boosted);

        RegisterActiveChainActionCallback(group);

        Signal.Send(SigType.Move, new Move(t1.Type, t2.Type, index1, index2, true));
        group.Play();
    }

    #endregion

    #region AUTOPLAY LOGIC

    /// <summary>
    /// Clear bottom row items and check for cascades
    /// </summary>
    public bool HandleItemSinks()
    {
        // Drop items on edge-fall cells that are not locked sink. Cacti are collected separately
        // and bloom only in a call where no other drop item sinks. Returns true when an animation
        // was started, since its callback cascades.
        List<int> availableItems = new List<int>();
        List<int> cactusses = new List<int>();

        for (int i = 0; i < Grid.Size; i++) {
            // Only edge-fall cells are looked at, and a locked drop item waits for a later call.
            if (Grid.IsEdgeFall(i)) {
                GameTile gt = Grid.GetGameTileAt(i);
                if (gt != null && gt.IsDropItem && !gt.Locked) {
                    if (gt.Type == GameTileType.Cactus) {
                        cactusses.Add(i);
                    }
                    else {
                        availableItems.Add(i);
                    }
                }
            }
        }

        // Other drop items take priority. When any exist, the cacti found in this pass are left
        // for a later call.
        if (availableItems.Count > 0) {
            ActionGroup group = Game.Instance.TileActions.CreateGroup("SinkTile");
            ActionSet set = group.AddActionSet();

            ActionGetters.GetSinkableActions(availableItems, set);

            group.SetCallback(() => { CascadeUtil.CascadeTiles(); });
            group.Play();
            return true;
        }

        if (cactusses.Count > 0) {
            ActionGroup group = Game.Instance.TileActions.CreateGroup("Cactus Sink");
            ActionSet set = group.AddActionSet();

            ActionGetters.GetCactusBloomAcitons(cactusses, set);

            group.SetCallback(() => { CascadeUtil.CascadeTiles(); });
            group.Play();
            return true;
        }

        // False tells the caller that nothing was queued and no cascade will follow from here.
        return false;
    }

    /// <summary>
    /// No wait time for player Move to settle first, this is used to smooth over the delay when the
    /// player has just released the tile and the cactus is falling
    /// </summary>
    /// <param name="cactus">The cactus that needs to quick burst on release</param>
    public void QuickSinkCactus(GameTile cactus)
    {
        // Blooms one cactus at its current index at once instead of waiting for the next item-sink
        // pass. A cascade follows the bloom.
        ActionGroup group = Game.Instance.TileActions.CreateGroup("Cactus Sink");
        ActionGetters.GetSingleCactusBloomAction(cactus.Index, group);

        group.SetCallback(() => { CascadeUtil.CascadeTiles(); });
        group.Play();
    }

    /// <summary>
    /// Snaps the tile in each cell that passes IsValid back to that cell's position, throwing away
    /// any offset left by animation.
    /// </summary>
    public void HandleSettle()
    {
        for (int i = 0; i < Grid.Size; i++) {
            if (Grid.IsValid(i)) {
                Grid.GetGameTileAt(i).gameObject.transform.position = Grid.GetPositionOf(i);
            }
        }
    }

    private void ShuffleTiles(Action endAction)
    {
        Logger.Log("NO MOVES. SHUFFLE TILES!");
        ActionGroup shuffleGroup = Game.Instance.TileActions.CreateGroup("ShuffleTiles");
        //Try creating the shuffle actions and return out if the shuffle isn't going to work
        if (!ActionGetters.ShuffleBoardTiles(shuffleGroup))
        {
            // When ShuffleBoardTiles reports failure, nothing plays, and endAction, which resumes
            // the level in HandleNoMatchPossibilities, never runs.
            return;
        }

        // After the shuffle, endAction runs first, then the board-settled handling.
        shuffleGroup.SetCallback(() =>
        {
            if (endAction != null)
            {
                endAction();
            }
            
            Game.Instance.PriorityHandleBoardSettled();
        });

        //Only Play if the player hasn't lost already
        if (!Globals.Level.Goals.LoseConditionMet())
        {
            // Once the lose condition is met, the group is built but never played, so its callback
            // does not run.
            shuffleGroup.Play();
        }
    }

    /// <summary>
    /// Locks the cactus, plays its break as a falling cactus with the final flag false, then
    /// cascades. CactusBreakCactus is the same with the flag true.
    /// </summary>
    public void BreakCactus(GameTile cactus)
    {
        ActionGroup group = Game.Instance.TileActions.CreateGroup("Cactus Break");
        cactus.Lock();

        ActionGetters.GetFallingCactusBreakActions(cactus.Index, group, false);

        group.SetCallback(() => { CascadeUtil.CascadeTiles(); });
        group.Play();
    }

    public void CactusBreakCactus(GameTile cactus)
    {
        ActionGroup group = Game.Instance.TileActions.CreateGroup("Cactus Break");
        cactus.Lock();

        ActionGetters.GetFallingCactusBreakActions(cactus.Index, group, true);

        group.SetCallback(() => { CascadeUtil.CascadeTiles(); });
        group.Play();
    }

    /// <summary>
    /// Locks each listed FireFly obstacle and plays their collection together, followed by a
    /// cascade. Indices with no obstacle are skipped.
    /// </summary>
    public void CollectFireFlies(List<int> flies)
    {
        ActionGroup group = Game.Instance.TileActions.CreateGroup("Collect Fire Flies");
        // The set is added at the back of the group.
        ActionSet set = group.AddActionSetToBack();

        for(int i = 0; i < flies.Count; ++i)
        {
            FireFlyObstacle ff = (FireFlyObstacle)Globals.Grid.GetObstacleTileAt(flies[i]);
            if (ff == null)
            {
                continue;
            }

            // The lock keeps the obstacle out of other actions while its collection plays.
            ff.Lock();
            set.AddAction(new FireFlyCollectAction(ff));
        }

        group.SetCallback(() => { CascadeUtil.CascadeTiles(); });
        
        // The cue depends on the size of the input list, counting any skipped indices. Example: 3
        // flies play the "Few" cue and 4 play the "Many" cue.
        if (flies.Count <= 3)
        {
            AudioManager.Instance.PlayCue("Audio/Cues/FireFly_3_Few");
        }
        else
        {
            AudioManager.Instance.PlayCue("Audio/Cues/FireFly_3_Many");
        }
        
        group.Play();
    }

    /// <summary>
    /// Turns each remaining move into a falling reward on a random colored cell, one at a time. The
    /// next step starts from the burst callback, so steps never overlap. When no moves are left,
    /// the end of the sequence is signalled and a final cascade runs.
    /// </summary>
    public void ProcessRemainingMoves()
     {
         // The loop ends once MovesRemaining is exactly zero.
         if(Game.Instance.CurrentLevel.Goals.MovesRemaining == 0)
        {
            Signal.Send(SigType.RemainingMovesCompleted);
            CascadeUtil.CascadeTiles();
            return;
         }


         //Get a list of Color indices and then remove all the null or locked, and get the Current count so we can reduce remaining moves
         List<int> indices = Grid.GetAllColoredIndices(true);
         indices = NullOrLockedFilter(indices);
         // The null-or-locked filter runs before the distance filter here.
         // HandleRemainingTimeRecursive applies them in the other order.
         indices = FilterCloseToIfPossible(indices, mLastMoveResolveTarget);
         //If this lists is empty we're waiting for the current move to settle in autoplay try agian in 0.5 secs..
         if (indices.Count == 0)
         {
             // Goals.ProcessMove has not been called yet, so a retry costs no move.
             Wait.For(0.5f, ProcessRemainingMoves);
             return;
         }

         // Called only once a target is sure to exist.
         Game.Instance.CurrentLevel.Goals.ProcessMove();

         ActionGroup group = Game.Instance.TileActions.CreateGroup("RemainingMoveReward");

         int index = UnityEngine.Random.Range(0, indices.Count);

         int targetIndex = indices[index];
         mLastMoveResolveTarget = targetIndex;
         GameTile t = Globals.Grid.GetGameTileAt(targetIndex);
         ActionGetters.GetMoveRewardFallActions(t, group);

         // A failed burst is logged, so the loop keeps going and the remaining moves are still
         // consumed.
         group.SetCallback(() =>
         {
             try
             {
                 BurstStarFall(targetIndex);
             }
             catch (Exception e)
             {
                 Logger.Log("Error processing Remaining Moves Failed: " + e, 3);
             }

             // The recursion goes through the group callback, so each step waits for the previous
             // fall to finish.
             ProcessRemainingMoves();
         });
         group.Play();
     }

    /// <summary>
    /// Called in tutorial game... used to process remainng points and timer time in a cinematic fashion!
    /// </summary>
    public void ProcessRemainingTime()
    {
        // Same loop as ProcessRemainingMoves, but counting down time. Each step takes 2 seconds
        // off the clock, and anything at or below 0.0001 counts as none left.
        if (Game.Instance.CurrentLevel.Goals.TimeRemaining <= 0.0001f)
        {
            Signal.Send(SigType.RemainingMovesCompleted);
            CascadeUtil.CascadeTiles();
            return;
        }

        //Get a list of Color indices and then remove all the null or locked, and get the Current count so we can reduce remaining moves
        List<int> indices = Grid.GetAllColoredIndices(true);
        indices = NullOrLockedFilter(indices);
        indices = FilterCloseToIfPossible(indices, mLastMoveResolveTarget);
        //If this lists is empty we're waiting for the current move to settle in autoplay try agian in 0.5 secs..
        if (indices.Count == 0)
        {
            Wait.For(0.5f, ProcessRemainingTime);
            return;
        }

        // The step is charged only after a target is known to exist, as with moves.
        Game.Instance.CurrentLevel.Goals.AdjustTimeLeft(-2f);

        ActionGroup group = Game.Instance.TileActions.CreateGroup("RemainingMoveReward");

        int index = UnityEngine.Random.Range(0, indices.Count);

        int targetIndex = indices[index];
        mLastMoveResolveTarget = targetIndex;
        GameTile t = Globals.Grid.GetGameTileAt(targetIndex);
        ActionGetters.GetMoveRewardFallActions(t, group);

        group.SetCallback(() =>
        {
            try
            {
                BurstStarFall(targetIndex);
            }
            catch (Exception e)
            {
                Logger.Log("Error processing Remaining Moves Failed: " + e, 3);
            }

            ProcessRemainingTime();
        });
        group.Play();
    }

    /// <summary>
    /// Bursts the tiles around the target, at radius 1, and then cascades. If the target cell is
    /// empty, it only cascades.
    /// </summary>
    public void BurstStarFall(int target)
    {
        ActionGroup group = Game.Instance.TileActions.CreateGroup("burst surrounding Tiles");
        GameTile targetTile = Grid.GetGameTileAt(target);
        // Callers can pass -1 when no target was found, and then this reduces to a plain cascade
        // as long as the grid returns no tile there.
        if (targetTile == null)
        {
            CascadeUtil.CascadeTiles();
            return;
        }

        // The cascade runs from the burst group's callback, after the surrounding tiles are
        // cleared.
        ActionGetters.BurstSurroundingTiles(target, group, 1);

        group.SetCallback(() =>
        {
            CascadeUtil.CascadeTiles();
        });
        group.Play();
    }

    /// <summary>
    /// Each step calls AdjustMoves(1) and, when a target exists, drops a reward on it. The next
    /// step runs from a half-second timer rather than from the animation callback, so bursts from
    /// successive steps can overlap. When MovesRemaining is zero, the level is locked and end runs.
    /// </summary>
    public void HandleRemainingMovesRecursive(Action end)
    {
        //End the recursion when the goal is met
        if (Game.Instance.CurrentLevel.Goals.MovesRemaining == 0) {
            Game.Instance.CurrentLevel.Lock();
            if (end != null) {
                end();
            }

            return;
        }

        // When no target exists, the adjustment is undone right below, before the retry.
        Game.Instance.CurrentLevel.Goals.AdjustMoves(1);

        ActionGroup group = Game.Instance.TileActions.CreateGroup("RemainingMoveReward");

        List<int> indices = Grid.GetAllColoredIndices(true);
        indices = NullOrLockedFilter(indices);
        indices = FilterCloseToIfPossible(indices, mLastMoveResolveTarget);
        int targetIndex = -1;

        // With no candidate the group still plays, and its callback passes -1 to BurstStarFall.
        if (indices.Count == 0) {
            Game.Instance.CurrentLevel.Goals.AdjustMoves(-1);

            Wait.For(0.5f, () => { HandleRemainingMovesRecursive(end); });
        }
        else {
            int index = UnityEngine.Random.Range(0, indices.Count);

            targetIndex = indices[index];
            mLastMoveResolveTarget = targetIndex;
            GameTile t = Globals.Grid.GetGameTileAt(targetIndex);
            ActionGetters.GetMoveRewardFallActions(t, group);
        }

        group.SetCallback(() =>
        {
            BurstStarFall(targetIndex);
        });
        group.Play();

        // The timer is kept in mMoveResolveTimer and cleared when it fires, before the next step.
        mMoveResolveTimer = Wait.For(0.5f, () =>
        {
            mMoveResolveTimer = null;
            HandleRemainingMovesRecursive(end);
        });
    }

    /// <summary>
    /// Time-based counterpart of HandleRemainingMovesRecursive. Each step takes 2 seconds off, and
    /// anything at or below 0.0001 is treated as no time left.
    /// </summary>
    public void HandleRemainingTimeRecursive(Action end)
    {
        if (Game.Instance.CurrentLevel.Goals.TimeRemaining <= 0.0001f) {
            Game.Instance.CurrentLevel.Lock();
            if (end != null) {
                end();
            }

            return;
        }

        // The time is deducted before the code knows whether a target exists, and no refund
        // follows.
        Game.Instance.CurrentLevel.Goals.AdjustTimeLeft(-2f);

        ActionGroup group = Game.Instance.TileActions.CreateGroup("RemainingMoveReward");

        List<int> indices = Grid.GetAllColoredIndices(true);
        indices = FilterCloseToIfPossible(indices, mLastMoveResolveTarget);
        indices = NullOrLockedFilter(indices);
        int targetIndex = -1;

        if (indices.Count == 0) {
            Wait.For(0.5f, () => { HandleRemainingMovesRecursive(end); });
        }
        else {
            int index = UnityEngine.Random.Range(0, indices.Count);

            targetIndex = indices[index];
            mLastMoveResolveTarget = targetIndex;

            GameTile t = Globals.Grid.GetGameTileAt(targetIndex);
            ActionGetters.GetMoveRewardFallActions(t, group);
        }

        group.SetCallback(() =>
        {
            BurstStarFall(targetIndex);
        });
        group.Play();

        // As with moves, the next step runs on a half-second timer regardless of the animation.
        mMoveResolveTimer = Wait.For(0.5f, () =>
        {
            mMoveResolveTimer = null;
            HandleRemainingTimeRecursive(end);
        });
    }

    /// <summary>
    /// Picks candidates whose row differs from the last target's row. It prefers differences over
    /// 2, then exactly 2, then exactly 1. Example: last row 4 with candidates in rows 4, 5, 6 and 9
    /// returns only the row-9 cell. With only rows 4 and 5 it returns the row-5 cell.
    /// </summary>
    public List<int> FilterCloseToIfPossible(List<int> possible, int last)
    {
        List<int> redPos = new List<int>();
        List<int> orangePos = new List<int>();
        List<int> cleanPossible = new List<int>();

        // The x component of GetDirectionAt is what gets compared here as the row.
        int lastRow = Grid.GetDirectionAt(last).x;
        for (int i = 0; i < possible.Count; i++)
        {
            int diff = lastRow - Grid.GetDirectionAt(possible[i]).x;
            // Candidates in the same row as the last target go into no bucket. They are returned
            // only through the unfiltered fallback.
            if (diff > 2 || diff < -2)
            {
                cleanPossible.Add(possible[i]);
            }
            else if (diff > 1 || diff < -1)
            {
                orangePos.Add(possible[i]);
            }
            else if (diff != 0)
            {
                redPos.Add(possible[i]);
            }
        }

        // The first non-empty bucket wins, so a single far candidate beats many near ones.
        if (cleanPossible.Count > 0)
        {
            return cleanPossible;
        }

        if (orangePos.Count > 0)
        {
            return orangePos;
        }

        if (redPos.Count > 0)
        {
            return redPos;
        }

        // Reached when every candidate shares the last target's row or the list is empty, and then
        // the input comes back unchanged.
        return possible;
    }

    /// <summary>
    /// HandleRemainingMoves helper
    /// </summary>
    public List<int> FlipBoostDirection(GameTile tile)
    {
        List<int> adjacent = new List<int>();
        Logger.Log("Flipping Boost Direction");
        // A Vert tile yields the indices of its row and a Horz tile those of its column, each with
        // the tile's own index passed as the second argument. Any other boost yields an empty
        // list.
        if (tile.Boost == BoostType.Vert) {
            adjacent = Grid.GetIndicesAtRow(Grid.GetRowOfIndex(tile.Index), tile.Index);
        }
        else if (tile.Boost == BoostType.Horz) {
            adjacent = Grid.GetIndicesAtCol(Grid.GetColOfIndex(tile.Index), tile.Index);
        }
        return NullOrLockedFilter(adjacent);
    }

    /// <summary>
    /// Locks the level, queues a star fall for each tile, and on completion resumes the level and
    /// resolves any matches. endAction goes to ProcessMatches when there are matches. Otherwise it
    /// runs directly.
    /// </summary>
    public void HandleStarFall(List<GameTile> tiles, Action endAction = null)
    {
        Globals.Level.Lock();
        ActionGroup group = Game.Instance.TileActions.CreateGroup("StarFall");
        // Lists of two or fewer keep their order.
        if (tiles.Count > 2) {
            Utils.RandomizeList(ref tiles, 0, tiles.Count - 1);
        }

        // nextTime stays 0, so every star fall is queued with the same start offset.
        float nextTime = 0f;
        for (int i = 0; i < tiles.Count; i++) {
            GameTile gt = tiles[i];

            ActionGetters.GetStarFallActions(gt, nextTime, group);
        }

        // Matches are processed through CurrentLevel.Board rather than this instance.
        group.SetCallback(() => {
            Globals.Level.Resume(true, false);
            if (GridEvaluator.EvaluateGrid(-1, -2)) {
                Game.Instance.CurrentLevel.Board.ProcessMatches(endAction);
            }
            else if (endAction != null) {
                endAction();
            }
        });
        group.Play();
    }

    /// <summary>
    /// Plays the removal for the dragged cells, starts a chain reaction from those same cells, and
    /// registers the group so the cascade waits for all chains.
    /// </summary>
    public void HandleDragRemoval(List<int> toRemove, BaseGamePowerup power)
    {
        ActionGroup group = Game.Instance.TileActions.CreateGroup("drag Remove");

        ActionGetters.GetDragRemovalActions(toRemove, group, power);
        // This is the only caller here that passes 0 as the first chain-reaction argument.
        ActionGetters.GetChainReactionActions(0, toRemove);
        Game.Instance.CurrentLevel.Board.RegisterActiveChainActionCallback(group);
        group.Play();
    }

    /// <summary>
    /// Iterates all objectives to mark them as complete, if they had a tile associated.
    /// Adds a letter to the grid tiles/
    /// </summary>
    public void PlaceObjectiveCompleteLetters()
    {
        Logger.Log("Placing Objective Complete letters.", 1);

        // The method unregisters itself from BoardSettled first, so one registration runs it only
        // once.
        Signal.RemoveListener(SigType.BoardSettled, Game.Instance.CurrentLevel.Board.PlaceObjectiveCompleteLetters);

        Game.Instance.CurrentLevel.DropItemManager.HandleActivateSolve();

        // A life span of zero or less places no letters and goes straight to the resume and
        // cascade.
        if (Game.Instance.CurrentLevel.Data.GamePlay.ColorLetterLifeSpan <= 0) {
            EndPlacObjectiveCompleteLetters();
            return;
        }

        // The life span is used as the number of color tiles that should hold a letter. Tiles
        // already lettered count towards it.
        int lettersToAddCount = Game.Instance.CurrentLevel.Data.GamePlay.ColorLetterLifeSpan;
        int tilesAlreadyLettered = 0;
        //See how many letters we already have
        for (int i = 0; i < Globals.Grid.Size; i++) {
            if (Globals.Grid.IsValid(i) && Globals.Grid.GetGameTileAt(i).IsColorTile && Globals.Grid.GetGameTileAt(i).Letter != LetterType.None) {
                tilesAlreadyLettered++;
            }
        }
        //Subtract it from the total one we NEED!
        lettersToAddCount -= tilesAlreadyLettered;

        // Example: a life span of 5 with 2 color tiles already lettered places 3 letters. With 5
        // or more already lettered, it places none.
        if (lettersToAddCount <= 0) {
            EndPlacObjectiveCompleteLetters();
            return;
        }

        ActionGroup group = Game.Instance.TileActions.CreateGroup("AddLetters");

        ActionGetters.GetLetterPlaceActions(lettersToAddCount, group);

        group.SetCallback(() => { EndPlacObjectiveCompleteLetters(); });
        group.Play();


    }

    /// <summary>
    /// Resumes the level and cascades. It runs at every exit of PlaceObjectiveCompleteLetters,
    /// either directly or from the letter group's callback.
    /// </summary>
    private void EndPlacObjectiveCompleteLetters()
    {
        Globals.Level.Resume(true, false);
        CascadeUtil.CascadeTiles();
    }

    /// <summary>
    /// Registers a group as a running chain. Only the completion that brings ActiveChains to zero
    /// clears the chain-evaluated flags and runs customEndAction, or a cascade when none is given.
    /// Example: with two chains registered, the first completion only drops the count to 1, and the
    /// second cascades once.
    /// </summary>
    public void RegisterActiveChainActionCallback(ActionGroup group, Action customEndAction = null)
    {
        ActiveChains++;

        // The callback set here is the one this group runs on completion.
        group.SetCallback(() => {
            ActiveChains--;
            // The count is clamped at zero, so an extra completion cannot leave it negative for
            // later chains.
            if (ActiveChains <= 0) {
                ActiveChains = 0;
                Logger.Log("Cascade From Match Boost Action", 1);
                ClearAllTilesFromChainReactionEvaluated();

                if (customEndAction != null) {
                    customEndAction();
                }
                else {
                    CascadeUtil.CascadeTiles();
                }
            }
        });
    }

    /// <summary>
    /// This function will go to everyGameTile and check to see if it has been evaluated for
    /// CC eligibility. If it has been set to true, then we reset it to false, no questions asked.
    /// This is used as a safequard mechanism so that after a cascade one tile order to match a CC
    /// doesn't confer extra baggage to evalaution logic or cause an infinite CC loop
    /// </summary>
    public void ClearAllTilesFromChainReactionEvaluated()
    {
        // Only cells that pass IsValid are read. Each tile still flagged from chain evaluation is
        // unflagged and unlocked, so it can take part in the next evaluation.
        for (int i = 0; i < Grid.Size; i++) {
            if (Grid.IsValid(i)) {
                GameTile currentTile = Grid.GetGameTileAt(i);

                // Tiles without the flag keep their lock state untouched.
                if (currentTile.ChainEvaluate == true) {
                    currentTile.ChainEvaluate = false;
                    currentTile.Unlock();
                }
            }
        }
    }

    #endregion

    /// <summary>
    /// Swaps two tiles for scripted play. Null tiles are ignored, and the tiles' current indices
    /// are used.
    /// </summary>
    public void ForceSwap(GameTile t1, GameTile t2)
    {
        if (t1 == null || t2 == null) {
            return;
        }

        // force true skips the virus anger and the Move signals, and keeps a swap that makes no
        // match.
        SwapTiles(t1, t1.Index, t2, t2.Index, true);
    }

    /// <summary>
    /// Filters a list of indices down to those that are not empty or locked
    /// </summary>
    public List<int> NullOrLockedFilter(List<int> list)
    {
        // Keeps cells under Block, Virus, Net or FireFly obstacles, cells over Clay deep tiles,
        // and cells holding an unlocked tile. It drops empty cells and locked tiles that none of
        // these rules keep. If a kept tile is the level's active tile, it is quick-released as a
        // side effect.
        List<int> saves = new List<int>();
        for (int i = 0; i < list.Count; i++) {
            ObstacleTile obstacle = Grid.GetObstacleTileAt(list[i]);
            ObstacleTile deep = Grid.GetDeepTileAt(list[i]);
            if(obstacle != null)
            {
                // These obstacle types keep the cell whatever tile sits under them.
                if(obstacle.Type == BoardTileType.Block ||
                        obstacle.Type == BoardTileType.Virus ||
                        obstacle.Type == BoardTileType.Net ||
                        obstacle.Type == BoardTileType.FireFly)
                {
                    saves.Add(list[i]);
                    continue;
                }
            }
            // A Clay deep tile keeps the cell even when it is empty or locked.
            if (deep != null && deep.Type == BoardTileType.Clay) {
                saves.Add(list[i]);
            }
            else if (Grid.GetGameTileAt(list[i]) != null && !Grid.GetGameTileAt(list[i]).Locked) {
                // The player's held tile is released so it can be targeted without a conflict.
                if (Game.Instance.CurrentLevel.ActiveTileIndex == list[i]) {
                    Game.Instance.CurrentLevel.QuickReleaseActiveTile();
                }

                saves.Add(list[i]);
            }
        }

        return saves;
    }

    /// <summary>
    /// Applies the bulk damage to all pieces, for a match or one col or row
    /// </summary>
    public void ApplyBulkDamage(List<int> list, DamageType damageType, GameTileType sourceType, ActionSet set)
    {
        // Indices off the board are skipped. Each remaining cell takes one point of damage of the
        // given type, with its action added to the shared set.
        for (int i = 0; i < list.Count; i++) {
            if (Grid.IsOnBoard(list[i])) {
                Grid.ApplyDamage(list[i], damageType, sourceType, 1, set);
            }
        }
    }

    //BEGIN EDITOR FUNCTIONS

    public GameTile SetGameTile(int index, BoardTileType boardType, GameTileType type, BoostType boost, bool rand)
    {
        if (index > Grid.Size) {
            return null;
        }

        // Replaces whatever tile is in the cell with a new one for the editor.
        GameTile t = Grid.GetGameTileAt(index);
        if (t != null) {
            // An Item's letter is handed back to the quote before the tile goes, so it is not
            // lost.
            if (t.Type == GameTileType.Item) {
                LetterType lt = t.Letter;
                Game.Instance.CurrentLevel.Quote.ReturnLetter(lt);
            }
            // The old tile is destroyed with collection turned on, so its goal and color
            // bookkeeping runs.
            DestroyTileObject(t, index, true);
        }

        // Boost and rand are set again after creation, and the sprite is redrawn to show them.
        GameTile gt = CreateTileOnGrid(type, index, boost, rand);
        gt.Boost = boost;
        gt.Random = rand;
        gt.SetSprite();

        return gt;
    }

    #region MOVE LAYOUT

    public void HideBoard(float delay = 0)
    {
        // Cascade animations are stopped first, so no tile keeps moving on its own while its
        // parent slides.
        for (int i = 0; i < Globals.Grid.Size; i++) {
            GameTile t = Globals.Grid.GetGameTileAt(i);
            if (t != null) {
                t.StopCurrentCascadeAnimationOnly();
            }
        }

        // distance is the bottom of the "Game" view minus the top edge of the grid's first cell.
        // Example: a bottom of -6, a first-cell y of 4 and a square height of 1 give -11.
        float botLeft = Utils.WorldBottomLeft("Game").y;
        float gridTop = Globals.Grid.GetPositionOf(0).y + Globals.Grid.SquareDimensions.y;
        float distance = botLeft - gridTop;

        TweenComp tc = Tween.CreateComp("HideBoard");
        // All four parents get the same 0.6 second EaseInBack clip with the same delay, so board,
        // tiles, obstacles and deep tiles move as one.
        tc.AddSequence(mGridParent, null, delay).AddClip(Tween.MoveTo(new Vector3(0, distance, 0), 0.6f, EaseType.EaseInBack, 0, true));
        tc.AddSequence(mBoardParent, null, delay).AddClip(Tween.MoveTo(new Vector3(0, distance, 0), 0.6f, EaseType.EaseInBack, 0, true));
        tc.AddSequence(mObstacleParent, null, delay).AddClip(Tween.MoveTo(new Vector3(0, distance, 0), 0.6f, EaseType.EaseInBack, 0, true));
        tc.AddSequence(mDeepParent, null, delay).AddClip(Tween.MoveTo(new Vector3(0, distance, 0), 0.6f, EaseType.EaseInBack, 0, true));
        tc.Play();
    }

    /// <summary>
    /// Turns the highlight off for the tile in each playable cell.
    /// </summary>
    public void UnhighlightAllTiles()
    {
        for (int i = 0; i < Grid.Size; i++) {
            if (Grid.IsPlayable(i)) {
                Grid.GetGameTileAt(i).Highlight(false);
            }
        }
    }

    /// <summary>
    /// Returns the center of the playable board
    /// </summary>
    public Vector2 GetBoardCenter()
    {
        // With no grid this returns the origin.
        if (mGrid == null) {
            return Vector2.zero;
        }
        // Rows run downward as negative y. Example: on-board rows 1 to 6 and columns 0 to 7 with
        // 1x1 squares give a height of 6, a width of 8 and a top-left of (0, -1). The center is
        // then (4, -3) + (0, -1) = (4, -4).
        return new Vector2(GetBoardWidth() / 2f, -GetBoardHeight() / 2f) + GetBoardTopLeft();
    }

    /// <summary>
    /// The span covers only the rows that contain on-board cells, so empty margin rows add nothing.
    /// </summary>
    public float GetBoardHeight()
    {
        return (1 + GetBoardBotRow() - GetBoardTopRow()) * mGrid.SquareDimensions.y;
    }

    /// <summary>
    /// The same span rule, applied to columns.
    /// </summary>
    public float GetBoardWidth()
    {
        return (1 + GetBoardRightCol() - GetBoardLeftCol()) * mGrid.SquareDimensions.x;
    }

    /// <summary>
    /// Column times square width gives x, and minus row times square height gives y.
    /// </summary>
    public Vector2 GetBoardTopLeft()
    {
        Vector2 p = new Vector2(GetBoardLeftCol() * mGrid.SquareDimensions.x, -(GetBoardTopRow() * mGrid.SquareDimensions.y));
        return p;
    }

    /// <summary>
    /// Returns the first row, from the top, with any on-board cell. If there is none, it returns -1
    /// and logs an error, and the size and center math above then works from -1.
    /// </summary>
    public int GetBoardTopRow()
    {
        int ret = -1;
        for (int i = 0; i < mGrid.Height; i++) {
            List<int> row = mGrid.GetIndicesAtRow(i);
            for (int k = 0; k < row.Count; k++) {
                if (mGrid.IsOnBoard(row[k])) {
                    ret = i;
                    break;
                }
            }
            if (ret >= 0) {
                break;
            }
        }

        // -1 means the grid holds no on-board cell at all.
        if (ret < 0) {
            Logger.Log("Error! Could not find the first row of the grid!", 3);
        }

        return ret;
    }

    /// <summary>
    /// Mirrors GetBoardTopRow, scanning from the last row upward.
    /// </summary>
    public int GetBoardBotRow()
    {
        int ret = -1;
        for (int i = mGrid.Height - 1; i >= 0; i--) {
            List<int> row = mGrid.GetIndicesAtRow(i);
            for (int k = 0; k < row.Count; k++) {
                if (mGrid.IsOnBoard(row[k])) {
                    ret = i;
                    break;
                }
            }
            if (ret >= 0) {
                break;
            }
        }

        if (ret < 0) {
            Logger.Log("Error! Could not find the last row of the grid!", 3);
        }

        return ret;
    }

    /// <summary>
    /// Returns the first column, from the left, with any on-board cell, or -1 with an error if
    /// there is none.
    /// </summary>
    public int GetBoardLeftCol()
    {
        int ret = -1;

        for (int i = 0; i < mGrid.Width; i++) {
            List<int> col = mGrid.GetIndicesAtCol(i);
            for (int k = 0; k < col.Count; k++) {
                if (mGrid.IsOnBoard(col[k])) {
                    ret = i;
                    break;
                }
            }
            if (ret >= 0) {
                break;
            }
        }

        if (ret < 0) {
            Logger.Log("Error! Could not find the first col of the grid!", 3);
        }

        return ret;
    }

    /// <summary>
    /// Mirrors GetBoardLeftCol, scanning from the last column leftward.
    /// </summary>
    public int GetBoardRightCol()
    {
        int ret = -1;

        for (int i = mGrid.Width - 1; i >= 0; i--) {
            List<int> col = mGrid.GetIndicesAtCol(i);
            for (int k = 0; k < col.Count; k++) {
                if (mGrid.IsOnBoard(col[k])) {
                    ret = i;
                    break;
                }
            }
            if (ret >= 0) {
                break;
            }
        }

        if (ret < 0) {
            Logger.Log("Error! Could not find the last col of the grid!", 3);
        }

        return ret;
    }

    /// <summary>
    /// Reduces a drag vector to one cardinal step by its dominant axis, and ties go horizontal.
    /// Example: (0.3, 0.5) gives (0, 1), (0.5, 0.5) gives (1, 0), (0.2, -0.9) gives (0, -1), and
    /// (0, 0) gives (-1, 0).
    /// </summary>
    public static Direction GetNormalizedDirectionFromVector(Vector2 v)
    {
        Direction dir;
        // Zero y counts with the upward half. A horizontal result falls to -1 whenever x is not
        // above zero.
        if (v.y >= 0) {
            if (v.y > Mathf.Abs(v.x)) {
                dir = new Direction(0, 1);
            }
            else {
                dir = new Direction(v.x > 0 ? 1 : -1, 0);
            }
        }
        else if (v.y < -Mathf.Abs(v.x)) {
            dir = new Direction(0, -1);
        }
        else {
            dir = new Direction(v.x > 0 ? 1 : -1, 0);
        }

        return dir;
    }

    #endregion

    #region DEBUGGING

    public void PrintLayoutData()
    {
    }

    #endregion
}
