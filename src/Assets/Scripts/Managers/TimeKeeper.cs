using UnityEngine;
using System;

/// <summary>
/// This class is concerned with maintaining "Post Game Start" gameplay time. It is a singleton which is initialized 
/// after the player has logged into the game and we are in the post game initialized stage.
/// </summary>
public static class TimeKeeper
{
    private static float mSessionTimeCounter = 0.0f; // store a user's playtime over the last session
    private static float mGameCounter        = 0.0f; // store how long a user has opened the game over its session

    public static DateTime LastLogin;   // store the user's last login time
    public static TimeSpan TotalPlayTime;   // store the user's total time played

    private static DateTime BaseServerTime; // store the server time from the login call
    private static DateTime BaseSystemTime; // store the device time at the login call, for all future time calls during this session
    private static DateTime LocalMidnight;  // store the time at which the device translates to midnight, so that we can calculate when the next day is

    private static bool mSure = false;

    // we need a base date that we can start counting from
    private static DateTime mStartDate = new DateTime(2017, 1, 1);

    private static TimeSpan mDebugOffset = new TimeSpan();// debug override offset, read from the saved settings
    private static TimeSpan mOfflineOffset = new TimeSpan();// offset from client clock to server clock (in case they are stuck in the past)

    /// <summary>
    /// This function should start immediately upon process start. It will use the system time from the user's device
    /// until we get a server response, and then it will use an offset from the system time to predict the time from
    /// the server
    /// </summary>
    public static bool Initialize()
    {
        try
        {
            ResetBaseSystemTime();
            return true;
        }
        catch(Exception e) // this should essentially never happen, but here goes..
        {
            Debug.LogError("[TimeKeeper]: Failed to Initialize\n" + e.ToString());
            return false;
        }
    }

    public static void ResetBaseSystemTime() 
    {
        // This is the base time values that are used to calculate any future SafeTimeSpans between when a call is made and who knows when
        // the server sends a response.
        BaseSystemTime = DateTime.UtcNow;

        // reset session time
        mSessionTimeCounter = 0.0f;

        // read debugtime overrides
        mDebugOffset = SaveUtils.GetDebugOffsetTime();
		mOfflineOffset = SaveUtils.GetOfflineOffsetTime();
    }

    /// <summary>
    /// When the server sends its response, we can verify the time is validity and then invoke this upon success
    /// and use the difference between when the first call was sent and when the response was received to
    /// measure how long the response took.
    /// Must provide UTC time.
    /// </summary>
    public static void PlayerLogin(DateTime serverLoginTime) 
    {
        try 
        {
            Logger.Log("TimeKeeper Login Time Success! Time is: " + serverLoginTime.ToString("U"), Logger.Level.Info, LogTag.Server);
		    
            // note: send in UTC time ONLY
            BaseServerTime = serverLoginTime;

            // this is the "official" reference point to use the server time
            ResetBaseSystemTime();

            // its important that this call doesnt go before TimeKeeper is fully Initialized
            HandleLastLogin();

            SetOfflineOffset();

            TotalPlayTime = SaveUtils.GetPlayTime();

            // since initialize has set our local midnight time to whatever it is on the device, we need to
            // update this now with the server times
            SetDeviceMidnight();

            mSure = true;
        }
        catch(Exception e) 
        {
            Debug.LogError("[TimeKeeper]: Player login Error\n" + e.ToString());
            mSure = false;
        }
    }

    private static void SetOfflineOffset()
    {
        // how far off are we from the server time? 
        mOfflineOffset = BaseServerTime - UtcTime;

        SaveUtils.SaveOfflineOffsetTime(mOfflineOffset);
    }

    public static void SetDebugOffsetTime(int days, int hours, int minutes)
    {
        TimeSpan tempDebugTime = new TimeSpan(days, hours, minutes, 0);
        mDebugOffset = tempDebugTime;
        SaveUtils.SaveDebugOffsetTime(tempDebugTime);
    }

    /// <summary>
    /// Should be called when the player loses focus (sets TimeKeepers to unverified) until the player
    /// is able to login again.
    /// </summary>
    public static void LoseFocus() 
    {
        mSure = false;
    }

    private static void HandleLastLogin() 
    {
        LastLogin = SaveUtils.GetLastLoginTime();
        SaveUtils.SaveLastLoginTime(BaseServerTime);
    }

    private static void SetDeviceMidnight() 
    {
        LocalMidnight = SaveUtils.GetMidnight();
        if(LocalMidnight == default(DateTime)) 
        {
            DateTime midnight = DateTime.Today;
            TimeSpan diff = Globals.ServerLoginTime - DateTime.Now;
            LocalMidnight = midnight.Add(diff);
            SaveUtils.SaveMidnight(LocalMidnight);
        }
    }

