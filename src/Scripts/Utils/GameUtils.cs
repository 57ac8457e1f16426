/*
 * Gathers stateless helpers that translate between the game's enums (themes, reward ids, power
 * ups, tiles, objectives, dispensers) and the names, sprites and sounds built from them. Other
 * helpers read shared game state, such as Globals.Level, Globals.Grid, Game.Instance and
 * AccountManager.Instance, to answer questions about the current level, board layout, chapters and
 * account. The tile filters edit the list they are given in place instead of returning a new one.
 * StringToTimeSpan accepts both TimeSpan's own text forms and a short number-plus-unit form,
 * returning zero on anything it cannot read.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

// Game-specific helpers: names of themes, items and tiles, type conversions, board and account details.
public static class GameUtils
{
    #region Themes

    public static string GetNaturalThemeName(LifeFocusType theme)
    {
        // Returns the enum member name unchanged, for example Love gives "Love".
        return theme.ToString();
    }

    // The colour each theme is drawn in (theme icons, slices, envelopes).
    public static string GetThemeColorName(LifeFocusType theme)
    {
        // Event and SpecialEvent both map to "Gold", and any other value, None included, maps to
        // "White".
        switch (theme)
        {
            case LifeFocusType.Love:         return "Red";
            case LifeFocusType.Knowledge:    return "Purple";
            case LifeFocusType.Wellness:     return "Pink";
            case LifeFocusType.Nature:       return "Green";
            case LifeFocusType.Spirituality: return "Blue";
            case LifeFocusType.Creativity:   return "Yellow";
            case LifeFocusType.Event:
            case LifeFocusType.SpecialEvent: return "Gold";
            default:                         return "White";
        }
    }

    /// <summary>
    /// Slices use the theme colour name unchanged.
    /// </summary>
    public static string GetSliceColorName(LifeFocusType theme)
    {
        return GetThemeColorName(theme);
    }

    // Position of the theme's slice in the pie, 1 to 6, going round from Spirituality at 0 degrees.
    public static int GetSliceNumber(LifeFocusType theme)
    {
        // Themes outside the six pie slices, such as Event or None, give 0.
        switch (theme)
        {
            case LifeFocusType.Spirituality: return 1;
            case LifeFocusType.Nature:       return 2;
            case LifeFocusType.Creativity:   return 3;
            case LifeFocusType.Love:         return 4;
            case LifeFocusType.Knowledge:    return 5;
            case LifeFocusType.Wellness:     return 6;
            default:                         return 0;
        }
    }

    /// <summary>
    /// The sprite name is built from the colour name, so Love loads "ThemeIcon_Red" and any theme
    /// without a colour loads "ThemeIcon_White".
    /// </summary>
    public static Sprite GetIconSpriteFromTheme(LifeFocusType theme)
    {
        return ResourceManager.GetSprite("ThemeIcon_" + GetThemeColorName(theme));
    }

    /// <summary>
    /// With no level or no level data the answer is None. An event-sourced level always counts as
    /// Event, and only other levels are looked up in progress by their level ID.
    /// </summary>
    public static LifeFocusType GetThemeForCurrentLevel()
    {
        Level level = Globals.Level;
        if (level == null || level.Data == null)
        {
            return LifeFocusType.None;
        }
        if (level.Source == LevelSource.Event)
        {
            return LifeFocusType.Event;
        }
        return Game.Instance.Progress.GetThemeOfLevel(level.Data.ID);
    }

    #endregion

    #region Items and power ups

    /// <summary>
    /// Power up types without a case here map to RCRID.None.
    /// </summary>
    public static RCRID GetRCRIDForPowerUpType(PowerUpType type)
    {
        switch (type)
        {
            case PowerUpType.PowerBreak:     return RCRID.PowerUpBreak;
            case PowerUpType.PowerSwap:      return RCRID.PowerUpSwap;
            case PowerUpType.PowerStar:      return RCRID.PowerUpStar;
            case PowerUpType.PowerDrag:      return RCRID.PowerUpDrag;
            case PowerUpType.SolvePowerHint: return RCRID.SolvePowerUpHint;
            case PowerUpType.PGPurge:        return RCRID.PGPurge;
            case PowerUpType.PGStar:         return RCRID.PGStar;
            case PowerUpType.PGBomb:         return RCRID.PGBomb;
            case PowerUpType.PGLineClear:    return RCRID.PGLineClear;
            default:                         return RCRID.None;
        }
    }

    /// <summary>
    /// The same set as the map above plus PowerUpGuess.
    /// </summary>
    public static bool IsRCRIDBooster(RCRID id)
    {
        switch (id)
        {
            case RCRID.PowerUpBreak:
            case RCRID.PowerUpSwap:
            case RCRID.PowerUpStar:
            case RCRID.PowerUpDrag:
            case RCRID.PowerUpGuess:
            case RCRID.SolvePowerUpHint:
            case RCRID.PGPurge:
            case RCRID.PGStar:
            case RCRID.PGBomb:
            case RCRID.PGLineClear:
                return true;
            default:
                return false;
        }
    }

    /// <summary>
    /// The image name is the id's enum name with a prefix, for example RCRID.Gem gives "RCR_Gem".
    /// </summary>
    public static string RCRIDToImageName(RCRID id)
    {
        return "RCR_" + id.ToString();
    }

    /// <summary>
    /// Ids without a case fall back to their enum name, so a new id still gets a label.
    /// </summary>
    public static string RCRIDReadableName(RCRID id)
    {
        switch (id)
        {
            case RCRID.Life:              return "Life";
            case RCRID.Gem:               return "Gems";
            case RCRID.Star:              return "Stars";
            case RCRID.PowerUpBreak:      return "Break Tile";
            case RCRID.PowerUpSwap:       return "Swap Tiles";
            case RCRID.PowerUpStar:       return "Star Fall";
            case RCRID.PowerUpDrag:       return "Drag Tile";
            case RCRID.PowerUpGuess:      return "Letter Guess";
            case RCRID.Currency:          return "Coins";
            case RCRID.Move:              return "Extra Moves";
            case RCRID.SolveContinue:     return "Solve Continue";
            case RCRID.Time:              return "Extra Time";
            case RCRID.InfiniteLifeHours: return "Infinite Lives";
            case RCRID.SolvePowerUpHint:  return "Solve Hint";
            case RCRID.PGPurge:           return "Color Purge";
            case RCRID.PGStar:            return "Star";
            case RCRID.PGBomb:            return "Bomb";
            case RCRID.PGLineClear:       return "Line Clear";
            default:                      return id.ToString();
        }
    }

    /// <summary>
    /// Builds a new list on every call in a fixed order, so callers may reorder or change it
    /// freely.
    /// </summary>
    public static List<PowerUpType> GetPreGamePowerUpList()
    {
        List<PowerUpType> list = new List<PowerUpType>();
        list.Add(PowerUpType.PGPurge);
        list.Add(PowerUpType.PGStar);
        list.Add(PowerUpType.PGBomb);
        list.Add(PowerUpType.PGLineClear);
        return list;
    }

    // Retention presents ("Gigantic2"...) swell, then open, with the sounds of their size.
    public static string FirstRetSFXName(string presentName)
    {
        return "retcal_swell_" + PresentSize(presentName);
    }

    public static string SecondRetSFXName(string presentName)
    {
        return "retcal_open_" + PresentSize(presentName);
    }

    /// <summary>
    /// Only trailing digits are removed before lowercasing, so "Gigantic2" becomes "gigantic" and
    /// gives "retcal_swell_gigantic" and "retcal_open_gigantic". A null name becomes an empty
    /// string, leaving just the prefix.
    /// </summary>
    private static string PresentSize(string presentName)
    {
        return (presentName ?? string.Empty).TrimEnd('0', '1', '2', '3', '4', '5', '6', '7', '8', '9').ToLower();
    }

    public static bool IsShareTypeEnabled(ShareButtonType type)
    {
        // Only Facebook, Twitter and Other count as enabled; every other share type returns false.
        return type == ShareButtonType.Facebook || type == ShareButtonType.Twitter || type == ShareButtonType.Other;
    }

    #endregion

    #region Tiles and objectives

    public static GameTileType GetGameTileTypeFromObjectiveType(ObjectiveType type)
    {
        // Unlisted objectives map to GameTileType.None.
        switch (type)
        {
            case ObjectiveType.CollectBlue:      return GameTileType.Blue;
            case ObjectiveType.CollectGreen:     return GameTileType.Green;
            case ObjectiveType.CollectRed:       return GameTileType.Red;
            case ObjectiveType.CollectPurple:    return GameTileType.Purple;
            case ObjectiveType.CollectPink:      return GameTileType.Pink;
            case ObjectiveType.CollectYellow:    return GameTileType.Yellow;
            case ObjectiveType.DropLetter:       return GameTileType.Item;
            case ObjectiveType.StrongDropLetter: return GameTileType.ItemStrong;
            case ObjectiveType.DropSeeds:        return GameTileType.SeedDrop;
            case ObjectiveType.Snowball:         return GameTileType.Snowball;
            case ObjectiveType.Cactus:           return GameTileType.Cactus;
            case ObjectiveType.Blossom:          return GameTileType.Blossom;
            default:                             return GameTileType.None;
        }
    }

    public static ObjectiveType GetObjectiveTypeFromGameTile(GameTileType type)
    {
        // The inverse of the objective-to-tile map above; the two must be kept in step so a round
        // trip gives back the same value.
        switch (type)
        {
            case GameTileType.Blue:       return ObjectiveType.CollectBlue;
            case GameTileType.Green:      return ObjectiveType.CollectGreen;
            case GameTileType.Red:        return ObjectiveType.CollectRed;
            case GameTileType.Purple:     return ObjectiveType.CollectPurple;
            case GameTileType.Pink:       return ObjectiveType.CollectPink;
            case GameTileType.Yellow:     return ObjectiveType.CollectYellow;
            case GameTileType.Item:       return ObjectiveType.DropLetter;
            case GameTileType.ItemStrong: return ObjectiveType.StrongDropLetter;
            case GameTileType.SeedDrop:   return ObjectiveType.DropSeeds;
            case GameTileType.Snowball:   return ObjectiveType.Snowball;
            case GameTileType.Cactus:     return ObjectiveType.Cactus;
            case GameTileType.Blossom:    return ObjectiveType.Blossom;
            default:                      return ObjectiveType.None;
        }
    }

    public static GameTileType GetGameTileTypeFromDispenseType(DispenseType type)
    {
        // The colour prefix checks run before the switch, so any dispense type whose name starts
        // with a colour maps to that colour tile and needs no case of its own. Anything that
        // matches neither a prefix nor a case gives None.
        string name = type.ToString();
        if (name.StartsWith("Blue")) return GameTileType.Blue;
        if (name.StartsWith("Green")) return GameTileType.Green;
        if (name.StartsWith("Pink")) return GameTileType.Pink;
        if (name.StartsWith("Purple")) return GameTileType.Purple;
        if (name.StartsWith("Red")) return GameTileType.Red;
        if (name.StartsWith("Yellow")) return GameTileType.Yellow;
        switch (type)
        {
            case DispenseType.Butterfly: return GameTileType.ColorPurge;
            case DispenseType.Lilly:     return GameTileType.LineClear;
            case DispenseType.Sunflower: return GameTileType.Box;
            case DispenseType.Water:     return GameTileType.Water;
            case DispenseType.SnowBall:
            case DispenseType.SnowMan:   return GameTileType.Snowball;
            case DispenseType.Cactus:    return GameTileType.Cactus;
            case DispenseType.Acorn:     return GameTileType.SeedDrop;
            case DispenseType.SeaShell:  return GameTileType.Item;
            case DispenseType.Blossom:   return GameTileType.Blossom;
            case DispenseType.Wild:      return GameTileType.Wild;
            default:                     return GameTileType.None;
        }
    }

    // The sprite of the tile a dispenser drops.
    public static string GetIconNameForDispenseType(DispenseType type)
    {
        // The tile type comes from the dispense mapping, then a name ending in Horizontal or
        // Vertical picks the striped sprite for that direction; anything else uses the plain tile
        // sprite.
        GameTileType tile = GetGameTileTypeFromDispenseType(type);
        string name = type.ToString();
        if (name.EndsWith("Horizontal")) return Utils.GetTileSpriteName(tile, BoostType.Horz);
        if (name.EndsWith("Vertical")) return Utils.GetTileSpriteName(tile, BoostType.Vert);
        return GetSpriteNameForTileType(tile);
    }

    public static string GetSpriteNameForTileType(GameTileType type)
    {
        // ColorPurge and Box have fixed sprite names; every other type is its enum name followed
        // by Globals.NormalTileSuffix.
        switch (type)
        {
            case GameTileType.ColorPurge: return "Purge_Normal";
            case GameTileType.Box:        return "Sunflower_Normal";
            default:                      return type.ToString() + Globals.NormalTileSuffix;
        }
    }

    public static string GetSpriteNameForObjectiveType(ObjectiveType type)
    {
        GameTileType tile = GetGameTileTypeFromObjectiveType(type);
        // Objectives without a tile get a name of their own, for example ObjectiveType.None gives
        // "Objective_None".
        return tile != GameTileType.None ? GetSpriteNameForTileType(tile) : "Objective_" + type.ToString();
    }

    public static SpawnData GetLevelEditorSpawnData(GameTileType type)
    {
        // Null is returned when no level editor exists or no level is loaded in it.
        if (LevelEditor.Instance == null || LevelEditor.Instance.mThisLevel == null)
        {
            return null;
        }
        return LevelEditor.Instance.mThisLevel.GetSpawnTileData(type);
    }

    // Removes (in place) the indices without a tile or with a locked one.
    public static void FilterLockedTiles(List<int> indices)
    {
        // Walking from the end means RemoveAt only shifts entries already visited. For example,
        // with [4, 7, 9] where 7 is locked, index 2 is kept, index 1 is removed, and index 0 is
        // still checked.
        for (int i = indices.Count - 1; i >= 0; i--)
        {
            GameTile tile = Globals.Grid.GetGameTileAt(indices[i]);
            if (tile == null || tile.Locked)
            {
                indices.RemoveAt(i);
            }
        }
    }

    // Removes (in place) the indices whose tile is trapped.
    public static void FilterTrappedTiles(List<int> indices)
    {
        // Same backward walk as above; unlike FilterLockedTiles it does not look up the tile, so
        // whether a missing tile is kept depends only on IsUnTrapped.
        for (int i = indices.Count - 1; i >= 0; i--)
        {
            if (!Globals.Grid.IsUnTrapped(indices[i]))
            {
                indices.RemoveAt(i);
            }
        }
    }

    #endregion

    #region Board and levels

    // Share of the free vertical space given to each gap: 0 above the quote, 1 between quote and solve button,
    // 2 between solve button and board, 3 below the board.
    public static float BoardGapPercent(int gap)
    {
        // The four values are put into an array in the gap order given above.
        BoardTuningData board = Game.Instance.Tuning.Board;
        float[] gaps = { board.GapBetweenQuoteAndTop, board.GapBetweenButtonAndQuote, board.GapBetweenBoardAndButton, board.GapBetweenBoardAndBottom };
        float total = gaps[0] + gaps[1] + gaps[2] + gaps[3];
        // A gap number outside 0 to 3 gets no share.
        if (gap < 0 || gap >= gaps.Length)
        {
            return 0f;
        }
        // Each share is its value over the total, for example gaps 1, 2, 1 and 0 give a total of 4
        // and gap 1 gets 0.5. When all gaps are zero each gets 0.25.
        return total > 0f ? gaps[gap] / total : 0.25f;
    }

    public static string GetBackgroundSceneNameForChapter(int chapter)
    {
        // The override wins for every chapter, even an invalid one.
        if (Globals.UseEnvironmentOverride)
        {
            return Globals.EnvironmentOverride;
        }
        List<Chapter> chapters = Game.Instance.ChapterList;
        // A missing list, an out-of-range chapter, missing chapter data or an empty environment
        // name all fall back to the default scene.
        if (chapters == null || chapter < 0 || chapter >= chapters.Count || chapters[chapter].Data == null
            || string.IsNullOrEmpty(chapters[chapter].Data.Environment))
        {
            return Globals.DefaultEnvironment;
        }
        return chapters[chapter].Data.Environment;
    }

    public static bool BeatLevelOne()
    {
        // Only the first level in the sequence is checked; an empty sequence counts as not beaten.
        List<long> sequence = Game.Instance.LevelSequence;
        return sequence.Count > 0 && SaveUtils.GetAlreadyBeat(sequence[0]);
    }

    // Stars for a score kept before stars were saved: one per star goal of the level reached.
    public static void CalculateStarsTheOldWay(long levelId, int score, ref int stars)
    {
        // Without level data or star goals the caller's stars value is left unchanged; otherwise
        // it is overwritten, even with 0.
        LevelData data = Game.Instance.GetLevelDataByID(levelId);
        if (data == null || data.StarGoals == null)
        {
            return;
        }
        int count = 0;
        // At most the first three goals are counted. For example, goals 1000, 2500 and 5000 with a
        // score of 3000 give 2 stars.
        for (int i = 0; i < data.StarGoals.Count && i < 3; i++)
        {
            if (score >= data.StarGoals[i])
            {
                count++;
            }
        }
        stars = count;
    }

    // A full-view darkening sprite over the board, drawn at sorting order 750.
    public static GameObject CreateDarkenAt750()
    {
        GameObject darken = ResourceManager.Create("BoardDarken");
        SpriteRenderer sprite = darken.GetComponent<SpriteRenderer>();
        // If the prefab has no SpriteRenderer the sorting order is not set, but the object is
        // still placed and returned.
        if (sprite != null)
        {
            sprite.sortingOrder = 750;
        }
        Vector3 pos = CameraManager.Instance.GetCameraObject("Game").transform.position;
        // The game camera's x and y are used with z set to 0.
        darken.transform.position = new Vector3(pos.x, pos.y, 0f);
        // The scale is the world width and height of the game view, so a sprite one world unit
        // across covers the whole view.
        Vector3 size = Utils.WorldTopRight("Game") - Utils.WorldBottomLeft("Game");
        darken.transform.localScale = new Vector3(size.x, size.y, 1f);
        return darken;
    }

    #endregion

    #region Misc

    // "d.hh:mm:ss", "hh:mm:ss", or a number with a unit: "3d", "12h", "30m", "45s".
    public static TimeSpan StringToTimeSpan(string value)
    {
        TimeSpan span;
        // Null or empty text gives zero without a log.
        if (string.IsNullOrEmpty(value))
        {
            return TimeSpan.Zero;
        }
        value = value.Trim();
        // TimeSpan's own invariant-culture forms are tried first, so text it accepts never reaches
        // the unit check below.
        if (TimeSpan.TryParse(value, CultureInfo.InvariantCulture, out span))
        {
            return span;
        }
        double amount;
        // Everything but the last character must be a number. For example, "12h" gives 12 hours
        // and "1.5d" gives 36 hours; a single character such as "h" leaves an empty number, which
        // fails to parse.
        string number = value.Substring(0, value.Length - 1);
        if (double.TryParse(number, NumberStyles.Float, CultureInfo.InvariantCulture, out amount))
        {
            // The unit is lowercased, so "30M" reads as 30 minutes.
            switch (char.ToLower(value[value.Length - 1]))
            {
                case 'd': return TimeSpan.FromDays(amount);
                case 'h': return TimeSpan.FromHours(amount);
                case 'm': return TimeSpan.FromMinutes(amount);
                case 's': return TimeSpan.FromSeconds(amount);
            }
        }
        // A bad number or unknown unit is logged and read as zero instead of throwing.
        Logger.Log("[GameUtils]: Bad time span " + value, 3, LogTag.Default);
        return TimeSpan.Zero;
    }

    // The id the player's account is known by: Facebook id when linked, else the device id.
    public static string AccountString()
    {
        AccountManager account = AccountManager.Instance;
        // A linked Facebook id wins over the device id, and "none" is returned when neither is
        // set.
        if (!string.IsNullOrEmpty(account.FBID))
        {
            return account.FBID;
        }
        return string.IsNullOrEmpty(account.DeviceID) ? "none" : account.DeviceID;
    }

    public static string VersionString()
    {
        // Returns Unity's application version.
        return Application.version;
    }

    public static string EditorUser()
    {
        // Returns the user name of the operating system account that is running the process.
        return Environment.UserName;
    }

    public static void SaveTextureToPNG(Texture2D texture, string path)
    {
        // Writes the PNG bytes to the path, replacing any file already there.
        File.WriteAllBytes(path, texture.EncodeToPNG());
    }

    #endregion
}
