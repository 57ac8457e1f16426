/// <summary>
/// Opens the theme selection dialog with mData's pie, slice and theme. The dialog receives End as
/// its callback, so the dialog determines when this action finishes.
/// </summary>
public class RevealEnvelopesAction : BaseAction
{
    public ProgressPoint mData;

    public RevealEnvelopesAction(ProgressPoint data)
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
