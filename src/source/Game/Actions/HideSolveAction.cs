/*
 * Removes the solve HUD if it is shown and ends when that removal completes, or ends at once if it
 * is not shown; either way, it then swaps the game HUD for the info HUD.
 */
using AssemblyCSharp;
using System.Collections.Generic;
using UnityEngine;

public class HideSolveAction : BaseAction
{
    
    public HideSolveAction ()
    {
    }

    public override bool CanStart()
    {
        return true;
    }

    public override bool Start()
    {
        if (DialogManager.Instance.IsActiveUI("SolveHUD"))
            DialogManager.Instance.Remove("SolveHUD", End);
        else
            End();
        DialogManager.Instance.Remove("GameHUD");
        DialogManager.Instance.Show("GameInfoHUD");

        return true;
    }
}
