/*
 * Spawns the quote reveal effect at the quote position, activates it and ends immediately, storing
 * the effect on Game.Instance for later cleanup.
 */
using UnityEngine;

public class StartCelebrationFireworksAction : BaseAction
{
    PhraseData mQuote;
    Vector3 mPos;
    public StartCelebrationFireworksAction()
    {
        // Quote data and position are read when the action is constructed, not when it starts.
        mQuote = Game.Instance.CurrentLevel.Quote.Data;
        mPos = Game.Instance.CurrentLevel.Quote.GameQuoteType.WorldPos;
    }

    public override bool CanStart()
    {
        return true;
    }

    public override bool Start()
    {
        Game.Instance.SolveQuoteEffect = ResourceManager.Create("QuoteRevealFlare", mPos);
        PhraseRevealEffect revealEffect = Game.Instance.SolveQuoteEffect.GetComponent<PhraseRevealEffect>();
        if (revealEffect != null)
        {
            revealEffect.Activate();
        }
        else
            ResourceManager.Destroy(Game.Instance.SolveQuoteEffect);
        End();
        return true;
    }
}