    /// <summary>
    /// Gets the time remaining until the given day (counted in days since Jan 1 2017) starts,
    /// based on the current safe local time
    /// </summary>
    /// <returns>Time remaining until the start of the given day</returns>
    public static TimeSpan TimeUntilDay(int daysSinceJanFirst2017) 
    {
        TimeSpan local_time = LocalMidnight.TimeOfDay;
        int diff = daysSinceJanFirst2017 - LocalDay;
        TimeSpan current_time = SafeLocalTime.TimeOfDay;
        return new TimeSpan(diff * 24, 0, 0).Subtract(current_time);
    }

    /// <summary>
    /// This function should be called once per frame from the Game class.
    /// </summary>
    public static void Update() 
    {
        mSessionTimeCounter += UnityEngine.Time.unscaledDeltaTime;
        mGameCounter += UnityEngine.Time.unscaledDeltaTime;
    }

    // PUBLIC TIMEKEEPING ACCESSES /////////////////////////////////////////////////////////////////
    /// <summary>
    /// This is the primary public variable on which all TimeKeeping functions should be sourced
    /// </summary>
    /// <value>The safe UTC time.</value>
    public static DateTime SafeUtcTime 
    {
        get
        {
            if(!AreYouSure) 
            {
                return UtcTime.Add(mOfflineOffset);
            }
            TimeSpan diff = UtcTime.Subtract(BaseSystemTime);
            //calculate our predicted server time
            return BaseServerTime.Add(diff);
        }
    }

    /// <summary>
    /// This is the primary public variable for all TimeKeeping functions which gets SafeTime in the local timezone
    /// </summary>
    /// <value>The safe local time.</value>
    public static DateTime SafeLocalTime 
    {
        get
        {
            if(!AreYouSure) 
            {
                return LocalTime.Add(mOfflineOffset);
            }
            TimeSpan diff = LocalMidnight.TimeOfDay;
            return SafeUtcTime.Subtract(diff);
        }
    }

    private static DateTime UtcTime 
    {
        get
        {
            return DateTime.UtcNow;
        }
    }

     private static DateTime LocalTime
    {
        get
        {
            return DateTime.Now;
        }
    }


    public static TimeSpan OfflineOffset
    {
        get
        {
            return mOfflineOffset;
        }
    }

    /// <summary>
    /// Gets the current session seconds
    /// </summary>
    public static float SessionSeconds
    {
        get { return mSessionTimeCounter; }
    }

    /// <summary>
    /// Gets the current game seconds
    /// </summary>
    public static float GameSeconds
    {
        get { return mGameCounter; }
    }
	
    /// <summary>
    /// Gets the TimeSpan between the players last login attempt and the current SafeUtcTime
    /// </summary>
    public static TimeSpan TimeSinceLastLogin
    {
        get { return SafeUtcTime.Subtract(LastLogin); }
    }

    /// <summary>
    /// Gets the current session time as a TimeSpan
    /// </summary>
    public static TimeSpan SessionTime
    {
        get { return new TimeSpan(0, 0, (int)mSessionTimeCounter); }
    }

    /// <summary>
    /// Gets the total amount of time this user has played in all previous sessions (including this one)
    /// </summary>
    public static TimeSpan TotalTime
    {
        get { return TotalPlayTime.Add(SessionTime); }
    }

    /// <summary>
    /// Gets whether or not the player has updated using the server.  Required true for most functions.
    /// </summary>
    public static bool AreYouSure
    {
        get { return mSure; }
    }

    /// <summary>
    /// The day since jan 1 2017
    /// </summary>
    public static int UtcDay
    {
        get { return (int)SafeUtcTime.Subtract(mStartDate).TotalDays; }
    }

    public static int LocalDay
    {
        get { return (int)SafeLocalTime.Subtract(mStartDate).TotalDays; }
    }

    public static int LastLoginDay
    {
        get
        {
            if(LastLogin == default(DateTime))
                return 0;
            return (int)LastLogin.Subtract(mStartDate).TotalDays;
        }
    }

    public static bool IsTimeOffset
    {
        get {
#if DEBUG
            return !(mDebugOffset.Days == 0 && mDebugOffset.Hours == 0 && mDebugOffset.Minutes == 0);
#else
            return false;
#endif
        }
    }

    public static TimeSpan DebugOffset { get { return mDebugOffset; } }

    public static TimeSpan TimeToLocalMidnight
    {
        get
        {
            DateTime next = new DateTime(SafeLocalTime.Year, SafeLocalTime.Month, SafeLocalTime.Day).AddDays(1.0);
            return next.Subtract(SafeLocalTime);
        }
    }
}
