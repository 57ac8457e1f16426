/*
 * Holds one scheduled episode once EpisodeManager has filled in its details and level list. Its
 * times are counted in whole schedule days from StartDate against the game's safe UTC clock. Its
 * level lookups turn level ids into positions in Levels.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// One scheduled episode (a limited-time event): its calendar entry, details (EpisodeDetailsData) and levels (a LevelsPack).
/// </summary>
public class Episode
{
    private static readonly DateTime StartDate = new DateTime(2017, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    public int Id;
    public EpisodeSchedule Schedule;
    public EpisodeDetailsData Data;
    public List<LevelData> Levels = new List<LevelData>();
    public bool Seen;

    public Episode(EpisodeSchedule schedule)
    {
        Schedule = schedule;
        Id = schedule.EventID;
        // The seen flag is read from the save once, at construction, and is not read again.
        Seen = SaveUtils.GetEpisodeSeen(Id);
    }

    public string DisplayName
    {
        get
        {
            if (Data == null) return string.Empty;
            // A schedule name overrides the details name; without details there is no name at all.
            return string.IsNullOrEmpty(Schedule.Name) ? Data.Name : Schedule.Name;
        }
    }

    public TimeSpan TimeUntilStart
    {
        get { return StartDate.AddDays(Schedule.StartDay) - TimeKeeper.SafeUtcTime; }
    }

    public TimeSpan TimeUntilEnd
    {
        // Turns negative once the episode is over. For example, StartDay 10 with Duration 7 ends
        // at the start of day 17.
        get { return StartDate.AddDays(Schedule.StartDay + Schedule.Duration) - TimeKeeper.SafeUtcTime; }
    }

    public LevelData GetLevelDataAtIndex(int index)
    {
        return index >= 0 && index < Levels.Count ? Levels[index] : null;
    }

    public int GetLevelIndexById(long id)
    {
        for (int i = 0; i < Levels.Count; i++)
        {
            if (Levels[i].ID == id) return i;
        }
        return -1;
    }

    // The sequence is 0-based (the pre-game shows sequence + 1); the display number is 1-based.
    public int GetLevelSequenceById(long id)
    {
        return GetLevelIndexById(id);
    }

    public int GetLevelDisplayNumberById(long id)
    {
        return GetLevelIndexById(id) + 1;
    }

    public int GetLevelIndexBySequence(int sequence)
    {
        // Sequence and index are the same 0-based number.
        return sequence;
    }

    public LessonType GetLessonForLevelID(long id)
    {
        int index = GetLevelIndexById(id);
        // Lessons are read by level position, so Data.Lessons runs parallel to Levels; a missing
        // entry gives LessonType.None.
        if (Data == null || Data.Lessons == null || index < 0 || index >= Data.Lessons.Count)
        {
            return LessonType.None;
        }
        return Data.Lessons[index];
    }
}
