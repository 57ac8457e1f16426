using UnityEngine;
using System.Collections.Generic;
using System;

[Serializable]
public class TutorialsData : DataFile
{
    public List<TutorialChainData> Tutorials;
    public Dictionary<string,string> ToolTips;

    /// <summary>
    /// Both collections are created here, so a new instance never holds null lists.
    /// </summary>
    public TutorialsData() : base()
    {
        Tutorials = new List<TutorialChainData>();
        ToolTips = new Dictionary<string, string>();
    }
    /// <summary>
    /// Builds a single chain of two links. The second link uses a Time start signal with its value
    /// held as the text "2.0".
    /// </summary>
    public static TutorialsData GetTestData()
    {
        TutorialsData data = new TutorialsData();

        TutorialChainData chain1 = new TutorialChainData();
        chain1.Name = "Test01";
        // Max is kept as text, not a number.
        chain1.Max = "1";
        
        TutorialLinkData link1 = new TutorialLinkData();
        link1.StartSignal = "StartLevel";
        link1.EndSignal = "TouchDown";
        TutorialActionData action1 = new TutorialActionData();
        action1.Type = "Alert";
        action1.Args = "This is a test of a new Tutorial";
        link1.Actions.Add(action1);
        chain1.Links.Add(link1);

        TutorialLinkData link2 = new TutorialLinkData();
        link2.StartSignal = "Time";
        link2.EndSignal = "TouchDown";
        link2.StartCondition = "2.0";
        TutorialActionData action2 = new TutorialActionData();
        action2.Type = "Alert";
        action2.Args = "It has been 2 seconds since your last tutorial.";
        link2.Actions.Add(action2);
        chain1.Links.Add(link2);

        data.Tutorials.Add(chain1);
        return data;
    }
}


[Serializable]
public class TutorialChainData
{
    public int ID;
    public string Name;
    public string Max;
    public List<TutorialLinkData> Links;

    /// <summary>
    /// Links is always created. ID stays 0 until set.
    /// </summary>
    public TutorialChainData()
    {
        Links = new List<TutorialLinkData>();
    }
}
[Serializable]
public class TutorialLinkData
{
    public string StartSignal; //first event to look for in the game
    public string EndSignal; //second event to look for after the first one is seen
    public string StartCondition; // additional parameters that may limit the scope of the first event
    public string EndCondition; //additionl parameters to limit the scope of the second event
    public string StartLevel;
    public List<TutorialActionData> Actions; //sequence of actions to take when link triggers

    public TutorialLinkData()
    {
        Actions = new List<TutorialActionData>();
    }
}

[Serializable]
public class TutorialActionData
{
    public string Type; //eg. AlertModal
    public string Args;

    public TutorialActionData()
    {
    }
}
