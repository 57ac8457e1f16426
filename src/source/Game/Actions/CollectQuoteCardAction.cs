/*
 * Runs the collect animation on the open quote card dialog. When it finishes, the map HUD is
 * either removed (auto-advance) or has its top bar shown again.
 */
using Teltaro.BelsaDex.PhraseMatch;
using System.Collections.Generic;
using UnityEngine;

public class CollectQuoteCardAction : BaseAction
{
    private QuoteCardController QuoteControl;
    private bool mAutoAdvance = false;

    public CollectQuoteCardAction(bool autoAdvance)
        : base()
    {
        mAutoAdvance = autoAdvance;
    }

    public override bool CanStart()
    {
        return true;
    }

    public override bool Start()
    {
        Logger.Log("Collect Quote Card Action", Logger.Level.DEBUG);
        // Relies on LevelQuoteCardDialog being the active dialog when this action starts; the cast
        // expects a QuoteCardController.
        QuoteControl = (QuoteCardController)DialogManager.Instance.GetActiveDialog("LevelQuoteCardDialog");
        QuoteControl.CollectQuoteJournal(FinishCollectQuote);
        
        return true;
    }

    public void FinishCollectQuote()
    {
        End();
        // With auto-advance the map HUD is dropped. Otherwise its top bar, which
        // TransitionOutToMapAction sets as not showing, is revealed again.
        if (mAutoAdvance)
        {
            DialogManager.Instance.Remove("MapHUD");
        }
        else
        {
            MapHudController mapHudCtrl = (MapHudController)DialogManager.Instance.GetActiveDialog("MapHUD");
            mapHudCtrl.ShowTopHud();
        }
    }
}
