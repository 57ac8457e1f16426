/*
 * Runs a quote card dialog that owns a state machine with three states, "Showing", "Display" and
 * "Hiding". The machine is created in Initialize and begins in "Showing". Enter and Exit have no
 * animation: each calls Entered or Exited right after the base call, so the transition completes
 * at once.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelQuoteCardController : DialogController
{
    private TweenComp CurrentAnimation;
    public RectTransform QuoteContainer;

    /// <summary>
    /// Created in InitializeStates; no code shown here changes its state after Begin.
    /// </summary>
    private StateMachine mState;

    #region DialogController Implementation

    //-----------------------------------------------------------------------------
    //  Initialize
    //-----------------------------------------------------------------------------
    public override bool Initialize(string name)
    {
        base.Initialize(name);
        InitializeStates();
        return true;
    }

    //-----------------------------------------------------------------------------
    //  Terminate
    //-----------------------------------------------------------------------------
    public override void Terminate()
    {
        base.Terminate();
    }

    //-----------------------------------------------------------------------------
    //  Enter
    //-----------------------------------------------------------------------------
    public override void Enter()
    {
        base.Enter();
        // No entrance animation, so Entered follows immediately.
        Entered();
    }

    //-----------------------------------------------------------------------------
    //  Exit
    //-----------------------------------------------------------------------------
    public override void Exit(bool terminate)
    {
        base.Exit(terminate);
        // No exit animation, so Exited follows immediately.
        Exited();
    }

    #endregion

    #region Methods

    //-----------------------------------------------------------------------------
    //  ShowQuoteCard
    //-----------------------------------------------------------------------------
    public void ShowQuoteCard()
    {
    }

    #endregion

    #region Private Methods

    //-----------------------------------------------------------------------------
    //  InitializeStates
    //-----------------------------------------------------------------------------
    private void InitializeStates()
    {
        mState = new StateMachine("QuoteCardStates");
        mState.CreateState("Showing");
        mState.CreateState("Display");
        mState.CreateState("Hiding");
        // The machine is in "Showing" as soon as the dialog is initialized.
        mState.Begin("Showing");
    }

    #endregion

}
