/*
 * Lazily created singleton that runs the smoke test and keeps its log. StartTest turns off
 * tutorials and plays a SMOKE-group sequence of five level loops, calling EndSmokeTest when it
 * completes. Every action reports through LogAction, which appends to mLog and soft-kills the
 * SMOKE group on an Error entry.
 */
using UnityEngine;
using System.Text;
using Red;
using VikingCrewTools.UserPreference;

public class SmokeTestController {
    public static SmokeTestController sInstance;
    public ActionManager SmokeSequence;
    public StringBuilder mLog;
    public int SequenceId;

    /// <summary>
    /// The first read creates the instance and calls Initialize, so mLog exists before any
    /// LogAction.
    /// </summary>
    public static SmokeTestController Instance
    {
        get
        {
            if( sInstance == null)
            {
                sInstance = new SmokeTestController();
                sInstance.Initialize();
            }
           return sInstance;

        }
    }
    
    public bool Initialize ()
    {
        mLog = new StringBuilder("SMOKE TEST LOG:\n");
        return true;
    }
        
   public void StartTest ()
    {
        TurnOffTutorials();

        // Levels are played in the order listed, each loop starting from the map state the
        // previous one left.
        SequenceId = Sequencer.CreateSeq("PlayLevelLoop", "SMOKE");
        Sequencer.Seq(SequenceId).AddAction(new PlayLevelLoopAction(5247610657952963504));
        Sequencer.Seq(SequenceId).AddAction(new PlayLevelLoopAction(5247747463802467954));
        Sequencer.Seq(SequenceId).AddAction(new PlayLevelLoopAction(5247672017854937374));
        Sequencer.Seq(SequenceId).AddAction(new PlayLevelLoopAction(5247731057747312944));
        Sequencer.Seq(SequenceId).AddAction(new PlayLevelLoopAction(5247732354918992404));
        Sequencer.Seq(SequenceId).AddOnCompleteAction(EndSmokeTest);
        Sequencer.Seq(SequenceId).Play();
    }

    public void TurnOffTutorials()
    {
        Game.Instance.Tutorials.Enabled = false;
    }

    public void LogAction(SmokeActionType t, string s)
    {
         mLog.AppendLine(s);

         if (t == SmokeActionType.Error)
         {
             Debug.LogError("Smoke Controller caught error: Kill Sequence: " + s);
              Sequencer.Instance.SoftKillGroup("SMOKE");
         }
         else
         {
             Debug.Log(s);
         }
    }
    
    public void EndSmokeTest()
    {
        // Prints the whole log as one error-level entry.
        Debug.LogError(mLog.ToString());
    }

    public void ConsoleLog()
    {

    }
}
