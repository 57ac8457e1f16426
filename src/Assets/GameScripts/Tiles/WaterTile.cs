/*
 * Water drop game tile that is destroyed by any damage, queued or instant, unless it is locked or
 * trapped; damage type, color, amount and action set are ignored. It draws with a water drop spine
 * animation looping idle, freezes and shrinks that animation while trapped, and ignores drops,
 * settling, letters and swap animations.
 */
using UnityEngine;
using System;

using static Globals;

public class WaterGameTile : GameTile
{
    #region Common
    public override void Initialize(GameTileData data)
    {
        base.Initialize(data);
    }

    public override void Terminate()
    {
        base.Terminate();
    }

    public override void Damage(DamageType type, GameTileType color, int amount, ActionSet set)
    {
        if (!Locked && !Trapped)
        {
            Board.DestroyTileObject(this, Index, true);
        }
    }

    public override void InstantDamage(DamageType type, GameTileType color, int amount)
    {
        if (!Locked && !Trapped)
        {
            Board.DestroyTileObject(this, Index, true);
        }
    }
    #endregion

    #region Visual
    public override void SetSprite()
    {
        // The spine animation is fetched once and reused on later SetSprite calls.
        if (mSpineAnim == null)
        {
            mSpineAnim = SpineAnimManager.Instance.GetSpineAnim("WaterDropPrefab", null);
        }

        InitializeSpine();

        mSpineAnim.PlayAnimation("idle", true);

    }

    protected override void SetTrap()
    {
        mSpineAnim.SetSpeed(0);
        // A trapped drop is raised 0.05 units and scaled to 85%, with playback speed at zero;
        // UnTrap restores the animation.
        mSpineAnim.GameObj.transform.localPosition = new Vector3(0, 0.05f, 0);
        mSpineAnim.GameObj.transform.localScale = Vector3.one * 0.85f;
    }

    protected override void UnTrap()
    {
        RestoreSpineAnimation();
    }
    #endregion

    #region Position/Dirc
    public override void DropHit(int fallDist, TileCascadeAction action)
    {
    }

    public override void SetLetter(LetterType t, bool letterTile = false)
    {
    }

    public override void Settle(TileCascadeAction action)
    {
    }

    public override void SpineSwap(Direction dir, bool returnSwap)
    {
    }
    #endregion
}
