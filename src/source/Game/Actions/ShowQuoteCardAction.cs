/*
 * Hides the board, shrinks the quote and then shows the quote card dialog, ending when that dialog
 * calls back. Meanwhile it stops the celebration effect's particle emission and destroys the
 * effect three seconds later.
 */
using Teltaro.BelsaDex.PhraseMatch;
using System.Collections.Generic;
using UnityEngine;

public class ShowQuoteCardAction : BaseAction
{
    private QuoteCardController mQuoteCard;
    
    public ShowQuoteCardAction() : base()
    {
    }

    public override bool CanStart()
    {
        return true;
    }

    public override bool Start()
    {
        Globals.Board.HideBoard();
        Globals.Level.Quote.ShrinkQuote(ShowQuoteCard);
        DialogManager.Instance.Remove("GameInfoHUD");

        if (Game.Instance.SolveQuoteEffect != null)
        {
            ParticleSystem[] parts = Game.Instance.SolveQuoteEffect.GetComponentsInChildren<ParticleSystem>();
            // Turning off emission lets particles already in flight finish instead of vanishing;
            // the delayed destroy removes the object afterwards.
            for (int i = 0; i < parts.Length; i++)
            {
                ParticleSystem.EmissionModule em = parts[i].emission;
                em.enabled = false;
            }
            Wait.For(3.0f, () => 
                {
                    ResourceManager.Destroy(Game.Instance.SolveQuoteEffect);
                    Game.Instance.SolveQuoteEffect = null;
                });
        }

        

        return true;
    }

    public void ShowQuoteCard()
    {
        DialogManager.Instance.Show("LevelQuoteCardDialog", End);
    }
}
