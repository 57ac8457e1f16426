/*
 * Requests a transition to the map of the chapter passed to the constructor, and ends when
 * MapLoaded is signalled. The chapter number carried by that signal is not checked, so any map
 * load ends the action.
 */
using UnityEngine;
using Red;

public class LoadChapterMapAction : Red.BaseAction
{
    int Chapter;
    public LoadChapterMapAction(int chapterId) 
    {
        Name = "LoadChapterMap Action";
        Chapter = chapterId;
    }

    public override bool CanStart()
    {
        return true;
    }

    public override void StartOverride()
    {
        SmokeTestController.Instance.LogAction(SmokeActionType.Action, "Start: Load Chapter " + Chapter + " Action.");
        Game.Instance.TransitionToMap(true, Chapter);
        Signal.AddListener<int>(SigType.MapLoaded, HandleMapLoaded, true);
    }

    void HandleMapLoaded(int chapter)
    {
        Signal.RemoveListener<int>(SigType.MapLoaded, HandleMapLoaded);
        End();
    }

    public override void InterruptOverride(ActionFailType type)
    {

    }
}
