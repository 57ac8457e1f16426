/*
 * Asks which data branch to use for one DataType and reports back through a callback. SetData must
 * run before any button handler. Each handler does its own work, and then Close calls the callback
 * and removes the dialog.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChooseBranchController : DialogController
{
    private System.Action mOnClose;
    private DataType mType;

    public Text Message;

    public override bool Initialize(string name)
    {
        base.Initialize(name);

        return true;
    }

    public override void Terminate()
    {
        base.Terminate();
    }

    public override void Enter()
    {
        base.Enter();
        Entered();
    }

    public override void Exit(bool terminate)
    {
        base.Exit(terminate);
        Exited();
    }

    public void SetData(DataType type, System.Action onClose)
    {
        mType = type;
        mOnClose = onClose;

        Message.text = type.ToString() + " Data:";
    }

    public void HandleMainLine()
    {
        // Leaves the working branch as it is and only closes the dialog.
        Close();
    }

    public void HandleBranch()
    {
        DataManager.Instance.SetWorkingBranch(mType);
        Close();
    }

    public void HandleClear()
    {
        // Clears the local-branch flag for this type without changing the working branch.
        SaveUtils.SetHasLocalBranch(mType, false);
        Close();
    }


    private void Close()
    {
        // The callback may be null and runs before the dialog is removed.
        if(mOnClose != null)
        {
            mOnClose();
        }
        DialogManager.Instance.Remove("ChooseBranchDialog");
    }
}
