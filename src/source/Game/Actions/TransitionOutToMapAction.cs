/*
 * Hides the level background, starts the map's quote reveal animation, and shows the map HUD with
 * its top bar marked as not showing. The action ends when the HUD show completes.
 */
using UnityEngine;

public class TransitionOutToMapAction : BaseAction
{
    private bool mAutoAdvance = false;
    public TransitionOutToMapAction(bool autoAdvance)
        : base()
    {
        mAutoAdvance = autoAdvance;
    }

    public override bool CanStart()
    {
        return true;
    }

    public override bool Start()
    {
        Game.Instance.CurrentLevel.HideBackground(1);
        Game.Instance.CurrentMapManager.AnimateQuoteReveal(0.0f, 2f, 3f);
        DialogManager.Instance.Show<MapHudController>("MapHUD", SetUp, End);
        return true;
    }

    public void SetUp(MapHudController ctrl)
    {
        ctrl.ShowingTopHud = false;
    }
}
