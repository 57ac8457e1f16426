/*
 * Closes the level-complete and quote card dialogs and starts a screen transition from the level
 * to the current episode, ending when the transition calls back.
 */
using UnityEngine;

public class TransitionToEpisodeAction : BaseAction
{

    #region Public Methods

    public TransitionToEpisodeAction()
    {
	}

	public override bool CanStart()
	{
		return true;
	}

    public override bool Start()
    {
        DialogManager.Instance.Remove("LevelCompleteDialog");
        DialogManager.Instance.Remove("LevelQuoteCardDialog");
		ScreenTransitionController ctrl = (ScreenTransitionController)DialogManager.Instance.Show("ScreenTransition");
		// If no transition controller comes back, or it is already exiting, the game exits to main
		// and the action ends directly.
		if (ctrl != null && !ctrl.IsExiting)
			ctrl.SetNextState (ScreenTransitionController.NextState.EpisodeFromLevel, EpisodeManager.Instance.Current.Id, FinishTransitionToEpisodeAction);
		else {
			Game.Instance.ExitToMain();
			FinishTransitionToEpisodeAction ();
		}
		return true;
    }

    public void FinishTransitionToEpisodeAction()
    {
        Logger.Log("Finish Transition TO Episode Action");
        End();
    }
    #endregion Public Methods
}
