/*
 * Serializable content catalog: pack groups map string keys to packs of phrase IDs, and event
 * packs pair one pack with a list of progress points. The parameterless constructors leave
 * collections null. Initialize creates empty ones, so a newly built object needs Initialize before
 * its lists or dictionaries are used.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class ContentData : DataFile
{
    public List<PackGroupData> PackGroups;
    public List<EventPackData> EventPacks;
    public int NextEventPackID;
    public int NextPackGroupID;

    public ContentData()
    {
    }

    public void Initialize()
    {
        this.PackGroups = new List<PackGroupData>();
        this.EventPacks = new List<EventPackData>();
    }

    /// <summary>
    /// Linear search that returns the first group with a matching ID, or null. It throws if
    /// PackGroups was never initialized.
    /// </summary>
    public PackGroupData GetPackGroupFromID(int ID)
    {
        for(int i = 0; i < this.PackGroups.Count; ++i)
        {
            if( this.PackGroups[i].PackGroupID == ID )
                return this.PackGroups[i];
        }

        return null;
    }
}

[Serializable]
public class PackGroupData
{
    public int PackGroupID;
    public Dictionary<string, PackData> Packs;
    public int PackLength;
    public string DevName;

    public PackGroupData()
    {
    }

    public void Initialize()
    {
        this.Packs = new Dictionary<string,PackData>();
    }
}

[Serializable]
public class PackData
{
    public int PackID;
    public LifeFocusType Theme;
    public string SubTheme;
    public string Title;
    public string Message;
    public List<long> PhraseIDs;

    public PackData()
    {
    }

    public void Initialize()
    {
        this.PhraseIDs = new List<long>();
    }
}

[Serializable]
public class EventPackData
{
    public List<ProgressPoint> Levels;
    public PackData Content;
    public int PackLength;

    public EventPackData()
    {
    }

    /// <summary>
    /// Also initializes the nested Content pack, so its PhraseIDs list exists too.
    /// </summary>
    public void Initialize()
    {
        this.Content = new PackData();
        this.Content.Initialize();
        this.Levels = new List<ProgressPoint>();
    }
}
