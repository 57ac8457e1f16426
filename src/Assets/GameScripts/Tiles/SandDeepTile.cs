/*
 * Sand obstacle that marks itself active, non-intrusive and not a trap, and otherwise does
 * nothing. Depth, sprite, every overridden damage hook and the damage handler are empty, so hits
 * routed here change none of its state, and its settings serialize as an empty string.
 */
using UnityEngine;

public class SandDeepTile : ObstacleTile
{
    #region Common
    public override void Initialize(GameTileData data)
    {
        mType = BoardTileType.Sand;
        mActive = true;
        Intrusive = false;
        DeepIntrusive = false;
        Trap = false;

        SetDepth();
    }
    #endregion

    #region Depth
    public override void SetDepth()
    {
    }
    #endregion

    #region Visual
    public override void SetSprite()
    {
    }
    #endregion

    #region Damage
    public override void BoostDamage(ActionSet set, int amount = 1)
    {
    }

    public override void NearDamage(int amount, GameTileType color, ActionSet set)
    {
    }
    #endregion

    #region Data
    public override string GetSettingsData()
    {
        return string.Empty;
    }
    #endregion

    #region Action Handling
    private void HandleDamage()
    {
    }
    #endregion
}
