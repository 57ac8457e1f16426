/*
 * Shows the showcase on the last completed intro marker, then unselects the marker and ends after
 * 0.75 seconds. If there is no such marker, the action ends immediately and Start still returns
 * true.
 */
using UnityEngine;


public class RevealOprahsLetterAction : BaseAction
{
    public RevealOprahsLetterAction()
    {
    }

    public override bool CanStart()
    {
        return true;
    }

    public override bool Start()
    {
        if(Game.Instance.CurrentMapManager.LastCompletedIntroMarker == null)
        {
            End();
            return true;
        }

        Game.Instance.CurrentMapManager.LastCompletedIntroMarker.ShowShowcase(0.0f);
        Wait.For(0.75f, () =>
        {
            Game.Instance.CurrentMapManager.LastCompletedIntroMarker.FinishUnselect();

            End();
        });
        return true;
    }
}
