/*
 * A one-step sequencer action that asks the current map manager to play the next level and then
 * ends itself at once.
 */
using UnityEngine;

public class AutoPlayNextLevelAction : BaseAction
{
    #region Public Methods
    
    public AutoPlayNextLevelAction() : base()
    {
        
    }

    public override bool CanStart()
    {
        return true;
    }

    public override bool Start()
    {
        Game.Instance.CurrentMapManager.PlayNextLevel();
        End();
        return true;
    }

    #endregion Public Methods
}
