/*
 * Koi pond tile group that shows mFull fish, each with a random active tile color. Non-boost
 * damage whose color matches a fish hides the first such fish and passes the damage to the base
 * group. Once mFill reaches mFull, the fill resets and a fresh set of fish is drawn. BuildVisuals
 * must run after Initialize, because it creates one renderer per mFull and then calls ResetCoy,
 * which indexes those renderers and the new fish list.
 */
using UnityEngine;
using System.Collections.Generic;

using static Globals;

public class KoiPondGroup : BaseTileGroup
{
    List<SpriteRenderer> mFishRenderer = new List<SpriteRenderer>();
    List<GameTileType> mFish = new List<GameTileType>();

    public override void Damage(DamageType type, int amount, GameTileType color)
    {
        if (type != DamageType.Boost)
        {
            for (int i = 0; i < mFish.Count; i++)
            {
                if (color == mFish[i])
                {
                    mFishRenderer[i].enabled = false;
                    mFish[i] = GameTileType.None;
                    base.Damage(type, amount, color);
                    // Only one fish is removed per hit, even when several fish share the color.
                    break;
                }
            }
        }
        if (mFill >= mFull)
        {
            mFill = 0;
            ResetCoy();
        }
        Logger.Log("*** - TRIGGER KOI POND at index: " + Index + " with " + type + " damage", 1);

        if (type == DamageType.Adjacent) { mShape.ShowAdjacentDamage(); }
        else { mShape.ShowBoostDamage(); }
    }

    public void ResetCoy()
    {
        mFish = Game.Instance.CurrentLevel.GetRandomActiveTiles(mFull);

        for (int i = 0; i < mFull; i++)
        {
            mFishRenderer[i].enabled = true;

            mFishRenderer[i].sprite = ResourceManager.GetSprite("CoyFish_" + mFish[i].ToString().ToLower());
        }
    }

    public override void BuildVisuals()
    {
        base.BuildVisuals();

        Sprite Temp_Grey = ResourceManager.GetSprite("CoyFish_blue");
        Vector3 pos = Game.Instance.CurrentLevel.Board.Grid.GetPositionOf(Index);

        for (int i = 0; i < mFull; i++)
        {
            GameObject newFish = new GameObject("Coyfish "+i);
            newFish.transform.SetParent(mParent.transform);
            // Fish sit in a row from the group's cell toward +x, 32 pixels apart; at 100 pixels
            // per unit the fourth fish is offset by 96 / 100 = 0.96 units.
            newFish.transform.position = new Vector3(pos.x + i * 32 / Temp_Grey.pixelsPerUnit, pos.y, pos.z);
            mFishRenderer.Add(newFish.AddComponent<SpriteRenderer>());
            mFishRenderer[i].sortingOrder = 401;
        }

        ResetCoy();

    }

    public override bool Initialize(TileGroupData data)
    {
        base.Initialize(data);

        mFull = 4;

        for(int i=0; i<Game.Instance.CurrentLevel.Data.SpawnTiles.Count; i++)
        {
            mFish.Add(GameTileType.None);
        }

        Logger.Log("Initialize Koi Pond", 1);

        return true;
    }
}
