using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Dialog for editing the board's tiles, top-row spawners and dispensers. Edits are written to
/// LevelEditor.Instance.mThisLevel in SaveData on Exit.
/// </summary>
public class TileEditorController : DialogController {

    public GameObject TilesContainer;

    public GameObject TilesDrawer;

    /// <summary>
    /// Button sizes are fractions of the drawer in anchor units (0 to 1). They are set in
    /// Initialize.
    /// </summary>
    float buttonHeight;
    float buttonWidth;

    //added to fill top of the grid, no longer randomly placed
    public List<Image> Spawners;

    /// <summary>
    /// Starts at 0. It is the key into tilesData and tileButtons.
    /// </summary>
    private int mSelected;

    private float screenRatio;

    private TileEditorData mEditTiles;

    //store Tile Sprite Data to call on when changing tile
    private Dictionary<int, TileEditData> tilesData = new Dictionary<int, TileEditData>();
    private Dictionary<int, GameObject> tileButtons = new Dictionary<int, GameObject>();

    //spawn top of the board or not
    private List<bool> spawners = new List<bool>();

    //data corresponding to Dispensers
    private Dictionary<int, SpawnData> mDispensers = new Dictionary<int, SpawnData>();

    //vertical gap between tiles - removing for pixel fit asthetics
    private float vertGap = 0.005f;
    //horizontal gap between tiles
    private float horzGap = 0.01f;

    //material grid slot tiles
    public List<RectTransform> Columns;

    /// <summary>
    /// SetGridLines indexes Rows with the same i as Columns, so Rows needs at least Columns.Count
    /// entries.
    /// </summary>
    public List<RectTransform> Rows;

    //number of tile in width
    private int columns = 12;

    //number of tiles in height
    private int rows = 5;

    public Color Color1
    {
        // Color1 to Color9 mirror spawners[0] to spawners[8]. An enabled column gets the highlight
        // colour; a disabled or missing one is grey.
        get { return spawners.Count > 0 && spawners[0] ? Utils.PSDColor(120,255,182) : Color.gray; }
    }

    public Color Color2
    {
        get { return spawners.Count > 1 && spawners[1] ? Utils.PSDColor(120, 255, 182) : Color.grey; }
    }

    public Color Color3
    {
        get { return spawners.Count > 2 && spawners[2] ? Utils.PSDColor(120, 255, 182) : Color.grey; }
    }

    public Color Color4
    {
        get { return spawners.Count > 3 && spawners[3] ? Utils.PSDColor(120, 255, 182) : Color.grey; }
    }

    public Color Color5
    {
        get { return spawners.Count > 4 && spawners[4] ? Utils.PSDColor(120, 255, 182) : Color.grey; }
    }

    public Color Color6
    {
        get { return spawners.Count > 5 && spawners[5] ? Utils.PSDColor(120, 255, 182) : Color.grey; }
    }

    public Color Color7
    {
        get { return spawners.Count > 6 && spawners[6] ? Utils.PSDColor(120, 255, 182) : Color.grey; }
    }

    public Color Color8
    {
        get { return spawners.Count > 7 && spawners[7] ? Utils.PSDColor(120, 255, 182) : Color.grey; }
    }

    public Color Color9
    {
        get { return spawners.Count > 8 && spawners[8] ? Utils.PSDColor(120, 255, 182) : Color.grey; }
    }

    public bool ShowSpawners
    {
        get;
        set;
    }

    public override bool Initialize(string name)
    {
        base.Initialize(name);

        mEditTiles = new TileEditorData();

        ShowSpawners = false;

        screenRatio = Utils.ScreenRatio();

        AdjustDrawerSize();

        // Starts 500 units down; Enter slides it up by the same 500.
        MoveBy(this.gameObject, new Vector3(0, -500, 0));

        var canvasScaler = SceneManager.Instance.UIParent.GetComponent<CanvasScaler>();

        //calculate button width
        buttonWidth = (1.0f - horzGap * (columns - 1)) / columns;
        //calculate button height
        buttonHeight = (1.0f - vertGap * (rows - 1)) / rows;

        // Button sizes must exist before this, because GetAnchoredMin and GetAnchoredMax use them.
        // Width = (1 - 0.01*11)/12 ≈ 0.0742 and height = (1 - 0.005*4)/5 = 0.196.
        CreateEditorButtons();
        // Needs a loaded CurrentLevel and at least mThisLevel.Width entries in Spawners.
        CreateSpawnerButtons();

        // Runs last. It may clear tiles and remove spawn entries from the level.
        CreateInitialDispensers();
        return true;
    }

