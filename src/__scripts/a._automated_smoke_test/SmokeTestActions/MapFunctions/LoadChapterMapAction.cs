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
        End();
    }

    public override void InterruptOverride(ActionFailType type)
    {

    }
}
