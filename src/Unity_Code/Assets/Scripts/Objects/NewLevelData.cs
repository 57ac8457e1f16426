/*
 * One level in serializable form: identity and size, spawn entries and spawners, the grid cells,
 * blocked powers, theme, objectives, play settings, star goals, mode and excluded boosters. It has
 * no logic, and the constructor gives every list and nested object an empty value.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// New-schema level; LevelData converts from it.
/// </summary>
[Serializable]
public class NewLevelData
{
    public long ID;
    public int Version;
    public string Name;
    public int Height, Width;

    public List<NewSpawnData> SpawnTiles;
    public NewSpawnerData Spawners;
    public List<NewGameTileData> Grid;
    public List<PowerUpType> BlockedPowers;
    public ThemeType Theme;

    public List<ObjectiveData> Objectives;
    public NewGamePlayData GamePlay;
    public List<int> StarGoals;

    public LevelModeType Mode;
    public int ExcludeBoosters;

    /// <summary>
    /// Because every collection and nested object is created here, a level built in code never has
    /// null lists or null GamePlay and Spawners.
    /// </summary>
    public NewLevelData() {
        SpawnTiles = new List<NewSpawnData>();
        Spawners = new NewSpawnerData();
        Grid = new List<NewGameTileData>();
        BlockedPowers = new List<PowerUpType>();
        Objectives = new List<ObjectiveData>();
        GamePlay = new NewGamePlayData();
        StarGoals = new List<int>();
    }
}