    public override void Terminate()
    {
        // Also removed in Exit. Repeating it here covers termination without an Exit.
        Signal.RemoveListener<int>(SigType.TileSelect, SetTileHandler);
        base.Terminate();
    }

    public override void Enter()
    {
        base.Enter();

        //hide current information - tile counts etc
        DialogManager.Instance.Remove("MinInfoDialog");

        SlideUp(gameObject, 500, 0.25f, Entered, 0f, EaseType.EaseOutQuart);

        //shift the camera so that the board is still visible
        var camObject = CameraManager.Instance.GetCameraObject("Game");
        var camPos = camObject.transform.position;
        var yUIcamEdge = Utils.WorldTopRight("Game").y;
        var size = CameraManager.Instance.OrthographicViewSize;

        // Camera y = -size + tile width, with the tile width scaled by 0.85 at ratios of 0.65 or
        // less. For example, size 5 and tile width 1 give -4 on a wider screen.
        float diffY = (-size + (Game.Instance.GridDimensions.x) * ((screenRatio > 0.65f) ? 1 : 0.85f));

        var desPos = new Vector3(camPos.x, diffY, camPos.z);

        camObject.transform.position = desPos;

        SetGridLines();

        //register signalhandler for selecting a tile
        Signal.AddListener<int>(SigType.TileSelect, SetTileHandler, true);

        // Swaps random-spawn tiles to the "RandomTile" sprite. Exited reverts them.
        SetRandomTiles();
    }

    public override void Entered()
    {
        base.Entered();

        // Spawners show only after the slide-in has finished.
        ShowSpawners = true;
    }

    public override void Exit(bool terminate)
    {
        base.Exit(terminate);

        //show current information - tile counts etc
        DialogManager.Instance.Show("MinInfoDialog");

        //save information to level data
        SaveData();

        ShowSpawners = false;

        // SaveData above runs before the slide-out, while the board still holds the edits.
        SlideDown(gameObject, 500, 0.25f, Exited, 0f, EaseType.EaseOutQuad);

        //deregister signal for changing selecting tile
        Signal.RemoveListener<int>(SigType.TileSelect, SetTileHandler);
    }

    public override void Exited()
    {
        base.Exited();
        //revert changes back to random tile sprite
        if (Game.Instance.CurrentLevel != null)
        {
            // The revert needs a level whose grid can be walked.
            RevertRandomTiles();
        }
    }

    private void AdjustDrawerSize()
    {
        if (TilesDrawer == null)
        {
            return;
        }

        var drawerTransform = TilesDrawer.GetComponent<RectTransform>();
        //adjust the size of the board to allow enough room to place tiles
        drawerTransform.sizeDelta = new Vector2(0, 400);

        //move size
        drawerTransform.anchoredPosition = new Vector2(0, 200);
    }

    private void CreateEditorButtons()
    {
        for (var i = 0; i < mEditTiles.Tiles.Count; i++)
        {
            AddNewButtonTile(i, mEditTiles.Tiles[i].Image);

            // tilesData and tileButtons share index i as key. Dictionary.Add throws on a repeated
            // key, so this must run only once.
            tilesData.Add(i, mEditTiles.Tiles[i]);
        }
    }

