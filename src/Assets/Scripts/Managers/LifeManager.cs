/*
 * Works out lives on read: LifeCount, TimeToNextLife and UseLife first run RegenerateLives, which
 * adds the lives earned since the saved earn time and moves that time forward. The count itself is
 * kept in Inventory, which caps it, while infinite lives are only an end time compared with the
 * game clock. SetDoom sets a mark when a level starts and RemoveDoom clears it, so a mark still
 * set at StartUp with no current level costs a life.
 */
using System;
using UnityEngine;

/// <summary>
/// Lives: held in the Inventory, one regained every Globals.MinutesToGainLife on the game's clock up to the maximum,
/// infinite lives until a saved end time, and a "doom" life taken if the game is left in the middle of a level.
/// </summary>
public class LifeManager
{
    private static LifeManager _instance;

    public static LifeManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new LifeManager();
            }
            return _instance;
        }
    }

    private static TimeSpan LifeInterval
    {
        get { return TimeSpan.FromMinutes(Globals.MinutesToGainLife); }
    }

    private SaveLoadManager.SaveLoadRecord DoomRecord
    {
        get { return SaveLoadManager.Instance.GetStaticSaveLoadFile().GetSaveLoadRecord("Doom", true); }
    }

    public bool HasInfinite
    {
        get { return SaveUtils.GetInfiniteLifeEndTime() > TimeKeeper.SafeUtcTime; }
    }

    public TimeSpan InfiniteTime
    {
        // Zero once the end time has passed, never negative.
        get { return HasInfinite ? SaveUtils.GetInfiniteLifeEndTime() - TimeKeeper.SafeUtcTime : TimeSpan.Zero; }
    }

    public int LifeCount
    {
        get
        {
            RegenerateLives();
            return Inventory.Instance.CountOf(RCRID.Life);
        }
    }

    public bool HasLife
    {
        // Infinite lives are checked first, so LifeCount and its regeneration run only when they
        // are off.
        get { return HasInfinite || LifeCount > 0; }
    }

    public TimeSpan TimeToNextLife
    {
        get
        {
            RegenerateLives();
            // A full stock has no countdown, so the timer reads zero.
            if (Inventory.Instance.IsFull(RCRID.Life))
            {
                return TimeSpan.Zero;
            }
            TimeSpan left = SaveUtils.GetLastTimeLifeEarned() + LifeInterval - TimeKeeper.SafeUtcTime;
            // Clamped at zero for the moment when an interval has run out but no regeneration has
            // counted it yet.
            return left > TimeSpan.Zero ? left : TimeSpan.Zero;
        }
    }

    public bool Initialize()
    {
        return true;
    }

    public bool StartUp()
    {
        try
        {
            // a level still running (the app came back from the background) keeps its doom until it ends
            if (Game.Instance.CurrentLevel == null && DoomRecord.GetSaveLoadField("Active", true).Boolean)
            {
                Logger.Log("[LifeManager]: Level was left unfinished, a life is lost.", 2, LogTag.Default);
                bool episode = DoomRecord.GetSaveLoadField("Episode", true).Boolean;
                RemoveDoom();
                // UseLife takes nothing while infinite lives run, and nothing when the count is
                // already zero.
                UseLife();
                if (episode)
                {
                    EpisodeManager.Instance.ProcessLevelFail();
                }
            }
            // Runs whether or not a mark was found, so lives earned while the app was closed are
            // added at start-up.
            RegenerateLives();
        }
        catch (Exception e)
        {
            Logger.Log("[LifeManager]: Start up failed: " + e.Message, 3, LogTag.Init);
            return false;
        }
        return true;
    }

    /// <summary>
    /// Gives the lives earned since the last one was earned; while full the clock stays at now.
    /// </summary>
    private void RegenerateLives()
    {
        DateTime now = TimeKeeper.SafeUtcTime;
        // While full, no time accrues: the earn time is pinned to now, so the wait after the next
        // spend starts from a whole interval.
        if (Inventory.Instance.IsFull(RCRID.Life))
        {
            SaveLoadManager.SaveLoadField field = SaveLoadManager.Instance.GetStaticSaveLoadFile().GetSaveLoadRecord("Times", true).GetSaveLoadField("LifeEarned", true);
            field.String = now.Ticks.ToString();
            return;
        }
        DateTime last = SaveUtils.GetLastTimeLifeEarned();
        // A clock that went backwards resets the earn time instead of producing a negative count.
        if (last > now)
        {
            SaveUtils.SaveLastTimeLifeEarned(now);
            return;
        }
        // Whole intervals only: with a 30-minute interval, 70 minutes since the last earn give 2.
        int earned = (int)((now - last).Ticks / LifeInterval.Ticks);
        if (earned <= 0)
        {
            return;
        }
        int missing = Inventory.Instance.MaxOf(RCRID.Life) - Inventory.Instance.CountOf(RCRID.Life);
        Inventory.Add(RCRID.Life, Mathf.Min(earned, missing));
        // When no more lives were missing than earned, the clock restarts now; otherwise it moves
        // on by exactly the intervals used, keeping the partial one. In the example, 2 earned of 3
        // missing moves it 60 minutes on, so the 10 extra minutes already count toward the next
        // life.
        SaveUtils.SaveLastTimeLifeEarned(earned >= missing ? now : last.AddTicks(LifeInterval.Ticks * earned));
    }

    public void UseLife()
    {
        if (HasInfinite)
        {
            return;
        }
        RegenerateLives();
        Inventory.Spend(RCRID.Life, 1);
    }

    public void SetDoom(bool episode)
    {
        // Under infinite lives the mark is left off, so leaving that level costs nothing; Episode
        // is stored either way for StartUp to read.
        DoomRecord.GetSaveLoadField("Active", true).Boolean = !HasInfinite;
        DoomRecord.GetSaveLoadField("Episode", true).Boolean = episode;
        SaveLoadManager.Instance.RequestSave();
    }

    public void RemoveDoom()
    {
        DoomRecord.GetSaveLoadField("Active", true).Boolean = false;
        SaveLoadManager.Instance.RequestSave();
    }
}
