/*
 * Tutorial step that locks the level, switches the tutorial camera on and shows
 * "UIHighlightDialog" aimed at the target named by its argument. Other dialogs are disabled with
 * "SolveHUD" passed in. End reverses each of these steps.
 */
using System;

public class TutorialUIInteractableAction : BaseAction
{
    private string mSettings;

    public TutorialUIInteractableAction(string args) 
    {
        mSettings = args;
        Initialize();
    }

    public override void Initialize() 
    {}

    public override void ActiveUpdate() 
    {}

    public override bool Start() 
    {
        base.Start();
        Logger.Log("Starting Tutorial UI interactable Action",Logger.Level.Warning,LogTag.Tutorials);

        if(Globals.Level != null)
		    Game.Instance.CurrentLevel.Lock();
        Game.Instance.Tutorials.CameraSwitch(true);

        var ctrl = DialogManager.Instance.Show<UIHighlightDialogController>("UIHighlightDialog",CanvasTarget.Tutorial);
        // The argument string is passed unchanged as the highlight target.
        ctrl.SetTarget(mSettings);

        DialogManager.Instance.DisableDialogs("SolveHUD");
        return true;
    }

    public override void End()
    {
        if(Globals.Level != null)
		    Game.Instance.CurrentLevel.Resume(false,false);

        Game.Instance.Tutorials.CameraSwitch(false);

        // Dialogs are re-enabled before the highlight dialog is removed.
        DialogManager.Instance.EnableDialogs();
        DialogManager.Instance.Remove("UIHighlightDialog");
        base.End();
    }

    public override bool CanStart() 
    {
        return true;
    }
}
