/*
 * Slick obstacle that is deep-intrusive but neither intrusive nor a trap. Its only visible work is
 * tinting its sprite from the board's base color; its sprite setup, damage hooks and damage
 * handler are empty, and its settings serialize as an empty string.
 */
using UnityEngine;

public class SlickObstacle : ObstacleTile
{
    private GameTile mTrapped;
    private int mHealth;

    #region Common
    public override void Initialize(GameTileData data)
    {
        mType = BoardTileType.Slick;
        mActive = true;
        Intrusive = false;
        DeepIntrusive = true;
        Trap = false;
        mHealth = 0;

        SetDepth();
    }
    #endregion

    #region Depth
    public override void SetDepth()
    {
        Color c = Game.Instance.CurrentLevel.Board.BoardBaseColor;
        // Cells with an even index are darkened by 0.04 per channel, so a base channel of 0.50
        // becomes 0.46; odd cells keep the base color.
        if (Index % 2 == 0)
        {
            c = new Color(c.r-0.04f, c.g-0.04f, c.b-0.04f);
        }
        ObjectSprite.color = c;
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
