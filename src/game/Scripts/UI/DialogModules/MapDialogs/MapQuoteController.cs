/*
 * Manages up to two quote modules: CurrentQuote is the one being shown, and TransitionQuote is one
 * that is hiding. ShowQuote reuses, swaps or creates modules so that a new quote appears while the
 * old one hides. EndHide removes the hiding module once its hide finishes.
 */
using UnityEngine;
using UnityEngine.UI;

public class MapQuoteController : DialogController
{
    public GameObject Content;

    private MapQuoteModuleController CurrentQuote;
    private MapQuoteModuleController TransitionQuote;

    public bool ShowingQuote
    {
        get
        {
            // Counts as showing when the current module's state is "Visible" or "Showing".
            return CurrentQuote != null && ( CurrentQuote.State == "Visible" || CurrentQuote.State == "Showing" );
        }
    }

    public override bool Initialize( string name )
    {
        base.Initialize( name );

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

    public override void Exit( bool terminate )
    {
        base.Exit( terminate );

        Exited();
    }

    public void ShowQuote( ProgressPoint data )
    {
        // A request for the level already current does nothing.
        if( CurrentQuote != null && CurrentQuote.Level == data.Id )
        {
            return;
        }
        else if( TransitionQuote != null && TransitionQuote.Level == data.Id )
        {
            // The requested level is the one hiding, so it is brought back and the old current
            // hides in its place. For example, with A current and B hiding, a request for B gives
            // B current and A hiding.
            MapQuoteModuleController swap = CurrentQuote;

            CurrentQuote = TransitionQuote;
            CurrentQuote.Show();

            if( swap != null )
            {
                TransitionQuote = swap;
                TransitionQuote.Hide();
            }
        }
        else
        {
            if( CurrentQuote != null )
            {
                // The older hiding module is removed before the current one is demoted, so at most
                // one module is hiding. For example, with A current and B hiding, a request for C
                // removes B, hides A and creates C.
                DialogManager.Instance.RemoveModuleOld( TransitionQuote, this );
                TransitionQuote = CurrentQuote;
                TransitionQuote.Hide();   
            }

            // A new module is created under Content and given this controller as its owner.
            CurrentQuote = (MapQuoteModuleController)DialogManager.Instance.AddModuleOld( "MapQuoteModule", this, Content );
            CurrentQuote.SetData( data, this );
            CurrentQuote.Show();
        }
    }

    public BoxCollider2D GetQuoteBoundingBox()
    {
        // The bounding box is returned only once the quote has completed; otherwise the result is
        // null.
        if( CurrentQuote != null && CurrentQuote.QuoteComplete )
        {
            return CurrentQuote.SelectQuote;
        }

        return null;
    }

    public void LaunchQuoteJournal()
    {
        CurrentQuote.LaunchQuoteJournal();
    }

    public void HideCurrent()
    {
        if( CurrentQuote == null )
        {
            return;
        }

        // The same demotion as in ShowQuote, but nothing replaces the current quote.
        DialogManager.Instance.RemoveModuleOld( TransitionQuote, this );
        TransitionQuote = CurrentQuote;
        CurrentQuote = null;

        TransitionQuote.Hide();
    }

    public void EndHide()
    {
        // Called when a hide ends: the hiding module is removed and its slot cleared.
        DialogManager.Instance.RemoveModuleOld( TransitionQuote, this );

        TransitionQuote = null;
    }

    public void EndShow()
    {
    }
}
