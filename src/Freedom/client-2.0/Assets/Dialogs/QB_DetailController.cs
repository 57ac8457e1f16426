/*
 * Large-image quote card for the quote browser's detail view. It picks the large image size before
 * base initialization. It tells the parent QuoteBrowserController when the card is ready, either
 * at once when the image is already loaded or later when the bundle load finishes.
 */
using UnityEngine;

public class QB_DetailController : QB_QuoteCardController 
{
    [HideInInspector]
    public float Position = 0;

    public override bool Initialize( string name )
    {
        // Read by LoadCard and FinishedCardLoad to build the bundle and asset names, so this card
        // asks for the large image variant.
        pImageSize = Globals.LargeImageName;

        base.Initialize(name);
        return true;
    }

    public override void Terminate( )
    {
        base.Terminate();
    }

    public override void Enter( )
    {       
        base.Enter();
        Entered();
    }

    public override void Exit( bool terminate = false )
    {
        base.Exit(terminate);
        Exited();
    }

    public override void SetData(long quoteID)
    {
        base.SetData(quoteID);
    }

    public override void LoadCard()
    {
        // An already loaded card starts no new load, so the parent is told here; otherwise
        // FinishedCardLoad reports once the bundle arrives.
        if(Loaded == false)
        {
            base.LoadCard();
        } else
        {
            QuoteBrowserController qbc = ModuleParent as QuoteBrowserController;
            if(qbc != null)
            {
                qbc.FirstCardLoaded(QuoteID);
            }
        }
    }

    public override void FinishedCardLoad(long quoteID)
    {
        QuoteBrowserController qbc = ModuleParent as QuoteBrowserController;
        if(qbc != null)
        {
            qbc.FirstCardLoaded(QuoteID);
        }

        base.FinishedCardLoad(quoteID);
    }

}
