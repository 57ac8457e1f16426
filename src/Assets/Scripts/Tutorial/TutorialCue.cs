/*
 * Triggers that wait for an event and then run CueAction once. Each subclass keeps its data string
 * from the constructor. Initialize parses it where needed and subscribes to a Signal type, or
 * starts a Wait timer. The handler applies any filter and calls DoAction, which calls Terminate
 * first and then invokes CueAction unless EarlyTerminate is set. The signal-based cues refuse to
 * subscribe while CueAction is null, so it must be set before Initialize.
 */
using UnityEngine;
using System;

public abstract class TutorialCue {

    /// <summary>
    /// Raw argument text taken from the tutorial data.
    /// </summary>
    protected string DataString;
    /// <summary>
    /// Set by ParseDataString. When false, any signal of the cue's type triggers it.
    /// </summary>
    protected bool RequireTest;
    public bool EarlyTerminate;   // true if the cue should not invoke its action when DoAction() is called, and just turn off

    /// <summary>
    /// Invoked at most once per trigger, after the cue has unsubscribed.
    /// </summary>
    public Action CueAction;

    public abstract bool Initialize();
    public abstract void Terminate();
    public abstract bool ParseDataString(string s);
    public abstract void DoAction();
}

/// <summary>
/// Cue that invokes on Signal.StartLevel
/// </summary>
public class TutorialCueLevelStart : TutorialCue
{
    /// <summary>
    /// Level id that StartLevel must carry when RequireTest is true.
    /// </summary>
    public long Test;

    public TutorialCueLevelStart(string s)
    {
        DataString = s;
    }

    public override bool Initialize()
    {
        if(!ParseDataString(DataString) || CueAction == null)
        {
            Logger.Log("Unable to Parse Tutorial Test Data: " +  DataString + " to float." ,Logger.Level.Error);
            return false;
        }
        // Subscribes only after a successful parse with CueAction set.
        Signal.AddListener<long>(SigType.StartLevel,HandleLevelStarted,true);
        return true;
    }

    public override void Terminate()
    {
        Signal.RemoveListener<long>(SigType.StartLevel,HandleLevelStarted);
    }

    public void HandleLevelStarted(long levelId)
    {
        // While tutorials are disabled, signals are ignored but the listener stays, so a later
        // signal can still trigger the cue.
        if(!Game.Instance.Tutorials.Enabled)
        {
            return;
        }
        if(!RequireTest)
        {
            DoAction();
            return;
        }
        // With data "12", Test is 12 and the cue fires only when level 12 starts.
        if(Test == levelId)
            DoAction();
    }

    public override bool ParseDataString(string s)
    {
        // A null or empty string removes the filter, so any level start triggers the cue.
        if(s == null || s == string.Empty)
        {
            RequireTest = false;
            return true;
        }
        try 
        {
            // DataString is parsed, which is the same string Initialize passes in. Text such as
            // "abc" throws FormatException, and a value outside the Int64 range throws
            // OverflowException; both give false.
            Test = Convert.ToInt64(DataString);
        }
        catch (OverflowException) 
        {
            Logger.Log(String.Format("{0} is outside the range of the Int64 type.", DataString), Logger.Level.Error);
            return false;
            
        } 
        catch (FormatException) 
        {
            Logger.Log(string.Format("{0} is not formatted correctly for a long.", DataString), Logger.Level.Error);
            return false;
        } 
        RequireTest = true;
        return true;
    }

    public override void DoAction()
    {
        // Unsubscribing before the action runs keeps the cue from firing again on a later signal.
        if(EarlyTerminate)
        {
            Terminate();
            return;
        }

        Terminate();
        CueAction();
    }
}

/// <summary>
/// Cue that invokes on Signal.LevelReady
/// </summary>
public class TutorialCueLevelReady : TutorialCue
{
    /// <summary>
    /// Level id that LevelReady must carry when RequireTest is true.
    /// </summary>
    public long Test;

    public TutorialCueLevelReady(string s)
    {
        DataString = s;
    }

    public override bool Initialize()
    {
        if(!ParseDataString(DataString) || CueAction == null)
        {
            Logger.Log("Unable to Parse Tutorial Test Data: " +  DataString + " to float." ,Logger.Level.Error);
            return false;
        }
        
        // Same rules as the level-start cue, but it listens for LevelReady.
        Signal.AddListener<long>(SigType.LevelReady,HandleLevelReady,true);

        return true;
    }

    public override void Terminate()
    {
        Signal.RemoveListener<long>(SigType.LevelReady,HandleLevelReady);
    }

    public void HandleLevelReady(long levelId)
    {
        if(!Game.Instance.Tutorials.Enabled)
        {
            return;
        }
        Logger.Log("Level is Ready.",Logger.Level.Verbose);
        if(!RequireTest)
        {
            DoAction();
            return;
        }

        // With data "7", only LevelReady for level 7 triggers the cue.
        if(Test == levelId)
            DoAction();   
    }

