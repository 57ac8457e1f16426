/*
 * Provides a catalogue of per-type TileData keyed by the GameTileType name, along with flag and
 * effect lookups. Initialize first fills TilesDict and TilesList from GameTileUtil.GetDataFor for
 * every enum value, then derives ColorTiles and SpecialDropables from the dictionary, so
 * SetTilesData has to run before SetSpecialLists. The GameTileType queries return the TileData
 * flag, or false or BoostType.Normal for types without data. The BoardTileType methods are fixed
 * sets that the editor's SetTile uses to decide which layers to clear, and the remaining switches
 * map colour types to effect names and colours.
 */
using JsonFx.Json;
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class TilesReference
{
    /// <summary>
    /// TilesList keeps enum order, and TilesDict holds the same objects keyed by the enum's
    /// ToString.
    /// </summary>
    public List<TileData> TilesList = new List<TileData>();
    public Dictionary<string, TileData> TilesDict = new Dictionary<string, TileData>();
    public List<TileData> SpecialDropables = new List<TileData>();
    /// <summary>
    /// The order of ColorTiles, set in SetColors, decides the colour order of the editor palette.
    /// </summary>
    public List<TileData> ColorTiles = new List<TileData>();

    public TilesReference()
    {
        Initialize();
    }

    /// <summary>
    /// This returns the live list rather than a copy, so changes made through it affect ColorTiles.
    /// </summary>
    public List<TileData> GetColors
    {
        get
        {
            return ColorTiles;
        }
    }

    public List<TileData> GetSpecialDropables
    {
        get
        {
            return SpecialDropables;
        }
    }

    /// <summary>
    /// SetSpecialLists reads TilesDict, so swapping these two calls would build the lists from
    /// stale or empty data.
    /// </summary>
    public void Initialize()
    {
        // set the data
        SetTilesData();

        // cache special things
        SetSpecialLists();
    }


    public void SetTilesData()
    {
        // Both are cleared because Dictionary.Add throws on a duplicate key if this runs twice.
        TilesDict.Clear();
        TilesList.Clear();

        GameTileType[] tileTypes = Utils.GetEnumArray<GameTileType>();
        for (int i = 0; i < tileTypes.Length; i++)
        {
            var data = GameTileUtil.GetDataFor(tileTypes[i]);              
            // Types with no data are left out, so the lookup methods below return their defaults
            // for them.
            if (data != null)
            {
                        TilesDict.Add(tileTypes[i].ToString(), data);
                        TilesList.Add(data);
            }
        }
    }

    public void SetSpecialLists()
    {
        SetColors();
        SetSpecialDropables();
    }

    /// <summary>
    /// Each colour is read with the indexer, which throws KeyNotFoundException if any of the six
    /// had no data.
    /// </summary>
    public void SetColors()
    {
        ColorTiles.Clear();
        ColorTiles.Add(TilesDict[GameTileType.Blue.ToString()]);
        ColorTiles.Add(TilesDict[GameTileType.Green.ToString()]);
        ColorTiles.Add(TilesDict[GameTileType.Pink.ToString()]);
        ColorTiles.Add(TilesDict[GameTileType.Purple.ToString()]);
        ColorTiles.Add(TilesDict[GameTileType.Red.ToString()]);
        ColorTiles.Add(TilesDict[GameTileType.Yellow.ToString()]);
    }

    /// <summary>
    /// A tile is included only when it can drop and is an item or special; its order follows
    /// dictionary enumeration, not enum order.
    /// </summary>
    public void SetSpecialDropables()
    {
        SpecialDropables.Clear();
        var values = TilesDict.Values;
        foreach (TileData data in values)
        {
            if (data.CanDrop)
            {
                if (data.IsItem || data.IsSpecial)
                {
                    SpecialDropables.Add(data);
                }
            }
        }
    }

    public bool IsSpecial(GameTileType type)
    {
        if (!TilesDict.ContainsKey(type.ToString()))
        {
            return false;
        }
        return TilesDict[type.ToString()].IsSpecial;
    }

    public BoostType GetDefaultBoost(GameTileType type)
    {
        if (!TilesDict.ContainsKey(type.ToString()))
        {
            return BoostType.Normal;
        }

        return TilesDict[type.ToString()].DefaultBoost;
    }

    public bool IsMatchable(GameTileType type)
    {
        if (!TilesDict.ContainsKey(type.ToString()))
        {
            return false;
        }

        return TilesDict[type.ToString()].IsMatchable;
    }

    /// <summary>
    /// This is a fixed list and does not read TileData.
    /// </summary>
    public bool IsMoveWithoutMatch(GameTileType type)
    {
        switch (type)
        {
            case GameTileType.Box:
            case GameTileType.ColorPurge:
            case GameTileType.LineClear:
                return true;
        }
        return false;
    }

    /// <summary>
    /// For example, a type whose data is matchable and not special counts as a colour, while a
    /// missing type is false because IsMatchable fails.
    /// </summary>
    public bool IsColor(GameTileType t)
    {
        return IsMatchable(t) && !IsSpecial(t);
    }

    /// <summary>
    /// Both flags must be true, so a special tile that boosts cannot break is not a bonus tile.
    /// </summary>
    public bool IsBonusTile(GameTileType t)
    {
        return IsSpecial(t) && IsBoostBreakable(t);
    }

    public bool IsBoostBreakable(GameTileType type)
    {
        if (!TilesDict.ContainsKey(type.ToString()))
        {
            return false;
        }

        return TilesDict[type.ToString()].BoostBreakable;
    }

    /// <summary>
    /// There are ten types; SetTile handles Sink in its own branch before it checks this.
    /// </summary>
    public bool IsObstacle(BoardTileType type)
    {
        return type == BoardTileType.Consumer || type == BoardTileType.FireFly || type == BoardTileType.Block || type == BoardTileType.Generator ||
               type == BoardTileType.Slick || type == BoardTileType.Virus || type == BoardTileType.Net  || type == BoardTileType.Frozen || type == BoardTileType.Sink
               || type == BoardTileType.Dispenser;
    }

    public bool IsDestructableObstacle(BoardTileType type)
    {
        return type == BoardTileType.Block || type == BoardTileType.Virus || type == BoardTileType.Frozen || type == BoardTileType.Net;
    }

    /// <summary>
    /// Placing one of these five types removes the deep tile in that cell.
    /// </summary>
    public bool IsDeepIntrusive(BoardTileType type)
    {
        return type == BoardTileType.Consumer || type == BoardTileType.FireFly || type == BoardTileType.Generator || type == BoardTileType.Slick || type == BoardTileType.Dispenser;
    }

    /// <summary>
    /// These are the deep-intrusive set plus Block and Virus; Net and Frozen are left out, so they
    /// can cover an existing game tile.
    /// </summary>
    public bool IsIntrusive(BoardTileType type)
    {
        return type == BoardTileType.Consumer || type == BoardTileType.FireFly || type == BoardTileType.Block ||
               type == BoardTileType.Generator || type == BoardTileType.Slick || type == BoardTileType.Virus || type == BoardTileType.Dispenser;
    }

    public bool IsDeepTile(BoardTileType type)
    {
        return type == BoardTileType.Clay || type == BoardTileType.Sand;
    }

    /// <summary>
    /// This and the emitter lookups return null for any type outside the seven colours, so callers
    /// must accept null.
    /// </summary>
    public string GetTileExplodeParticleSystem(GameTileType type)
    {
        switch (type)
        {
            case GameTileType.Blue:
                return "FX_colorClear_blueSec_01";
            case GameTileType.Orange:
                return "FX_colorClear_orangeSec_01";
            case GameTileType.Pink:
                return "FX_colorClear_orangeSec_01";
            case GameTileType.Purple:
                return "FX_colorClear_purpleSec_01";
            case GameTileType.Green:
                return "FX_colorClear_greenSec_01";
            case GameTileType.Red:
                return "FX_colorClear_redSec_01";
            case GameTileType.Yellow:
                return "FX_colorClear_yellowSec_01";
        }
        return null;
    }

    public string GetTileBurstVFXEmitter(GameTileType type)
    {
        switch (type)
        {
            case GameTileType.Blue:
                return "BlueBurst";
            case GameTileType.Orange:
                return "TileBurstBase";
            case GameTileType.Pink:
                return "PinkBurst";
            case GameTileType.Purple:
                return "PurpleBurst";
            case GameTileType.Green:
                return "GreenBurst";
            case GameTileType.Red:
                return "RedBurst"; ;
            case GameTileType.Yellow:
                return "YellowBurst";
        }
        return null;
    }

    public string GetTileBurstAttrVFXEmitter(GameTileType type)
    {
        switch (type)
        {
            case GameTileType.Blue:
                return "BlueBurstAttr";
            case GameTileType.Orange:
                return "TileBurstBase";
            case GameTileType.Pink:
                return "PinkBurstAttr";
            case GameTileType.Purple:
                return "PurpleBurstAttr";
            case GameTileType.Green:
                return "GreenBurstAttr";
            case GameTileType.Red:
                return "RedBurstAttr"; ;
            case GameTileType.Yellow:
                return "YellowBurstAttr";
        }
        return null;
    }

    public string GetTileBurstAttrLongVFXEmitter(GameTileType type)
    {
        switch (type)
        {
            case GameTileType.Blue:
                return "BlueBurstAttrLong";
            case GameTileType.Orange:
                return "TileBurstBase";
            case GameTileType.Pink:
                return "PinkBurstAttrLong";
            case GameTileType.Purple:
                return "PurpleBurstAttrLong";
            case GameTileType.Green:
                return "GreenBurstAttrLong";
            case GameTileType.Red:
                return "RedBurstAttrLong"; ;
            case GameTileType.Yellow:
                return "YellowBurstAttrLong";
        }
        return null;
    }

    public string GetTileSuckedInParticleSystem(GameTileType type)
    {
        switch (type)
        {
            case GameTileType.Blue:
                return "FX_colorClear_blueSec_02";
            case GameTileType.Orange:
                return "FX_colorClear_orangeSec_02";
            case GameTileType.Pink:
                return "FX_colorClear_orangeSec_02";
            case GameTileType.Purple:
                return "FX_colorClear_purpleSec_02";
            case GameTileType.Green:
                return "FX_colorClear_greenSec_02";
            case GameTileType.Red:
                return "FX_colorClear_redSec_02";
            case GameTileType.Yellow:
                return "FX_colorClear_yellowSec_02";
        }
        return null;
    }

    public Color GetTileColor(GameTileType type)
    {
        // The multiplier scales 0–255 channel values into Unity's 0–1 range; for example, 255 *
        // mult is 1 and 122 * mult is about 0.478, and the three-argument Color sets alpha to 1.
        float mult = 1 / 255f;
        switch (type)
        {
            case GameTileType.Blue:
                return new Color(122f * mult, 215f * mult, 197f * mult);
            case GameTileType.Orange:
                return new Color(253f * mult, 155f * mult, 68f * mult);
            case GameTileType.Pink:
                return new Color(255f * mult, 118f * mult, 118f * mult);
            case GameTileType.Purple:
                return new Color(191f * mult, 151f * mult, 218f * mult);
            case GameTileType.Green:
                return new Color(167f * mult, 216f * mult, 102f * mult);
            case GameTileType.Red:
                return new Color(255f * mult, 118f * mult, 118f * mult);
            case GameTileType.Yellow:
                return new Color(253f * mult, 210f * mult, 48f * mult);
        }
        // Types without a listed colour get white.
        return Color.white;
    }

    /// <summary>
    /// Both boosts must come from the same five-member set, so Horz with Bomb is true while Horz
    /// with Letter or Normal is false.
    /// </summary>
    public bool IsBoostCombo(BoostType t1, BoostType t2)
    {
        if (t1 == BoostType.Bomb || t1 == BoostType.ColorPurge || t1 == BoostType.Cross || t1 == BoostType.Horz || t1 == BoostType.Vert)
        {
            if (t2 == BoostType.Bomb || t2 == BoostType.ColorPurge || t2 == BoostType.Cross || t2 == BoostType.Horz || t2 == BoostType.Vert)
            {
                return true;
            }
        }
        
        return false;
    }

}


/// <summary>
/// These are per-type flags read by TilesReference; a type only has an entry if
/// GameTileUtil.GetDataFor returned one.
/// </summary>
[Serializable]
public class TileData
{
    public string LocalizedName;
    public GameTileType Type;
    /// <summary>
    /// CanDrop is combined with IsItem or IsSpecial to decide membership in SpecialDropables.
    /// </summary>
    public bool CanDrop;
    public bool IsItem;
    public bool IsSpecial;
    public bool BoostBreakable;
    /// <summary>
    /// IsMatchable is combined with IsSpecial in IsColor: a type counts as a colour only when it is
    /// matchable and not special.
    /// </summary>
    public bool IsMatchable;
    public bool IsSinkable;
    /// <summary>
    /// GetDefaultBoost returns this value, or Normal when the type has no data.
    /// </summary>
    public BoostType DefaultBoost;
}
