/*
 * Holds the level catalogue and level packs as DataFiles. LevelsData keeps all levels, areas, the
 * order of level ids and per-pack info, while LevelsPackData holds one pack's levels with lookups
 * by id. The remaining classes describe areas, map markers, intros and gifts as plain fields.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

[Serializable]
public class LevelsData : DataFile
{
    public List<LevelData> LevelsList;
    public List<AreaData> AreasList;
    public List<long> LevelSequence;
    public int LastAreaIndex;
    public int LastLevelIndex;
    public Dictionary<string, LevelPackInfo> PackInfo;

    public LevelsData() {
    }

    /// <summary>
    /// Each level goes through LevelData's converting constructor; LastLevelIndex and PackInfo are
    /// not set here, so PackInfo stays null.
    /// </summary>
    public LevelsData(NewLevelsData data)
    {
        AreasList = data.AreasList;
        LevelSequence = data.LevelSequence;
        LastAreaIndex = data.LastAreaIndex;
        LevelsList = new List<LevelData>();
        for(int i = 0; i < data.LevelsList.Count; i++)
        {
            LevelsList.Add(new LevelData(data.LevelsList[i]));
        }
    }

    /// <summary>
    /// Creates empty areas, sequence and pack info but leaves LevelsList as it was.
    /// </summary>
    public void Initialize()
    {
        AreasList = new List<AreaData>();
        LevelSequence = new List<long>();
        PackInfo = new Dictionary<string, LevelPackInfo>();
    }

    /// <summary>
    /// Builds one string with a header and each level name on its own line, then passes it to
    /// Logger with level 1 and the Default tag.
    /// </summary>
    public void Print()
    {
        string print = "----------------LEVELS DATA-----------------\n";
        for (int i = 0; i < LevelsList.Count; i++)
            print += LevelsList[i].Name + "\n";

        Logger.Log(print, 1, LogTag.Default);
    }
}

[Serializable]
public class LevelPackInfo
{
    public int Version;
    public int LevelCount;
    public LevelPackInfo() { }
    public LevelPackInfo(int version, int levelCount) {
        Version = version;
        LevelCount = levelCount;
    }
}

[Serializable]
public class LevelsPackData : DataFile
{
    public List<LevelData> LevelsList;
    public int LevelsVersion;

    public LevelsPackData() {
        LevelsList = new List<LevelData>();
    }

    /// <summary>
    /// Linear scan returning the first level with the id, or null.
    /// </summary>
    public LevelData GetDataByID(long id) {
        for (int i = 0; i < LevelsList.Count; i++)
            if (LevelsList[i].ID == id)
                return LevelsList[i];

        return null;
    }

    /// <summary>
    /// Scans from the end, so with duplicate ids only the last match is removed; returns the index
    /// it had, or logs and returns -1 when the id is missing.
    /// </summary>
    public int RemoveLevelByID(long id) {
        for (int i = LevelsList.Count-1; i >= 0; i--)
            if (LevelsList[i].ID == id)
            {
                LevelsList.RemoveAt(i);
                return i;
            }

        Logger.Log("The ID " + id + " does not exist in this levelsPack!", 3, LogTag.Data);
        return -1;
    }

    /// <summary>
    /// Returns the first matching index, so with duplicate ids it can differ from the index
    /// RemoveLevelByID removes; -1 when absent.
    /// </summary>
    public int GetIndexByID(long id)
    {
        for (int i = 0; i < LevelsList.Count; i++)
            if (LevelsList[i].ID == id)
                return i;

        return -1;
    }
}

[Serializable]
public class AreaData
{
    public string Map;
    public string Environment;
    public string Name;
    public long Id;
    public int LevelCount;
    public string HexRingColor;

    public AreaData() {
    }
}

[Serializable]
public class MapMarkerData
{    
    public long Id;
    public MapMarkerType Type;
    public int Group;
    public int Pack;
    public bool Complete;
    public bool Goal;
    public int Stars;
    public LifeFocusType Theme;
    public bool Locked;
    public LevelModeType Mode;

    /// <summary>
    /// A default marker has Id -1 and type Level.
    /// </summary>
    public MapMarkerData() {
        Id = -1;
        Type = MapMarkerType.Level;
    }
    public MapMarkerData(long id, MapMarkerType type)
    {
        Id = id;
        Type = type;
        Group = 0;
        Pack = 0;
    }
    public MapMarkerData(long id, MapMarkerType type, int group, int pack)
    {
        Id = id;
        Type = type;
        Group = group;
        Pack = pack;
    }
}

[Serializable]
public class IntroData
{
    public int Id;
    public string Prefab;

    public IntroData() { }
}

[Serializable]
public class GiftData
{
    public int Id;
    public string Message;
    public List<StoreItem> Rewards;

    public GiftData() { }
}
