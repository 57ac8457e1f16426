/*
 * Applies the newly selected theme to a completed slice and plays the map intro. The theme
 * selection dialog must already be active, because Start hides its gifts and shows the selection.
 * It then records the theme in progress, applies it to the slice's levels and completes the
 * marker. The action ends 0.85 seconds after the intro starts.
 */
using System;


public class SelectEnvelopeAction : BaseAction
{
    public ProgressPoint mData;
    public ProgressWheelControl mWheel;
    public SliceCompleteBackgroundEffect Background;

    public SelectEnvelopeAction(ProgressPoint data, ProgressWheelControl wheel)
    {
        mData = data;
        mWheel = wheel;
    }

    public override bool CanStart()
    {
        return true;
    }

    public override bool Start()
    {
        ThemeSelectionController dialog = DialogManager.Instance.GetActiveDialog("ThemeSelectionDialog") as ThemeSelectionController;
        dialog.HideGifts();
        dialog.ShowSelected();
        Game.Instance.Progress.SelectATheme(mData.Pie, mData.Slice, Game.Instance.CurrentMapManager.ProgressSequence.NewSelectedTheme, true);
        Game.Instance.CurrentMapManager.SetThemeOnLevels(Game.Instance.Progress.GetLevelsInProgressPack(mData.Pie, mData.Slice), Game.Instance.CurrentMapManager.ProgressSequence.NewSelectedTheme);
        Game.Instance.CurrentMapManager.CompleteProgressMarker(mData.Pie, mData.Slice, Game.Instance.CurrentMapManager.ProgressSequence.NewSelectedTheme);
 
        Game.Instance.CurrentMapManager.Intro();
        Wait.For(0.85f, End);
        return true;
    }
}
