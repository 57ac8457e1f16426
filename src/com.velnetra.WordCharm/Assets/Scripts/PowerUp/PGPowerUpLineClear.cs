/*
 * Pregame line-clear booster with the bomb's flow, except that after the 0.7-second delay the
 * chosen tile becomes a LineClear tile with a Cross boost.
 */
using UnityEngine;

public class PGPowerUpLineClear : BasePregamePowerup
{
    public PGPowerUpLineClear()
        : base()
    {
        Type = PowerUpType.PGLineClear;
        Available = true;
        mLocked = false;
        ID = RCRID.PGLineClear;
    }

    public override void Activate()
    {
        base.Activate();

        Logger.Log("Activate PG - " + Type.ToString(), LogType.Log, LogTag.Default);

        // mTile carries the pick across the delay until SwapTile reads it.
        mTile = GetARandomColorTile();
        mParticleSystem = ResourceManager.Create("FX_PregameTileEffectEnter");
        mParticleSystem.transform.position = mTile.transform.position;
        Wait.For(0.7f, SwapTile);
    }

    protected override void SwapTile()
    {
        Game.Instance.CurrentLevel.Board.SetGameTile(mTile.Index, BoardTileType.Normal, GameTileType.LineClear, BoostType.Cross, false);
        Wait.For(1.0f, RemoveParticle);
        Complete();
    }
}
