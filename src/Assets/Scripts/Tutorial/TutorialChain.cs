/*
 * Runs an ordered list of tutorial links one after another, up to MaxRuns times. Activate
 * initializes the first link's start cue, and LinkComplete moves ActiveLink on, locks the level
 * and initializes the next cue, or terminates after the last link. Terminate counts a run, saves
 * used tutorials and finishes the active tutorial. If runs remain it resets every link's group and
 * starts again. SkipToEnd force-ends the current link and gives bonus rewards for the links after
 * it.
 */
using System;
using System.Collections.Generic;

public class TutorialChain
{
    private List<TutorialLink> mLinks = new List<TutorialLink>();
    public int GUID;
    public string Name;
    /// <summary>
    /// The parameterless constructor leaves this at 0, so Activate does nothing for such a chain
    /// until it is set.
    /// </summary>
    public int MaxRuns;
    public int RunCount;
    /// <summary>
    /// Index into mLinks of the link now running.
    /// </summary>
    public int ActiveLink;

    public bool IsJustInTime
    {
        get;
        set;
    }

    public JustInTime JustInTimeType;

    public int LinkCount
    {
        get { return mLinks.Count; }
    }

    public TutorialChain(int id, string name, int max)
    {
        IsJustInTime = false;
        Name = name;
        GUID = id;
        MaxRuns = max;
        RunCount = 0;
    }

    public TutorialChain()
    {
        IsJustInTime = false;
        Name = "Unknown";
    }

    public TutorialLink AddTutorialLink()
    {
        TutorialLink link = new TutorialLink(this);
        mLinks.Add(link);
        return link;
    }

    public void LinkStarted()
    {
        Game.Instance.Tutorials.IsActive = true;
        Game.Instance.Tutorials.SetActiveTutorial(this);
    }

    public void LinkComplete()
    {
        // With 3 links and ActiveLink 1 this moves to link 2. At link 2, 3 > 3 is false, so the
        // chain ends.
        if(mLinks.Count > ActiveLink + 1)
        {
            ActiveLink++;

            if(Globals.Level != null)
                Globals.Level.Lock();

            mLinks[ActiveLink].StartCue.Initialize();
            
        }
        else
        {
            Game.Instance.Tutorials.IsActive = false;
            Terminate();
        }
    }

    // Skips the rest of this tutorial to the end and gives bonus rewards.
    public void SkipToEnd()
    {
        // Force it to end up to and including the current link.
        mLinks[ActiveLink].ForceEnd();

        // Now go down all subsequent links and give bonus rewards for later links, stopping at the chain end.
        while(mLinks.Count > ActiveLink + 1)
        {
            ActiveLink++;

            for(int i = 0; i < mLinks[ActiveLink].Rewards.Count; ++i)
            {
                // The reward source name joins Name and GUID, so a chain named Intro with GUID 5
                // gives "Intro_5".
                Inventory.GiveBonusReward(mLinks[ActiveLink].Rewards[i].Type, mLinks[ActiveLink].Rewards[i].Amount, ItemSource.Tutorial, Name + "_" + GUID);
            }
        }

        // IsActive is cleared before Terminate, which may restart the chain.
        Game.Instance.Tutorials.IsActive = false;
        Terminate();
    }

    public void Activate()
    {
        if(mLinks.Count > 0 && RunCount < MaxRuns)
        {            
            mLinks[0].StartCue.Initialize();
            ActiveLink = 0;
        }
    }

    public void Terminate()
    {
        RunCount++;
        Game.Instance.Tutorials.SaveUsedTutorials();
        Game.Instance.Tutorials.FinishActiveTutorial();

        // RunCount has already been increased, so with MaxRuns 2 a single restart follows the
        // first run.
        if(RunCount < MaxRuns)
        {
            //reset listener chain
            for(int i = 0; i < mLinks.Count; i++)
            {
                mLinks[i].Group.Reset();
            }

            Activate();
        }
    }

    public void Cancel()
    {
        for(int i = 0; i < mLinks.Count; i++)
        {
            mLinks[i].Cancel();
        }
        // With no links left, Activate does nothing until links are added again.
        ActiveLink = 0;
        mLinks.Clear();
    }

    public void AddLink(TutorialLink link)
    {
        mLinks.Add(link);
    }
}
