/// <summary>
/// Reuses the theme selection dialog that is already active instead of showing a new one. It feeds
/// the dialog mData's pie, slice and theme, with End as the callback that finishes this action.
/// </summary>
public class ShowGiftsAction : BaseAction
{

    public ProgressPoint mData;

    public ShowGiftsAction(ProgressPoint data)
    {
        mData = data;
    }

    public override bool CanStart()
    {
        return true;
    }

    public override bool Start()
    {
        ThemeSelectionController dialog = DialogManager.Instance.GetActiveDialog("ThemeSelectionDialog") as ThemeSelectionController;
        dialog.SetData(mData.Pie, mData.Slice, mData.Theme, End);
        return true;
    }
}
