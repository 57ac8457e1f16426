/*
 * Serializable per-marker progress record used by the map and the progress sequence. It holds
 * position in the pie (Pie, Slice), level indexing, completion, stars, lock state and theme.
 */
using System;
using UnityEngine;
[Serializable]
public class ProgressPoint
{
    public long Id;
    public MapMarkerType Type;
    public int Pie;
    public int Slice;
    public bool Complete;
    public bool Goal;
    public int Stars;
    public LifeFocusType Theme;
    public bool Locked;
    public LevelModeType Mode;

    public int Chapter;
    public int LevelIndex;
    
    /// <summary>
    /// Id -1 with Type Level is the default for a freshly created or deserialized point.
    /// </summary>
    public ProgressPoint()
    {
        Id = -1;
        Type = MapMarkerType.Level;
    }

    /// <summary>
    /// The constructors set only the fields they take; all other fields keep their C# defaults, for
    /// example Locked false and Theme as the enum's zero value.
    /// </summary>
    public ProgressPoint(long id, MapMarkerType type)
    {
        Id = id;
        Type = type;
        Pie = 0;
        Slice = 0;
    }
    public ProgressPoint(long id, MapMarkerType type, int group, int pack, int chapter, int index)
    {
        Id = id;
        Type = type;
        Pie = group;
        Slice = pack;

        Chapter = chapter;
        LevelIndex = index;
    }

	public ProgressPoint(long id, MapMarkerType type, bool locked, bool complete)
	{
		Id = id;
		Type = type;

		Locked = locked;
		Complete = complete;
	}

    /// <summary>
    /// Clears progress and relocks the point. Id, Type, position, Theme and Mode are kept.
    /// </summary>
    public void ResetProgress()
    {
        Complete = false;
        Goal = false;
        Stars = 0;
		Locked = true;
    }
}
