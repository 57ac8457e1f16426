/*
 * Maps a tile type to a freshly built TileData holding its display name and its flags for
 * dropping, matching, sinking, boost breaking and default boost. Each call returns a new object,
 * so callers can change the result without affecting later calls. Unknown types, including any not
 * listed in the switch, produce null, so callers must check the result before use.
 */
using UnityEngine;

public static class GameTileUtil
{
    public static TileData GetDataFor(GameTileType tile)
    {
        // A new instance per call; no table is cached or shared.
        TileData data = new TileData();
        // Every case sets all eight fields explicitly, so no value depends on TileData's defaults.
        switch (tile)
        {
            // The six colour cases differ only in Type and LocalizedName. All of them drop, match,
            // break under boosts, cannot sink, are neither items nor special, and default to a
            // Normal boost.
            case GameTileType.Blue:
                data.Type = GameTileType.Blue;
                data.LocalizedName = "Blue";
                data.CanDrop = true;
                data.IsItem = false;
                data.IsSpecial = false;
                data.BoostBreakable = true;
                data.IsMatchable = true;
                data.IsSinkable = false;
                data.DefaultBoost = BoostType.Normal;
                break;
            case GameTileType.Green:
                data.Type = GameTileType.Green;
                data.LocalizedName = "Green";
                data.CanDrop = true;
                data.IsItem = false;
                data.IsSpecial = false;
                data.BoostBreakable = true;
                data.IsMatchable = true;
                data.IsSinkable = false;
                data.DefaultBoost = BoostType.Normal;
                break;
            case GameTileType.Pink:
                data.Type = GameTileType.Pink;
                data.LocalizedName = "Pink";
                data.CanDrop = true;
                data.IsItem = false;
                data.IsSpecial = false;
                data.BoostBreakable = true;
                data.IsMatchable = true;
                data.IsSinkable = false;
                data.DefaultBoost = BoostType.Normal;
                break;
            case GameTileType.Purple:
                data.Type = GameTileType.Purple;
                data.LocalizedName = "Purple";
                data.CanDrop = true;
                data.IsItem = false;
                data.IsSpecial = false;
                data.BoostBreakable = true;
                data.IsMatchable = true;
                data.IsSinkable = false;
                data.DefaultBoost = BoostType.Normal;
                break;
            case GameTileType.Red:
                data.Type = GameTileType.Red;
                data.LocalizedName = "Red";
                data.CanDrop = true;
                data.IsItem = false;
                data.IsSpecial = false;
                data.BoostBreakable = true;
                data.IsMatchable = true;
                data.IsSinkable = false;
                data.DefaultBoost = BoostType.Normal;
                break;
            case GameTileType.Yellow:
                data.Type = GameTileType.Yellow;
                data.LocalizedName = "Yellow";
                data.CanDrop = true;
                data.IsItem = false;
                data.IsSpecial = false;
                data.BoostBreakable = true;
                data.IsMatchable = true;
                data.IsSinkable = false;
                data.DefaultBoost = BoostType.Normal;
                break;
            // Items are the only cases with IsItem true. They drop and sink but never match.
            case GameTileType.Item:
                data.Type = GameTileType.Item;
                data.LocalizedName = "Shell";
                data.CanDrop = true;
                data.IsItem = true;
                data.IsSpecial = false;
                data.BoostBreakable = true;
                data.IsMatchable = false;
                data.IsSinkable = true;
                data.DefaultBoost = BoostType.Normal;
                break;
            // Differs from the plain item only in that boosts cannot break it, and in its display
            // name.
            case GameTileType.ItemStrong:
                data.Type = GameTileType.ItemStrong;
                data.LocalizedName = "Acorn";
                data.CanDrop = true;
                data.IsItem = true;
                data.IsSpecial = false;
                data.BoostBreakable = false;
                data.IsMatchable = false;
                data.IsSinkable = true;
                data.DefaultBoost = BoostType.Normal;
                break;
            // Box is one of three special cases that cannot drop and carry a non-Normal default
            // boost, here Bomb. The other two are ColorPurge (ColorPurge boost) and LineClear
            // (Cross boost).
            case GameTileType.Box:
                data.Type = GameTileType.Box;
                data.LocalizedName = "Sunflower";
                data.CanDrop = false;
                data.IsItem = false;
                data.IsSpecial = true;
                data.BoostBreakable = true;
                data.IsMatchable = false;
                data.IsSinkable = false;
				data.DefaultBoost = BoostType.Bomb;
                break;
            case GameTileType.ColorPurge:
                data.Type = GameTileType.ColorPurge;
                data.LocalizedName = "Butterfly";
                data.CanDrop = false;
                data.IsItem = false;
                data.IsSpecial = true;
                data.BoostBreakable = true;
                data.IsMatchable = false;
                data.IsSinkable = false;
				data.DefaultBoost = BoostType.ColorPurge;
                break;
            // The stackable levels lose abilities step by step. Level 1 drops and matches, level 2
            // only matches, and level 3 does neither. None of them breaks under boosts.
            case GameTileType.Stackable1:
                data.Type = GameTileType.Stackable1;
                data.LocalizedName = "Stackable1";
                data.CanDrop = true;
                data.IsItem = false;
                data.IsSpecial = true;
                data.BoostBreakable = false;
                data.IsMatchable = true;
                data.IsSinkable = false;
                data.DefaultBoost = BoostType.Normal;
                break;
            case GameTileType.Stackable2:
                data.Type = GameTileType.Stackable2;
                data.LocalizedName = "Stackable2";
                data.CanDrop = false;
                data.IsItem = false;
                data.IsSpecial = true;
                data.BoostBreakable = false;
                data.IsMatchable = true;
                data.IsSinkable = false;
                data.DefaultBoost = BoostType.Normal;
                break;
            case GameTileType.Stackable3:
                data.Type = GameTileType.Stackable3;
                data.LocalizedName = "Stackable3";
                data.CanDrop = false;
                data.IsItem = false;
                data.IsSpecial = true;
                data.BoostBreakable = false;
                data.IsMatchable = false;
                data.IsSinkable = false;
                data.DefaultBoost = BoostType.Normal;
                break;
            // Water drops but cannot match, sink or break under boosts.
            case GameTileType.Water:
                data.Type = GameTileType.Water;
                data.LocalizedName = "Water";
                data.CanDrop = true;
                data.IsItem = false;
                data.IsSpecial = true;
                data.BoostBreakable = false;
                data.IsMatchable = false;
                data.IsSinkable = false;
                data.DefaultBoost = BoostType.Normal;
                break;
			case GameTileType.LineClear:
				data.Type = GameTileType.LineClear;
				data.LocalizedName = "Lilly";
				data.CanDrop = false;
				data.IsItem = false;
				data.IsSpecial = true;
				data.BoostBreakable = true;
				data.IsMatchable = false;
				data.IsSinkable = false;
				data.DefaultBoost = BoostType.Cross;
				break;
            // Snowball sinks like an item but is special and cannot be broken by boosts.
            case GameTileType.Snowball:
                data.Type = GameTileType.Snowball;
                data.LocalizedName = "Snowball";
                data.CanDrop = true;
                data.IsItem = false;
                data.IsSpecial = true;
                data.BoostBreakable = false;
                data.IsMatchable = false;
                data.IsSinkable = true;
                data.DefaultBoost = BoostType.Normal;
                break;
            // Cactus is the only dropping tile with a non-Normal default boost, VShape. It also
            // sinks.
            case GameTileType.Cactus:
                data.Type = GameTileType.Cactus;
                data.LocalizedName = "Cactus";
                data.CanDrop = true;
                data.IsItem = false;
                data.IsSpecial = true;
                data.BoostBreakable = true;
                data.IsMatchable = false;
                data.IsSinkable = true;
                data.DefaultBoost = BoostType.VShape;
                break;
            // Blossom drops and breaks under boosts but cannot match or sink.
            case GameTileType.Blossom:
                data.Type = GameTileType.Blossom;
                data.LocalizedName = "Blossom";
                data.CanDrop = true;
                data.IsItem = false;
                data.IsSpecial = true;
                data.BoostBreakable = true;
                data.IsMatchable = false;
                data.IsSinkable = false;
                data.DefaultBoost = BoostType.Normal;
                break;
            // Wild is the only special tile that is also matchable, apart from the stackables.
            case GameTileType.Wild:
	            data.Type = GameTileType.Wild;
	            data.LocalizedName = "Wild";
	            data.CanDrop = true;
	            data.IsItem = false;
	            data.IsSpecial = true;
	            data.BoostBreakable = true;
	            data.IsMatchable = true;
	            data.IsSinkable = false;
	            data.DefaultBoost = BoostType.Normal;
                break;
            default:
                // Returning null rather than an empty TileData lets callers tell an unmapped type
                // from a real one.
                return null;
        }
        return data;
    }
}
