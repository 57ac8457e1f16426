/*
 * Processes the finished level's results, sends LevelComplete with the level ID, and after 0.5 s
 * opens the level-complete dialog. The action ends only when that dialog's controller invokes its
 * SequencerAdvance hook.
 */
using AssemblyCSharp;
using UnityEngine;

public class ShowEndGameDialogsAction : BaseAction
{
    
    public ShowEndGameDialogsAction ()
    {
    }

    public override bool CanStart()
    {
        return true;
    }

    public override bool Start()
    {
        ProcessFinalLevelResults();
        Game.Instance.LevelCompleteEnd();
        Wait.For(0.5f, () => 
            { DialogManager.Instance.Show<LevelCompleteController>("LevelCompleteDialog", SetUp); });
        return true;
    }

    private void SetUp(LevelCompleteController ctrl)
    {
        // The dialog, not this action, decides when the sequence moves on, by calling this
        // delegate.
        ctrl.SequencerAdvance = FinishShowEndGameDialogAction;
    }

    private void FinishShowEndGameDialogAction()
    {
        Logger.Log("Finish ShowEndGameDialogAction");
        End();
    }

    private void ProcessFinalLevelResults()
    {
        // Removes the doom state before the level results are processed and completion is
        // signalled.
        LifeManager.Instance.RemoveDoom();
        Globals.Level.ProcessLevelResults();
        Signal.Send<long>(SigType.LevelComplete, Globals.Level.Data.ID);
    }

}
