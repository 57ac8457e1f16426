/*
 * Power-up that takes effect at once: Activate runs the shared activation, asks the current level
 * for a guess with argument false, then calls Complete without highlighting any tiles.
 */
using UnityEngine;

public class PowerUpFreeGuess : BaseGamePowerup
{
    public PowerUpFreeGuess()
    {
        this.Available = true;
        this.mLocked = false;
        this.ID = RCRID.PowerUpGuess;
    }

    // Interface function
    public override void Activate(GameObject button)
    {
        base.Activate(button);
        Logger.Log("Activate Free Guess Power Up.");

        Game.Instance.CurrentLevel.MakeGuess(false);
        Complete();
    }
}
