/*
 * Pregame star booster: drops stars on three distinct random plain color tiles, and Complete runs
 * only when the board reports that the cascade has finished.
 */
using UnityEngine;

public class PGPowerUpStar : BasePregamePowerup
{
    public PGPowerUpStar() : base()
    {
        Type = PowerUpType.PGStar;
        Available = true;
        mLocked = false;
        ID = RCRID.PGStar;
    }

    public override void Activate()
    {
        base.Activate();

        Logger.Log("Activate PG - " + Type.ToString(), LogType.Log, LogTag.Default);

        TelemetryManager.ProcessUsePowerup(PowerUpType.PowerStar);
        Game.Instance.CurrentLevel.Board.HandleStarFall(GetRandomColorTiles(3), CascadeFinished);
    }

    private void CascadeFinished()
    {
        Complete();
    }

}
