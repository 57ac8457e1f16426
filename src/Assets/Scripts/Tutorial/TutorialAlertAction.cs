/*
 * Tutorial step that shows a "TutorialAlert" dialog on the tutorial canvas. The constructor splits
 * its argument on ';'. Start accepts two or three parts, registers this as the alert action, turns
 * the tutorial UI on and passes the parts to the controller's SetPosition.
 */
using System;
using UnityEngine;

public class TutorialAlertAction : BaseAction
{
    public string[] indexStrings;
    public TutorialAlertAction(string args) 
    {
        // Empty entries are kept, so "a;" gives two parts, and "a;b;c;d" gives four, which Start
        // rejects.
        indexStrings = args.Split( new char[]{ ';' });
        Initialize();
    }

    public override void Initialize() {}
    public override void ActiveUpdate() {}

    public override bool Start() 
    {
        // A rejected start does not call base.Start and shows nothing.
        if(indexStrings.Length < 2)
        {
            Logger.Log("Warning: Your tutorial Alert Action does not have sufficient arguments!", Logger.Level.Warning);
            return false;
        }
        else if(indexStrings.Length > 3)
        {
            Logger.Log("Warning: Your tutorial Alert Action has too many arguments!", Logger.Level.Warning);
            return false;
        }
        else
        {
            base.Start();

            Game.Instance.Tutorials.RegisterAction(TutorialManager.TutorialActionType.Alert,this);
			
            Game.Instance.Tutorials.UISwitch(true);

			DialogManager.Instance.Show<TutorialAlertController>("TutorialAlert", CanvasTarget.Tutorial, (TutorialAlertController ctrl) => {
				ctrl.SetPosition(indexStrings);
			});

            return true;
        }
    }

    public override void End() 
    {
        base.End();

		// The action is unregistered only once the dialog's removal completes.
		DialogManager.Instance.Remove("TutorialAlert", () => {
			Game.Instance.Tutorials.UnregisterAction(TutorialManager.TutorialActionType.Alert);
		});
    }

    public override bool CanStart()
    {
        return true;
    }
	
}
