/*
 * Destroys the progress sequence's wheel, then terminates the map background and ends the action
 * in the background's callback.
 */
using UnityEngine;


public class RemoveBackgroundAction : BaseAction
{

    public RemoveBackgroundAction()
    {
    }

    public override bool CanStart()
    {
        return true;
    }

    public override bool Start()
    {
        Game.Instance.CurrentMapManager.ProgressSequence.DestoryWheel();
        Game.Instance.CurrentMapManager.Background.Terminate(End);
        return true;
    }
}
