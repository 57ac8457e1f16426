/*
 * Describes a playable level for saving and loading: board size, a grid of tiles, spawn rules,
 * objectives, star goals and gameplay settings. Much of it is packed into ints through BitUtil:
 * each GameTileData packs one cell into Data, each SpawnData packs a spawner's identity into Tile
 * and its drop limits into Drop, and NewSpawnerData keeps one bit per column. LevelData is built
 * either from NewLevelData, converting its grid and spawn entries one by one, or from raw parts,
 * and InitializeLists fills any null members so later calls such as ClearDispensers or
 * GetSpawnTileData have lists to walk.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

[Serializable]
public class LevelData
{
    public long ID;
    public int Version;
    public string Name;
    public int Height, Width;

    /// <summary>
    /// Holds both color spawn entries and dispensers in one list, told apart by
    /// SpawnData.IsDispenser.
    /// </summary>
    public List<SpawnData> SpawnTiles;
    public NewSpawnerData Spawners;
    public List<GameTileData> Grid;
    public List<TileGroupData> Groups;
    public List<PowerUpType> BlockedPowers;
    public ThemeType Theme;


    /** SECTION: Objective List **/
    public List<ObjectiveData> Objectives; //objectives or goals
    /** END SECTION: Objective List -- **/

    public GamePlayData GamePlay;


    /** SECTION: Minimum Moves **/
    public List<int> StarGoals;
    /** END SECTION: Minimum Moves -- **/

    public LevelModeType Mode;
    public int ExcludeBoosters;

    public LevelData() {

    }

    /// <summary>
    /// Grid and SpawnTiles are rebuilt as new lists with each element converted, and GamePlay
    /// becomes a new GamePlayData; the other fields are assigned straight from data, and Groups is
    /// not set so it stays null.
    /// </summary>
    public LevelData(NewLevelData data) {
        ID = data.ID;
        Version = data.Version;
        Name = data.Name;
        Height = data.Height;
        Width = data.Width;
        BlockedPowers = data.BlockedPowers;
        Theme = data.Theme;
        Objectives = data.Objectives;
        GamePlay = new GamePlayData(data.GamePlay);
        StarGoals = data.StarGoals;
        Mode = data.Mode;
        ExcludeBoosters = data.ExcludeBoosters;
        Grid = new List<GameTileData>();
        Spawners = data.Spawners;
        for (int i = 0; i < data.Grid.Count; i++)
        {
            Grid.Add(new GameTileData(data.Grid[i]));
        }
        SpawnTiles = new List<SpawnData>();
        for (int i = 0; i < data.SpawnTiles.Count; i++)
        {
            SpawnTiles.Add(new SpawnData(data.SpawnTiles[i]));
        }
    }

    /// <summary>
    /// The grid gets its own list holding the same tile objects as board, and null objectives or
    /// star goals become empty lists. GamePlay is always null at this point, so a new GamePlayData
    /// is always made, while BlockedPowers, SpawnTiles and Spawners stay null until InitializeLists
    /// runs.
    /// </summary>
    public LevelData(long id, string name, int area, int width, int height, 
                     List<GameTileData> board, List<ObjectiveData> obj, List<int> stars)
    {
        ID = id;
        Name = name;
        Width = width;
        Height = height;
        Grid = new List<GameTileData>();
        Grid.AddRange(board);
        if (obj == null)
            Objectives = new List<ObjectiveData>();
        else
            Objectives = obj;
        if (stars == null)
            StarGoals = new List<int>();
        else
            StarGoals = stars;
        if (GamePlay == null)
            GamePlay = new GamePlayData();
    }

    /// <summary>
    /// Replaces only null members, so it can be called on loaded data without losing anything
    /// already there.
    /// </summary>
    public void InitializeLists()
    {
        if (Objectives == null)
            Objectives = new List<ObjectiveData>();
        if (StarGoals == null)
            StarGoals = new List<int>();
        if (Grid == null)
            Grid = new List<GameTileData>();
        if (BlockedPowers == null)
            BlockedPowers = new List<PowerUpType>();
        // A level with no spawn entries gets all seven colors, each active with GrossInterval 0
        // and Weight 10 through the four-argument SpawnData constructor.
        if (SpawnTiles == null)
        {
            SpawnTiles = new List<SpawnData>();
            SpawnTiles.Add(new SpawnData(GameTileType.Blue, true, 0, 10));
            SpawnTiles.Add(new SpawnData(GameTileType.Yellow, true, 0, 10));
            SpawnTiles.Add(new SpawnData(GameTileType.Green, true, 0, 10));
            SpawnTiles.Add(new SpawnData(GameTileType.Orange, true, 0, 10));
            SpawnTiles.Add(new SpawnData(GameTileType.Pink, true, 0, 10));
            SpawnTiles.Add(new SpawnData(GameTileType.Purple, true, 0, 10));
            SpawnTiles.Add(new SpawnData(GameTileType.Red, true, 0, 10));
        }
        if (GamePlay == null)
            GamePlay = new GamePlayData();

        if (Spawners == null)
            Spawners = new NewSpawnerData();
    }

    /// <summary>
    /// Needs Spawners to be non-null, so InitializeLists must run first when it may be missing;
    /// 0x1FF is 511, bits 0 to 8.
    /// </summary>
    public void SetDefaultSpawners() {
        Spawners.Spawners = 0x1FF; // 9 bits on == 9 columns have spawners 
    }

    public NewSpawnerData GetSpawnData() {
        return Spawners;
    }

    public void SetSpawnerData(int col, bool val) {
        Spawners.SetColumn(col, val);
    }

    public bool IsSpawnerAt(int col)
    {
        return Spawners.IsSpawnerAt(col);
    }

    /// <summary>
    /// Walks backwards so RemoveAt does not shift entries not yet checked; color spawn entries are
    /// kept.
    /// </summary>
    public void ClearDispensers()
    {
        for (int i = SpawnTiles.Count -1; i >=0; i--)
        {
            if (SpawnTiles[i].IsDispenser)
            {
                SpawnTiles.RemoveAt(i);
            }
        }        
    }

    public void AddDispenser(SpawnData dispenser)
    {
        SpawnTiles.Add(dispenser);
    }

    /// <summary>
    /// Searches from the end, so if two dispensers share an index the one added last is returned;
    /// null when none matches.
    /// </summary>
    public SpawnData GetDispenserAt(int index)
    {
        for (int i = SpawnTiles.Count -1; i >= 0 ; i--)
        {
            if (SpawnTiles[i].IsDispenser && SpawnTiles[i].DispenserIndex == index)
            {
                return SpawnTiles[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Returns the first entry whose Type matches, or null when no entry does.
    /// </summary>
    public SpawnData GetSpawnTileData(GameTileType tile) {
        for (int i = 0; i < SpawnTiles.Count; i++) {
            if (SpawnTiles[i].Type == tile)
                return SpawnTiles[i];
        }

        return null;
    }

    /// <summary>
    /// Turns off the spawn entry for the objective's color when that entry is flagged
    /// StopWhenObjectiveIsMet; an objective that maps to None, or a color without an entry, changes
    /// nothing.
    /// </summary>
    public void ObjectiveMet(ObjectiveType obj)
    {
        GameTileType colorType = GameUtils.GetGameTileTypeFromObjectiveType(obj);
        if (colorType == GameTileType.None)
        {
            return;

        }
        SpawnData data = GetSpawnTileData(colorType);
        if (data == null)
        {
            return;

        }
        if (data.StopWhenObjectiveIsMet)
            data.Active = false;
    }

}

/// <summary>
/// Keeps one bit per board column, set when that column has a spawner; a new instance starts with
/// columns 0 to 8 on.
/// </summary>
[Serializable]
public class NewSpawnerData
{
    public int Spawners;

    public NewSpawnerData() {
        Spawners = 511; // 9 bits on == 9 columns have spawners 
    }

    /// <summary>
    /// Changes only the bit for col, leaving other columns as they were.
    /// </summary>
    public void SetColumn(int col, bool on) {
        BitUtil.SetBits(col, on, ref Spawners);
    }

    public bool IsSpawnerAt(int col)
    {
        return BitUtil.ReadBitsAsBool(col, Spawners);
    }
}

/// <summary>
/// Packs one board cell into the 32 bits of Data: bit 0 randomizable, bit 1 edge fall, bits 2 to 7
/// board type, 8 to 13 deep type, 14 to 20 tile color, 21 to 25 boost, 26 to 29 obstacle settings
/// and 30 to 31 deep settings. Each setter rewrites only its own bits, so properties can be set in
/// any order.
/// </summary>
[Serializable]
public class GameTileData
{
    public int Data;

    public GameTileData() {

    }
    
    /// <summary>
    /// Copies the packed int as is, so the cell keeps exactly the bits NewGameTileData held.
    /// </summary>
    public GameTileData(NewGameTileData data) {
        Data = data.Data;
    }

    /// <summary>
    /// Data starts at 0 and each property writes its own field, so every part of the cell comes
    /// from the arguments.
    /// </summary>
    public GameTileData(BoardTileType bt, GameTileType gt, BoardTileType deep, BoostType tb, bool rand, int obsSettings, int deepSettings = 0, bool edgeFall = false)
    {
        this.Rand = rand;
        this.Board = bt;
        this.Deep = deep;
        this.Tile = gt;
        this.Boost = tb;
        this.ObstacleSettings = obsSettings;
        this.DeepSettings = deepSettings;
        this.IsEdgeFall = edgeFall;
    }

    /// <summary>
    /// Same as the other constructor, but the obstacle setting comes from converting settings with
    /// Utils.StringToInt and DeepSettings is always 0.
    /// </summary>
    public GameTileData(BoardTileType bt, GameTileType gt, BoardTileType deep, BoostType tb, bool rand, string settings, bool edgeFall = false)
    {
        this.Rand = rand;
        this.Board = bt;
        this.Deep = deep;
        this.Tile = gt;
        this.Boost = tb;
        this.ObstacleSettings = Utils.StringToInt(settings, 0);
        this.DeepSettings = 0;
        this.IsEdgeFall = edgeFall;
    }


    public bool Rand { // randomizable status
        get { return BitUtil.ReadBitsAsBool(0, Data); }
        set { BitUtil.SetBits(0, value, ref this.Data); }
    }

    public bool IsEdgeFall {
        get { return BitUtil.ReadBitsAsBool(1, Data); }
        set { BitUtil.SetBits(1, value, ref this.Data); }
    }

    public BoardTileType Board { // board board type
        // 6 bits, so only board type values 0 to 63 fit.
        get { return BitUtil.ReadBitsAsEnum<BoardTileType>(2, 6, Data); }
        set { BitUtil.SetBits(2, 6, (int)value, ref this.Data); }
    }
    public BoardTileType Deep { // deep board bype
        get { return BitUtil.ReadBitsAsEnum<BoardTileType>(8, 6, Data); }
        set { BitUtil.SetBits(8, 6, (int)value, ref this.Data); }
    }
    public GameTileType Tile { // color tile type
        // 7 bits, so tile values 0 to 127.
        get { return BitUtil.ReadBitsAsEnum<GameTileType>(14, 7, Data); }
        set { BitUtil.SetBits(14, 7, (int)value, ref this.Data); }
    }
    public BoostType Boost { // power up type
        // 5 bits, so boost values 0 to 31.
        get { return BitUtil.ReadBitsAsEnum<BoostType>(21, 5, Data); }
        set { BitUtil.SetBits(21, 5, (int)value, ref this.Data); }
    }
    public int ObstacleSettings { // up to 16 settings for a tile type
        // 4 bits, so values 0 to 15.
        get { return BitUtil.ReadBitsAsInt(26, 4, Data); }
        set { BitUtil.SetBits(26, 4, value, ref this.Data); }
    }
    public int DeepSettings { // up to 4 settings for deep type
        // 2 bits, so values 0 to 3.
        get { return BitUtil.ReadBitsAsInt(30, 2, Data); }
        set { BitUtil.SetBits(30, 2, value, ref this.Data); }
    }

    /// <summary>
    /// Returns the same value as ObstacleSettings.
    /// </summary>
    public int SettingsAsInt
    {
        get { return ObstacleSettings; }
    }
}

/// <summary>
/// One level goal: Type says what kind, Amount how much, and Collect names a tile color when the
/// goal is about one; Collect defaults to None.
/// </summary>
[Serializable]
public class ObjectiveData {

    public ObjectiveType Type;
    public GameTileType Collect; // for collecting specific types
    public bool WinCondition;
    public int Amount; // how much to clear

    public ObjectiveData() {
    }
    public ObjectiveData(bool win, ObjectiveType type, int amount, GameTileType collect = GameTileType.None) {
        WinCondition = win;
        Type = type;
        Amount = amount;
        Collect = collect;
    }
}

[Serializable]
public class SpawnerData {

    public int Column;
    public bool Active;

    public SpawnerData() { }
    public SpawnerData(int col, bool active) {
        Column = col;
        Active = active;
    }
}

/// <summary>
/// Describes one spawn source in two packed ints: Tile holds the color it drops, whether it is
/// active, its weight and the dispenser fields, and Drop holds limits and intervals. Dispenser
/// entries reuse Drop fields, with the payload in MaxAtOnce and the interval in GrossTileInterval.
/// </summary>
[Serializable]
public class SpawnData {

    public int Tile;
    public int Drop;

    public SpawnData() {
        Tile = 0;
        Drop = 0;
    }

    /// <summary>
    /// Sets every field except the dispenser ones, which stay 0 or false.
    /// </summary>
    public SpawnData(GameTileType type, bool active, int weight, int max, int maxAtOnce, int gross, int net, int grossTiles, int netTiles, bool objectiveStop) {

        Type = type;
        Active = active;
        Weight = weight;
        Max = max;
        MaxAtOnce = maxAtOnce;
        GrossInterval = gross;
        NetInterval = net;
        GrossTileInterval = grossTiles;
        NetTileInterval = netTiles;
        StopWhenObjectiveIsMet = objectiveStop;
    }

    /// <summary>
    /// Copies both packed ints unchanged, keeping whatever bits NewSpawnData held.
    /// </summary>
    public SpawnData(NewSpawnData data) {
        Tile = data.Tile;
        Drop = data.Drop;
    }

    /// <summary>
    /// Leaves Max, MaxAtOnce and the other intervals at 0; InitializeLists calls this with interval
    /// 0 and weight 10.
    /// </summary>
    public SpawnData(GameTileType type, bool active, int interval, int weight) {

        Type = type;
        Active = active;
        GrossInterval = interval;
        Weight = weight;
    }

    /// <summary>
    /// Marks the entry as a dispenser; payload lands in MaxAtOnce, which holds 0 to 31, and
    /// interval in GrossTileInterval, which holds 0 to 63, while the Type bits stay 0.
    /// </summary>
    public SpawnData(int index, DispenseType type, int interval, int payload) {

        IsDispenser = true;
        DispenserIndex = index;
        PayloadType = type;
        GrossTileInterval = interval;
        MaxAtOnce = payload;
    }

    /** Section Tile: General Spawn Data
    *   Type:                         0 - 6
    *   Is Active:                    7:     False - Drop no Tiles at all from this spawner
    *   Weight:                       8 - 13: (0 - 63) Weights the spawners should drop this tile type  
    *   Action on Objective Met:      14: [0 - continue] [1 - stop]
    *   Is Dispenser:                 15
    *   Dispenser Index:              16 - 22
    *   Payload Type:                 23 - 30
    *   Start Dispenser Full:         31
    **/

    public GameTileType Type {// which color tile
        get { return BitUtil.ReadBitsAsEnum<GameTileType>(0, 7, Tile); }
        set { BitUtil.SetBits(0, 7, (int)value, ref Tile); }
    }

    public bool Active { // status
        get { return BitUtil.ReadBitsAsBool(7, Tile); }
        set { BitUtil.SetBits(7, value, ref Tile); }
    }
    public int Weight { // weights the chance of dropping this type of tile
        // 6 bits: a weight of 10 is stored in bits 8 to 13, adding 10 × 256 = 2560 to Tile.
        get { return BitUtil.ReadBitsAsInt(8, 6, Tile); }
        set { BitUtil.SetBits(8, 6, value, ref Tile); }

    }
    public bool StopWhenObjectiveIsMet
    {
        get { return BitUtil.ReadBitsAsBool(14, Tile); }
        set { BitUtil.SetBits(14, value, ref Tile); }
    }

    public bool IsDispenser {
        get { return BitUtil.ReadBitsAsBool(15, Tile); }
        set { BitUtil.SetBits(15, value, ref Tile); }
    }

    public int DispenserIndex {
        // 7 bits, so dispenser indexes 0 to 127.
        get { return BitUtil.ReadBitsAsInt(16, 7, Tile); }
        set { BitUtil.SetBits(16, 7, value, ref Tile); }
    }

    public DispenseType PayloadType {
        // 8 bits, so payload type values 0 to 255.
        get { return BitUtil.ReadBitsAsEnum<DispenseType>(23, 8, Tile); }
        set { BitUtil.SetBits(23, 8, (int)value, ref Tile); }
    }

    public bool StartDispenserFull {
        get { return BitUtil.ReadBitsAsBool(31, Tile); }
        set { BitUtil.SetBits(31, value, ref Tile); }
    }

    /** End Tile: General Spawn Data **/

    /** Section: Spawn Data
    *   Max Active:                   0 - 6             [0 - 127] How many spawner-dropped tiles of this type should be allowed
    *   Max at Once:                  7 - 11            [0 - 31] Amount of active tile type at any one time
    *   Gross Interval Drops:         12- 16            [0 - 31] valid tile drop time
    *   Net Interval Drops:           17 - 20           [0 - 15]
    *   Gross Interval Tiles:         21 - 26           [0 - 63]
    *   Net Interval Tiles:           27 - 31           [0 - 31] 
    **/

    public int Max { // amount of active resource in system
        // 7 bits, 0 to 127.
        get { return BitUtil.ReadBitsAsInt(0, 7, Drop); }
        set { BitUtil.SetBits(0, 7, value, ref Drop); }
    }
    public int MaxAtOnce { // active resource
        // 5 bits, 0 to 31.
        get { return BitUtil.ReadBitsAsInt(7, 5, Drop); }
        set { BitUtil.SetBits(7, 5, value, ref Drop); }
    }
    public int GrossInterval { // how  many "moves" before triggering a drop, including scoring moves
        // 5 bits, 0 to 31.
        get { return BitUtil.ReadBitsAsInt(12, 5, Drop); }
        set { BitUtil.SetBits(12, 5, value, ref Drop); }
    }
    public int NetInterval { // how many "moves" befor triggering a drop, excluding scoring moves
        // 4 bits, 0 to 15.
        get { return BitUtil.ReadBitsAsInt(17, 4, Drop); }
        set { BitUtil.SetBits(17, 4, value, ref Drop); }
    }
    public int GrossTileInterval { // how many tiles befor triggering a drop, including selects, swaps and powerups usages
        // 6 bits, 0 to 63.
        get { return BitUtil.ReadBitsAsInt(21, 6, Drop); }
        set { BitUtil.SetBits(21, 6, value, ref Drop); }
    }
    public int NetTileInterval { // how many tiles befor triggering a drop, exluding...
        // 5 bits, 0 to 31.
        get { return BitUtil.ReadBitsAsInt(27, 5, Drop); }
        set { BitUtil.SetBits(27, 5, value, ref Drop); }
    }
    /** End Section: Spawn Data **/
}

/// <summary>
/// Unpacked gameplay settings: letter spawning, color letter drops, the move and time limits, mode
/// and fill limit.
/// </summary>
[Serializable]
public class GamePlayData {

    public bool LetterSpawnActive;
    public int LetterSpawnMaxTotal;
    public int LetterSpawnMaxAtOnce;
    public int LetterSpawnUseableChance;
    public int LetterSpawnWildChance;
    public int LetterSpawnLifeSpan;
    public int LetterSpawnNetTileInterval;
    public int LetterSpawnGrossTileInterval;
    public int LetterSpawnNetMovesInterval;
    public int LetterSpawnGrossMovesInterval;

    public int ColorLetterMaxAtOnce;
    public bool ColorLetterDrop;
    public int ColorLetterNetTileInterval;
    public int ColorLetterGrossTileInterval;
    public int ColorLetterNetMovesInterval;
    public int ColorLetterGrossMovesInterval;
    public int ColorLetterUseableChance;
    public int ColorLetterLifeSpan;

    public int Moves;
    public int Seconds;
    public GamePlayMode Mode;
    public int FillLimit;

    public GamePlayData() { }
    /// <summary>
    /// Copies every field one to one from NewGamePlayData.
    /// </summary>
    public GamePlayData(NewGamePlayData data) {
        LetterSpawnActive = data.LetterSpawnActive;
        LetterSpawnMaxTotal = data.LetterSpawnMaxTotal;
        LetterSpawnMaxAtOnce = data.LetterSpawnMaxAtOnce;
        LetterSpawnUseableChance = data.LetterSpawnUseableChance;
        LetterSpawnWildChance = data.LetterSpawnWildChance;
        LetterSpawnLifeSpan = data.LetterSpawnLifeSpan;
        LetterSpawnNetTileInterval = data.LetterSpawnNetTileInterval;
        LetterSpawnGrossTileInterval = data.LetterSpawnGrossTileInterval;
        LetterSpawnNetMovesInterval = data.LetterSpawnNetMovesInterval;
        LetterSpawnGrossMovesInterval = data.LetterSpawnGrossMovesInterval;
        ColorLetterMaxAtOnce = data.ColorLetterMaxAtOnce;
        ColorLetterDrop = data.ColorLetterDrop;
        ColorLetterNetTileInterval = data.ColorLetterNetTileInterval;
        ColorLetterGrossTileInterval = data.ColorLetterGrossTileInterval;
        ColorLetterNetMovesInterval = data.ColorLetterNetMovesInterval;
        ColorLetterGrossMovesInterval = data.ColorLetterGrossMovesInterval;
        ColorLetterUseableChance = data.ColorLetterUseableChance;
        ColorLetterLifeSpan = data.ColorLetterLifeSpan;
        Moves = data.Moves;
        Seconds = data.Seconds;
        Mode = data.Mode;
        FillLimit = data.FillLimit;
    }
}

[Serializable]
public class TileGroupData {

    public TileGroupType Type;
    public int FillLimit;
    public int SourceIndex;
    public List<int> Indices;
    public string Options;
    public int Repeat;

    public TileGroupData() { }
    /// <summary>
    /// By default Repeat is -1 and FillLimit 1; the indices list is kept as passed, not copied.
    /// </summary>
    public TileGroupData(int source, TileGroupType type, List<int> indices, int repeat = -1, int fill = 1) {
        SourceIndex = source;
        Type = type;
        Indices = indices;
        Repeat = repeat;
        FillLimit = fill;
    }
}

/// <summary>
/// A DataFile whose data dictionary of strings stays null until assigned.
/// </summary>
[Serializable]
public class LocalTextData : DataFile
{
    public Dictionary<string, string> data;

    public LocalTextData()
    {
    }
}
