/*
 * Volcano tile group that passes every damage to the base group and, once mFill reaches mFull,
 * resets the fill and runs the group action. Each hit flashes the group shape bluish for adjacent
 * damage and reddish otherwise. BuildVisuals places the volcano thumbnail at the group's cell.
 */
using UnityEngine;

using static Globals;

public class VolcanoGroup : BaseTileGroup
{
    public override void Damage(DamageType type, int amount, GameTileType color)
    {
        base.Damage(type, amount, color);

        if (mFill >= mFull)
        {
            mFill = 0;
            PerformGroupAction();
        }
        Logger.Log("*** - TRIGGER VOLCANO at index: " + Index + " with " + type + " damage", 1);

        if (type == DamageType.Adjacent) { mShape.ShowAdjacentDamage(); }
        else { mShape.ShowBoostDamage(); }
    }


    public override bool Initialize(TileGroupData data)
    {
        base.Initialize(data);

        // Threshold for mFill at which Damage triggers PerformGroupAction and starts the count
        // again from zero.
        mFull = 5;

        Logger.Log("Initialize Volcano", 1);

        return true;
    }

    public override void BuildVisuals()
    {
        base.BuildVisuals();

        // set up my image;
        GameObject centerImage = new GameObject("Center Image");
        centerImage.transform.SetParent(mParent.transform);
        centerImage.transform.position = Game.Instance.CurrentLevel.Board.Grid.GetPositionOf(mIndex);
        mCenterPieceImage = centerImage.AddComponent<SpriteRenderer>();

        mCenterPieceImage.sprite = Resources.Load<Sprite>("Game/Sprites/Group_VolcanoThumb");

        mCenterPieceImage.sortingOrder = 401;

    }
}