    private void CreateSpawnerButtons()
    {
        // One spawner per level column. Spawners must hold at least Width images.
        for (var i = 0; i < LevelEditor.Instance.mThisLevel.Width; ++i)
        {

            //get the position of the tile - need it in 2D
            var pos = Game.Instance.CurrentLevel.Board.Grid.GetPositionOf(new Direction(i,0));

            //convert the 2D position into the UI position
            var position = CameraManager.Instance.FromCameraToCamera(pos, "Game", "UI");

            // Filled as true here, then overwritten from IsSpawnerAt in the loop below.
            spawners.Add(true);

            Spawners[i].GetComponent<RectTransform>().position = position;

            var pPos = Spawners[i].GetComponent<RectTransform>().anchoredPosition;

            // Keeps the projected x of the column and pins y to 5.
            Spawners[i].GetComponent<RectTransform>().anchoredPosition = new Vector3(pPos.x,5,0);

        }


        for (int i = 0; i < spawners.Count; ++i)
        {
            spawners[i] = LevelEditor.Instance.mThisLevel.IsSpawnerAt(i);
        }

    }

    /// <summary>
    /// Create dispensers based on the spawndata from level and ObstacleTiles
    /// </summary>
    private void CreateInitialDispensers()
    {
        //because spawndata can be a couple different tile types, we iterate through and update the data
        for (int i = LevelEditor.Instance.mThisLevel.SpawnTiles.Count - 1; i >= 0; --i)
        {

            // The loop runs backwards, so RemoveAt(i) never shifts entries still to be visited.
            if (LevelEditor.Instance.mThisLevel.SpawnTiles[i].IsDispenser)
            {
                var index = LevelEditor.Instance.mThisLevel.SpawnTiles[i].DispenserIndex;

                var oTile = Globals.Grid.GetObstacleTileAt(index);

                // A spawn entry whose tile is not a dispenser is removed from the level, and that
                // tile is cleared.
                if (oTile == null || oTile.Type != BoardTileType.Dispenser)
                {
                    TileEditUtil.ClearTile(index);
                    LevelEditor.Instance.mThisLevel.SpawnTiles.RemoveAt(i);
                    continue;
                }
                // Add throws if two spawn entries share a DispenserIndex.
                mDispensers.Add(index, LevelEditor.Instance.mThisLevel.SpawnTiles[i]);
            }
        }

        //make sure there are no Stray dispensers on the board
        for (int i = 0; i < LevelEditor.Instance.mThisLevel.Grid.Count; ++i)
        {
            //found a dispenser, not contained in dispensers, Clear that tile
            if (LevelEditor.Instance.mThisLevel.Grid[i].Board == BoardTileType.Dispenser && !mDispensers.ContainsKey(i))
            {
                // A board dispenser with no spawn data is cleared.
                TileEditUtil.ClearTile(i);
            }
        }
    }

    /// <summary>
    /// Positions grid lines within the camera view so that pixels line up
    /// </summary>
    private void SetGridLines()
    {

        // The diagonal tile (i, i) gives both the x of column i and the y of row i. Shifting by
        // half a tile moves to the tile's top-left edge.
        for (int i = 0; i < Columns.Count; ++i)
        {

            //get the position of the tile - need it in 2D
            var pos = Game.Instance.CurrentLevel.Board.Grid.GetPositionOf(new Direction(i, i));

            //we want the edges of the tiles
            pos -= new Vector3(Game.Instance.GridDimensions.x * 0.5f, -Game.Instance.GridDimensions.x * 0.5f, 0);

            //convert the 2D position into the UI position
            var position = CameraManager.Instance.FromCameraToCamera(pos, "Game", "UI");

            var camPosition = CameraManager.Instance.FromCameraToCamera(pos, CameraManager.Instance.GetCamera("Game"), CameraManager.Instance.GetCamera("UI"));

            var v = CameraManager.Instance.GetCamera("UI").WorldToViewportPoint(camPosition);

            var sizeDel = DialogManager.Instance.UISize;

            // Viewport 0 to 1 times UISize gives UI units. v.x 0.25 with a width of 1080 gives
            // 270.
            var yPoint = v.y * sizeDel.y;
            var xPoint = v.x * sizeDel.x;

            Columns[i].GetComponent<RectTransform>().anchoredPosition = new Vector2(xPoint, 0);

            Rows[i].GetComponent<RectTransform>().anchoredPosition = new Vector2(0, yPoint);

        }
    }

