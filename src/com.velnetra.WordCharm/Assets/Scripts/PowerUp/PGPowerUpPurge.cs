/*
 * Pregame purge booster: marks a random plain color tile with an entry effect, then after 0.7
 * seconds turns it into a ColorPurge tile and completes.
 */
using UnityEngine;

public class PGPowerUpPurge : BasePregamePowerup
{
    public PGPowerUpPurge() : base()
    {
        Type = PowerUpType.PGPurge;
        Available = true;
        mLocked = false;
        ID = RCRID.PGPurge;
    }

    public override void Activate()
    {
        base.Activate();

        Logger.Log("Activate PG - " + Type.ToString(), LogType.Log, LogTag.Default);

        mTile = GetARandomColorTile();
        mParticleSystem = ResourceManager.Create("FX_PregameTileEffectEnter");
        mParticleSystem.transform.position = mTile.transform.position;
        Wait.For(0.7f, SwapTile);
    }

    protected override void SwapTile()
    {
        Game.Instance.CurrentLevel.Board.SetGameTile(mTile.Index, BoardTileType.Normal, GameTileType.ColorPurge, BoostType.ColorPurge, false);
        // Complete does not wait for this one-second particle removal.
        Wait.For(1.0f, RemoveParticle);
        Complete();
    }
}