    public override bool ParseDataString(string s)
    {
        if(s == null || s == string.Empty)
        {
            RequireTest = false;
            return true;
        }
        try 
        {
            // Parsed with the same Int64 rules and failure results as the level-start cue.
            Test = Convert.ToInt64(DataString);
        }
        catch (OverflowException) 
        {
            Logger.Log(String.Format("{0} is outside the range of the Int64 type.", DataString), Logger.Level.Error);
            return false;
            
        } 
        catch (FormatException) 
        {
            Logger.Log(string.Format("{0} is not formatted correctly for a long.", DataString), Logger.Level.Error);
            return false;
        } 
        RequireTest = true;
        return true;
    }

    public override void DoAction()
    {
        if(EarlyTerminate)
        {
            Terminate();
            return;
        }

        Terminate();
        CueAction();
    }
}

public class TutorialCueJustInTime : TutorialCue
{
    public JustInTime TestType
    {
        get;
        private set;
    }

    public TutorialCueJustInTime(string s)
    {
        DataString = s;

        // Parsing happens here, so TestType is known before Initialize. A failure is only logged.
        if(!ParseDataString(DataString))
        {
            Logger.Log("Unable to parse justintime tutorialCue",Logger.Level.Error);
        }
    }

    public override bool Initialize()
    {
        // Initialize does not parse again; it only checks CueAction.
        if(CueAction == null)
        {
            return false;
        }

        Signal.AddListener<JustInTime>(SigType.JustInTimeTutorial,HandleSignal,true);

        return true;
    }

    public override void Terminate()
    {
        Signal.RemoveListener<JustInTime>(SigType.JustInTimeTutorial,HandleSignal);
    }

    public void HandleSignal(JustInTime jit)
    {
        if(!Game.Instance.Tutorials.Enabled)
        {
            return;
        }

        if(!RequireTest)
        {
            DoAction();
            return;
        }

        // Only the JustInTime value parsed from the data triggers the cue.
        if(TestType == jit)
        {
            DoAction();
        }   
    }

    public override bool ParseDataString(string s)
    {
        if(s == null || s == string.Empty)
        {
            RequireTest = false;
            return true;
        }
        // Empty entries are dropped, so ",A," gives one option. "A,B" gives two, leaving
        // RequireTest false, and since Initialize ignores the parse result the cue then reacts to
        // every JustInTime signal.
        string[] options = DataString.Split( new char[]{ ',' },StringSplitOptions.RemoveEmptyEntries);

        if(options.Length != 1)
        {
            RequireTest = false;
            return false;
        }

        TestType = Utils.ParseEnum<JustInTime>(options[0]);
        RequireTest = true;
        return true;
    }

    public override void DoAction()
    {
        if(EarlyTerminate)
        {
            Terminate();
            return;
        }

        Terminate();
        CueAction();
    }
}

/// <summary>
/// Cue that triggers on touch down
/// </summary>
public class TutorialCueTouchDown : TutorialCue
{
    /// <summary>
    /// Fires on the first touch anywhere, with no filter.
    /// </summary>
    public TutorialCueTouchDown(string s)
    {
        DataString = s;
    }

    public override bool Initialize()
    {
        if(!ParseDataString(DataString) || CueAction == null)
        {
            
            Logger.Log("Unable to Parse Tutorial Test Data: " +  DataString + " to float." ,Logger.Level.Error);
            return false;
        }

        Signal.AddListener<Vector2>(SigType.TouchDown,HandleTouchDown,true);

        return true;
    }

    public override void Terminate()
    {
        Signal.RemoveListener<Vector2>(SigType.TouchDown,HandleTouchDown);
    }

    public void HandleTouchDown(Vector2 pos)
    {
        // The listener is removed on the first touch, and Terminate inside DoAction removes it
        // again.
        Signal.RemoveListener<Vector2>(SigType.TouchDown,HandleTouchDown);

        Logger.Log("Tutorial TouchDown.",Logger.Level.Verbose);

        DoAction();
    }

    public override bool ParseDataString(string s)
    {
        // Any data is accepted and no test is applied.
        RequireTest = false;
        return true;
    }

    public override void DoAction()
    {
        if(EarlyTerminate)
        {
            Terminate();
            return;
        }

        Terminate();
        CueAction();
    }
}

/// <summary>
/// Cue that triggers when the board has settled
/// </summary>
public class TutorialCueBoardSettled : TutorialCue
{
    private float time;
    private bool wait;

    public TutorialCueBoardSettled(string s)
    {
        DataString = s;

        // A non-empty string is read as the delay passed to Wait.For once the board settles.
        if(s != string.Empty)
        {
            time = Utils.StringToFloat(s);
            wait = true;
        }
    }