    private void AddNewButtonTile(int index, Sprite sprite)
    {

        //create new tile - UI stuff
        var rTileController = DialogManager.Instance.AddModuleOld("TileEditButton", this, TilesContainer);

        GameObject tileObject = rTileController.gameObject;

        // ChangeSpriteAt looks buttons up by this index.
        tileButtons.Add(index, tileObject);

        //rect transfrom of instantiated prefab
        var rectTransform = tileObject.GetComponent<RectTransform>();

        //anchor position within its parent
        rectTransform.anchoredPosition = Vector2.zero;

        //adjust the size relative to the parent
        rectTransform.sizeDelta = new Vector2(0, 0);

        //set the scale relative to the parent
        rectTransform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

        //set the minimum anchor
        rectTransform.anchorMin = GetAnchoredMin(index);

        //set the maximum anchor
        rectTransform.anchorMax = GetAnchoredMax(index);

        // With sizeDelta zero, the button exactly fills its anchor rectangle inside
        // TilesContainer.
        var button = tileObject.GetComponent<Button>();

        //the button image
        var image = tileObject.transform.GetChild(1).gameObject.GetComponent<Image>();

        // Child 1 of the prefab is the tile image. Child 2 is the selection marker that
        // ChangeSpriteAt toggles.
        image.sprite = sprite;

        //add click listener to button the button to call a function with the event
        button.onClick.AddListener(() =>
        {
            // index is captured per call, so each button selects its own tile.
            SelectEditTile(index);
        });

    }

    public void SelectEditTile(int index)
    {

        //Ignore tile changes if a modal is active
        if (DialogManager.Instance.ModalActive)
        {
            return;
        }

        //revert sprite back to normal
        if (tilesData.ContainsKey(mSelected))
        {
            // Only a previous selection with a button is unmarked.
            ChangeSpriteAt(mSelected, true);
        }


        //store this as our current selection
        mSelected = index;

        //change the sprite
        ChangeSpriteAt(mSelected, false);
    }

    public void SetTileHandler(int i)
    {
        //Ignore tile changes if a modal is active
        if (DialogManager.Instance.ModalActive)
        {
            return;
        }

        // A negative index means no board tile, so it is ignored.
        if (i < 0)
        {
            return;
        }
        //make sure this index is valid
        if (!tilesData.ContainsKey(mSelected))
        {
            Logger.Log("Tiles Data does not contain: " + mSelected, LogType.Warning);
            return;
        }

        var data = tilesData[mSelected];

        //set the tile
        TileEditUtil.SetTile(i, data);

    }

    /// <summary>
    /// change selection indicator sprite
    /// </summary>
    private void ChangeSpriteAt(int id, bool rest = true)
    {

        //object to change sprite
        var oldButton = tileButtons[id];
        // rest true hides the selection marker; false shows it.
        oldButton.transform.GetChild(2).gameObject.GetComponent<Image>().enabled = !rest;
    }

    public void TogleSpawner(GameObject go)
    {
        // The object name is a 1-based column number, so "3" toggles spawners[2].
        int col = Utils.StringToInt(go.name, 0);

        if (spawners.Count > col - 1)
        {
            var newState = !spawners[col - 1];
            spawners[col - 1] = newState;
        }
    }
    private void SetSpawner(int col, bool active)
    {
        // col is 0-based.
        spawners[col] = active;
    }

