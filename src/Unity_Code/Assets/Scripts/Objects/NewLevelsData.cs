using System;
using System.Collections.Generic;

/// <summary>
/// New-schema levels file (DataType.NewLevels); LevelsData converts from it.
/// </summary>
[Serializable]
public class NewLevelsData : DataFile
{
    public List<NewLevelData> LevelsList;
    public List<AreaData> AreasList;
    public List<long> LevelSequence;
    public int LastAreaIndex;

    public NewLevelsData() {
        LevelsList = new List<NewLevelData>();
        AreasList = new List<AreaData>();
        LevelSequence = new List<long>();
    }
}
