/*
 * Restores the map screen: shows the map HUD and the menu panel, resumes the map manager, then
 * ends at once.
 */
using UnityEngine;

public class ResumeMapAction : BaseAction
{
    #region Public Methods
    
    public ResumeMapAction() : base()
    {
        
    }

    public override bool CanStart()
    {
        return true;
    }

    public override bool Start()
    {
        DialogManager.Instance.Show("MapHUD");
		DialogManager.Instance.Show("MenuPanelDialog");
        Game.Instance.CurrentMapManager.Resume();
        End();
        return true;
    }

    #endregion Public Methods
}
