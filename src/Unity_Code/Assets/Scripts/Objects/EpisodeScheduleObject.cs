/*
 * Packs one scheduled event into two ints: Data1 holds the event id, the index of the event's
 * first level in the level list and the level count, and Data2 holds the start day and duration.
 * Each property reads or writes only its own bit range through BitUtil, and ContainsDay tests a
 * day against the start and duration.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

[Serializable]
public class EpisodeSchedule
{

    public int Data1;
    public int Data2;

    public string Name;

    public EpisodeSchedule() { }
    /// <summary>
    /// New schedules last one day with one level, starting at Globals.EpisodeBaseOffset in the
    /// level list.
    /// </summary>
    public EpisodeSchedule(int id, int day)
    {
        EventID = id;
        StartDay = day;
        Duration = 1;
        LevelCount = 1;
        LevelIndexOffset = Globals.EpisodeBaseOffset;
    }

    /****** Data 1 **********
     * EventID: 0 - 11
     * LevelIndexOffset: 12-27 Event Levels will start at index: Level List [offset]
     * LevelCount: 28-31
     ***/

    public int EventID
    {
        // 12 bits, so ids from 0 to 4095.
        get { return BitUtil.ReadBitsAsInt(0, 12, Data1); }
        set { BitUtil.SetBits(0, 12, value, ref Data1); }
    }
    public int LevelIndexOffset
    {
        // 16 bits, so offsets from 0 to 65535.
        get { return BitUtil.ReadBitsAsInt(12, 16, Data1); }
        set { BitUtil.SetBits(12, 16, value, ref Data1); }
    }
    public int LevelCount
    {
        // 4 bits, so at most 15 levels.
        get { return BitUtil.ReadBitsAsInt(28, 4, Data1); }
        set { BitUtil.SetBits(28, 4, value, ref Data1); }
    }

    /****** Data 2 **********
    * Start Day: 0 - 13
    * Duration: 14-21      Day count (0 - 255)
    ***/

    public int StartDay
    {
        // 14 bits, so days 0 to 16383.
        get { return BitUtil.ReadBitsAsInt(0, 14, Data2); }
        set { BitUtil.SetBits(0, 14, value, ref Data2); }
    }
    public int Duration
    {
        // 8 bits, so 0 to 255 days.
        get { return BitUtil.ReadBitsAsInt(14, 8, Data2); }
        set { BitUtil.SetBits(14, 8, value, ref Data2); }
    }

    /// <summary>
    /// The range is half-open: StartDay 10 and Duration 3 contain days 10, 11 and 12 but not 13,
    /// and a Duration of 0 contains no day.
    /// </summary>
    public bool ContainsDay(int day)
    {
        if (day >= StartDay && day < StartDay + Duration)
            return true;
        else
            return false;
    }

    public override string ToString()
    {
        return string.Format("[EventID={0}, LevelIndexOffset={1}, LevelCount={2}, StartDay={3}, Duration={4}]",
            EventID, LevelIndexOffset, LevelCount, StartDay, Duration);
    }

}
