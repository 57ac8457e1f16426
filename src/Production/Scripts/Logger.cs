/*
 * Log stores every entry, shown or not, in a history capped at cMaxHistory with the newest at
 * index 0. It copies an entry to the filtered list only when its level reaches its tag's minimum
 * at that moment, and only those entries reach the Unity console. The viewer reads the filtered
 * list by index, and FilterHistory rebuilds it from the full history after tag levels change. Both
 * lists and the levels are guarded by mLock, while the console write happens after the lock is
 * released.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// The game's logger. Levels are ints: 0 verbose, 1 info, 2 warning, 3 error (4 = nothing below shown).
// Every tag has its own minimum level; a log that passes it goes to the console and to the viewer history.
public static class Logger
{
    /// <summary>
    /// Names that share a number are aliases, so any of them logs at the same level.
    /// </summary>
    public enum Level
    {
        DEBUG = 0, Debug = 0, Verbose = 0, FLOW = 0,
        INFO = 1, Info = 1, Default = 1,
        WARNING = 2, Warning = 2, WARN = 2, Warn = 2, Important = 2,
        ERROR = 3, Error = 3,
    }

    /// <summary>
    /// These enums carry the same numbers as Level, so the overloads below can cast them directly.
    /// </summary>
    public enum Verbosity { DEBUG = 0, WARN = 2, ERROR = 3 }

    public enum eType { Trivial = 0, Info = 1, Important = 2 }

    public enum LogLevelType { Verbose = 0, Info = 1, Error = 3 }

    private class Entry
    {
        public string Message;
        public int Level;
        public LogTag Tag;
        public DateTime Time;
    }

    /// <summary>
    /// Both lists drop their oldest (last) entry when a new one would make their count 1001.
    /// </summary>
    private const int cMaxHistory = 1000;
    private const int cShortLength = 120;

    private static object mLock = new object();
    private static List<Entry> mHistory = new List<Entry>();
    private static List<Entry> mFiltered = new List<Entry>();
    private static Dictionary<LogTag, int> mTagLevels = new Dictionary<LogTag, int>();
    /// <summary>
    /// Tags with no level of their own use this one; at 1, verbose (0) entries are hidden until
    /// Initialize lowers it.
    /// </summary>
    private static int mDefaultLevel = 1;

    /// <summary>
    /// Clears every per-tag override, then refilters so the viewer matches the new default at once.
    /// </summary>
    public static void Initialize(int level, LogTag tag)
    {
        lock (mLock)
        {
            mDefaultLevel = level;
            mTagLevels.Clear();
        }
        FilterHistory();
        Log("Logger initialized at level " + level, 1, tag);
    }

    #region Log

    public static void Log(string msg)
    {
        Log(msg, 1, LogTag.Default);
    }

    public static void Log(string msg, int level, LogTag tag = LogTag.Default)
    {
        Entry entry = new Entry();
        entry.Message = msg;
        entry.Level = level;
        entry.Tag = tag;
        entry.Time = DateTime.Now;
        bool show;
        lock (mLock)
        {
            mHistory.Insert(0, entry);
            if (mHistory.Count > cMaxHistory)
            {
                mHistory.RemoveAt(mHistory.Count - 1);
            }
            // GetLevelOfTag takes mLock again; a C# lock is reentrant on the same thread, so this
            // does not deadlock.
            show = level >= GetLevelOfTag(tag);
            if (show)
            {
                mFiltered.Insert(0, entry);
                if (mFiltered.Count > cMaxHistory)
                {
                    mFiltered.RemoveAt(mFiltered.Count - 1);
                }
            }
        }
        if (!show)
        {
            return;
        }
        string line = "[" + tag + "] " + msg;
        // Levels above 3 also go to LogError, and anything below 2, negatives included, goes to
        // Debug.Log.
        if (level >= 3)
        {
            Debug.LogError(line);
        }
        else if (level == 2)
        {
            Debug.LogWarning(line);
        }
        else
        {
            Debug.Log(line);
        }
    }

    /// <summary>
    /// Each overload passes the enum's number through unchanged, so those enums must use this 0 to
    /// 3 scale to filter as expected.
    /// </summary>
    public static void Log(string msg, Level level, LogTag tag = LogTag.Default) { Log(msg, (int)level, tag); }
    public static void Log(string msg, Verbosity level, LogTag tag = LogTag.Default) { Log(msg, (int)level, tag); }
    public static void Log(string msg, eType level, LogTag tag = LogTag.Default) { Log(msg, (int)level, tag); }
    public static void Log(string msg, LogLevelType level, LogTag tag = LogTag.Default) { Log(msg, (int)level, tag); }
    public static void Log(string msg, LogType level, LogTag tag = LogTag.Default) { Log(msg, (int)level, tag); }
    public static void Log(string msg, LogPriority level, LogTag tag = LogTag.Default) { Log(msg, (int)level, tag); }
    public static void Log(string msg, global::Log.Severity level, LogTag tag = LogTag.Default) { Log(msg, (int)level, tag); }
    public static void Log(string msg, DebugLevel level, LogTag tag = LogTag.Default) { Log(msg, (int)level, tag); }
    public static void Log(string msg, DebugUtil.DebugLevel level, LogTag tag = LogTag.Default) { Log(msg, (int)level, tag); }
    public static void Log(string msg, WELLEZA.LogLevel level, LogTag tag = LogTag.Default) { Log(msg, (int)level, tag); }
    public static void Log(string msg, Red.LogLevel level, LogTag tag = LogTag.Default) { Log(msg, (int)level, tag); }

    public static void LogWarning(string msg)
    {
        Log(msg, 2, LogTag.Default);
    }

    public static void LogError(string msg)
    {
        Log(msg, 3, LogTag.Default);
    }

    #endregion

    #region Viewer

    public static int GetLevelOfTag(LogTag tag)
    {
        lock (mLock)
        {
            int level;
            return mTagLevels.TryGetValue(tag, out level) ? level : mDefaultLevel;
        }
    }

    /// <summary>
    /// This only affects later logs; call FilterHistory to apply the new level to entries already
    /// recorded.
    /// </summary>
    public static void SetLevelofTag(LogTag tag, int level)
    {
        lock (mLock)
        {
            mTagLevels[tag] = level;
        }
    }

    // Rebuilds the shown history (newest first) from the tag levels.
    public static void FilterHistory()
    {
        lock (mLock)
        {
            mFiltered.Clear();
            for (int i = 0; i < mHistory.Count; i++)
            {
                if (mHistory[i].Level >= GetLevelOfTag(mHistory[i].Tag))
                {
                    mFiltered.Add(mHistory[i]);
                }
            }
        }
    }

    public static string GetLogAtIndex(int index, bool full = false)
    {
        lock (mLock)
        {
            if (index < 0 || index >= mFiltered.Count)
            {
                return string.Empty;
            }
            Entry entry = mFiltered[index];
            if (full)
            {
                // The full form gives the time as HH:mm:ss.fff, the tag and the level, then a
                // newline and the whole message.
                return entry.Time.ToString("HH:mm:ss.fff") + " [" + entry.Tag + "] level " + entry.Level + "\n" + entry.Message;
            }
            string msg = entry.Message ?? string.Empty;
            // The short form keeps only the first line, then cuts it to 120 characters plus "...",
            // so a 300-character line comes back as 123.
            int cut = msg.IndexOf('\n');
            if (cut >= 0)
            {
                msg = msg.Substring(0, cut);
            }
            if (msg.Length > cShortLength)
            {
                msg = msg.Substring(0, cShortLength) + "...";
            }
            return "[" + entry.Tag + "] " + msg;
        }
    }

    public static int GetLevelAtIndex(int index)
    {
        lock (mLock)
        {
            // An index out of range returns 0, the same as a verbose entry.
            return (index < 0 || index >= mFiltered.Count) ? 0 : mFiltered[index].Level;
        }
    }

    #endregion
}
