/*
 * Holds the CanGuess flag that letter buttons check before guessing, and raises the quote's
 * sorting order to 800 or restores it.
 */
using UnityEngine;
using UnityEngine.UI;

public class LetterHudController : DialogController
{
  public bool CanGuess = true;
  public LetterHudController ()
  {
  }

  public void HighlightQuote()
  {
    Game.Instance.CurrentLevel.Quote.GameQuoteType.SetSortingOrder(800);
  }

  public void ResumeQuote()
  {
    Game.Instance.CurrentLevel.Quote.GameQuoteType.ResetSortingOrder();
  }
}
