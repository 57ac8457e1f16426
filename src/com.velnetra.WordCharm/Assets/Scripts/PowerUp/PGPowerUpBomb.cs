/*
 * Pregame bomb booster: puts an entry effect on a random plain color tile, and 0.7 seconds later
 * turns that tile into a bomb box and completes.
 */
using UnityEngine;

public class PGPowerUpBomb : BasePregamePowerup
{
    public PGPowerUpBomb() : base()
    {
        Type = PowerUpType.PGBomb;
        Available = true;
        mLocked = false;
        ID = RCRID.PGBomb;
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
        Game.Instance.CurrentLevel.Board.SetGameTile(mTile.Index, BoardTileType.Normal, GameTileType.Box, BoostType.Bomb, false);
        // Complete runs at once, while the effect is destroyed a second later.
        Wait.For(1.0f, RemoveParticle);
        Complete();
    }

}