    public override bool Initialize()
    {
        if(!ParseDataString(DataString) || CueAction == null)
        {
            Logger.Log("Unable to Parse Tutorial Test Data: " +  DataString + " to float." ,Logger.Level.Error);
            return false;
        }

        Signal.AddListener(SigType.BoardSettled,HandleBoardSettled,true);
        return true;
    }

    public override void Terminate()
    {
        Signal.RemoveListener(SigType.BoardSettled,HandleBoardSettled);
    }

    public void HandleBoardSettled()
    {
        // Only the first settle counts; later ones are ignored once the listener is gone.
        Signal.RemoveListener(SigType.BoardSettled,HandleBoardSettled);

        Logger.Log("Tutorial BoardSettled.",Logger.Level.Verbose);

        if(wait)
        {
            // If EarlyTerminate is set while the delay runs, the delayed DoAction skips CueAction.
            Wait.For(time,DoAction);
        }
        else
        {
            DoAction();
        }   
    }

    public override bool ParseDataString(string s)
    {
        RequireTest = false;
        return true;
    }

    public override void DoAction()
    {
        if(EarlyTerminate)
        {
            Terminate();
            return;
        }

        Terminate();
        CueAction();
    }
}

/// <summary>
/// Cue that tiggers on an internal timer
/// </summary>
public class TutorialCueTimer : TutorialCue
{
    private float time;

    public TutorialCueTimer(string timeString)
    {
        // The argument goes straight into time, and DataString is left empty.
        DataString = string.Empty;

        time = Utils.StringToFloat(timeString);
    }

    public override bool Initialize()
    {
        // Initialize always succeeds and does not check CueAction.
        Wait.For(time,HandleTimerRunOut);

        return true;
    }

    public override void Terminate()
    {
        // We don't cancel the wait, as there may
        // be other listeners to this

        // instead, we rely on the EarlyTerminate flag
        // to ensure any wait calls complete to actions
        // that no longer exist, or already fired
        EarlyTerminate = true;
    }

    public void HandleTimerRunOut()
    {
        Logger.Log("Tutorial Timer.",Logger.Level.Verbose);
        // because this is a wait system, this is outside of this instatiantes
        // control, and may never be invoked. because of this, we do not need to
        // set EarlyTermination to false, for that reason.
        DoAction();
    }

    public override bool ParseDataString(string s)
    {
        return false;
    }

    public override void DoAction()
    {
        // Terminate here only sets EarlyTerminate, so a normal fire sets the flag and then runs
        // CueAction, and any later timer callback finds the flag set and does nothing.
        if(EarlyTerminate)
        {
            Terminate();
            return;
        }

        Terminate();
        CueAction();
    }
}

/// <summary>
/// Cue that triggers on Signal.MapLoaded
/// </summary>
public class TutorialCueMapLoaded : TutorialCue
{
    /// <summary>
    /// Chapter id that MapLoaded must carry when RequireTest is true.
    /// </summary>
    public int Test;

    public TutorialCueMapLoaded(string s)
    {
        DataString = s;
    }

    public override bool Initialize()
    {
        if(!ParseDataString(DataString) || CueAction == null)
        {
            Logger.Log("Unable to Parse Tutorial Test Data: " +  DataString + " to int32." ,Logger.Level.Error);
            return false;
        }
		
		Signal.AddListener<int>(SigType.MapLoaded,HandleMapStarted, true);
		
        return true;
    }

    public override void Terminate()
    {
        Signal.RemoveListener<int>(SigType.MapLoaded,HandleMapStarted);
    }

    /// <summary>
    /// This handler has no Tutorials.Enabled check, so it reacts whenever a map loads.
    /// </summary>
    public void HandleMapStarted(int chapterID)
    {
        Logger.Log("Map Loaded for Tutorial",Logger.Level.Verbose);

        if(!RequireTest)
        {
            DoAction();
            return;
        }

        // With data "3", only MapLoaded for chapter 3 triggers the cue.
        if(Test == chapterID)
            DoAction();
    }

    public override bool ParseDataString(string s)
    {
        if(s == null || s == string.Empty)
        {
            RequireTest = false;
            return true;
        }
        try 
        {
            // Int32 range applies here, so "3000000000" throws OverflowException and parsing
            // returns false.
            Test = Convert.ToInt32(DataString);
        }
        catch (OverflowException) 
        {
            Logger.Log(String.Format("{0} is outside the range of the Int32 type.", DataString), Logger.Level.Error);
            return false;
            
        } 
        catch (FormatException) 
        {
            Logger.Log(string.Format("{0} is not formatted correctly for an int.", DataString), Logger.Level.Error);
            return false;
        } 
        RequireTest = true;
        return true;
    }

    public override void DoAction()
    {
        if(EarlyTerminate)
        {
            Terminate();
            return;
        }

        Terminate();
        CueAction();
    }
}
