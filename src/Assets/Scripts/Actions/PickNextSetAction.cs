/*
 * Opens the theme selection dialog and passes it mData's pie, slice and theme. End is handed over
 * as the callback, so the dialog decides when this action finishes.
 */
using UnityEngine;


public class PickNextSetAction : BaseAction
{
    public ProgressPoint mData;

    public PickNextSetAction(ProgressPoint data)
    {
        mData = data;
    }

    public override bool CanStart()
    {
        return true;
    }

    public override bool Start()
    {
        ThemeSelectionController dialog = DialogManager.Instance.Show("ThemeSelectionDialog") as ThemeSelectionController;
        dialog.SetData(mData.Pie, mData.Slice, mData.Theme, End);
        return true;
    }

}