    /// <summary>
    /// Create dispenser at given index and update manager date - only call for top
    /// </summary>
    /// <param name="index">Index.</param>
    public void CreateDispenser(int index)
    {
        // An existing dispenser keeps its settings.
        if (mDispensers.ContainsKey(index))
        {
            return;
        }
        //create dispenser data with default values
        var data = new SpawnData(index, DispenseType.Lilly, 3, 1);

        //add to array
        mDispensers.Add(index, data);

        // The explicit cast throws if the obstacle there is some other type. It gives null if
        // there is no obstacle.
        var dispenser = (DispenserObstacle)Globals.Grid.GetObstacleTileAt(index);
        if (dispenser != null)
        {
            dispenser.SetEditorSpawnSettings(data);

            //change sprite to show dispenser
            dispenser.SetSprite();
        }

        // A top-row dispenser switches its column's spawner off. DestroyDispenser switches it back
        // on.
        if (Globals.Grid.IsAtTop(index))
        {
            SetSpawner(Globals.Grid.GetColOfIndex(index), false);
        }
    }

    public void DestroyDispenser(int index)
    {

        if (!mDispensers.ContainsKey(index))
        {
            return;
        }
        //remove the dispenser
        mDispensers.Remove(index);
        if (Globals.Grid.IsAtTop(index))
        {
            SetSpawner(Globals.Grid.GetColOfIndex(index), true);
        }
    }

    // calculates the tile anchor minimum
    private Vector2 GetAnchoredMin(int i)
    {
        

        // Tiles fill rows from the top. With 12 columns, i = 13 is column 1 in row 1: minX =
        // 0.0842 and minY = 1 - 0.196 - 0.201 = 0.603.
        float minX = ((i % columns)) * (buttonWidth + horzGap);
        float minY = 1 - buttonHeight - ((i / columns) * (buttonHeight + vertGap));

        return new Vector2(minX, minY);
    }

    // calculates the tile anchor maximum
    private Vector2 GetAnchoredMax(int i)
    {
        //minimum anchor
        var minV = GetAnchoredMin(i);

        //maximum anchors
        minV.x += buttonWidth;
        // The maximum corner is the minimum plus one button size.
        minV.y += buttonHeight;

        return minV;
    }

    private void SetRandomTiles()
    {
        var grid = Game.Instance.CurrentLevel.Board.Grid;

        for (int i = 0; i < grid.Size; ++i)
        {
            var oTile = grid.GetObstacleTileAt(i);
            if (oTile == null)
            {
                continue;
            }

            if (!oTile.RandomSpawn)
            {
               continue;
            }

            var gTile = grid.GetGameTileAt(i);
            if (gTile == null)
            {
                continue;
            }

            gTile.SetSpriteTo("RandomTile");
        }

    }

    private void RevertRandomTiles()
    {

        
        var grid = Game.Instance.CurrentLevel.Board.Grid;

        for (int i = 0; i < grid.Size; ++i)
        {
            var oTile = grid.GetObstacleTileAt(i);
            if (oTile == null)
            {
                continue;
            }

            if (!oTile.RandomSpawn)
            {
                continue;
            }

            var gTile = grid.GetGameTileAt(i);
            if (gTile == null)
            {
                continue;
            }
            Logger.Log("Restoring Random Sprite at " + i);
            // Restores the tile's own sprite over "RandomTile".
            gTile.SetSprite();
        }
    }

    public SpawnData GetDispenserAt(int index)
    {
        if (!mDispensers.ContainsKey(index))
        {
            // Returns null when the index has no dispenser.
            return null;
        }

        return mDispensers[index];
    }   

    private void SaveData()
    {

        List<SpawnerData> spawnSetting = new List<SpawnerData>();
        for (int i = 0; i < spawners.Count; ++i)
        {
            LevelEditor.Instance.mThisLevel.SetSpawnerData(i, spawners[i]);
        }

        //make sure dispensers are cleared before saving
        LevelEditor.Instance.mThisLevel.ClearDispensers();

        // The level's dispensers are fully replaced by mDispensers after ClearDispensers.
        foreach (var disp in mDispensers.Values)
        {
            LevelEditor.Instance.mThisLevel.AddDispenser(disp);
        }

        // The grid snapshot is taken from the live board, so it includes every tile edit.
        LevelEditor.Instance.mThisLevel.Grid = Game.Instance.CurrentLevel.Board.Grid.GetGridData();
    }
}
