/*
 * Holds statics that any code can change at run time, next to compile-time tuning constants. The
 * shortcuts walk from Game to Level to Board to Grid. Each returns null as soon as a link in that
 * chain is missing, so callers need only one null check.
 */
using System;
using UnityEngine;

// Game-wide shortcuts, settings and tuning constants.
public static class Globals
{
    #region Shortcuts

    /// <summary>
    /// Game.IsNull is checked before Game.Instance, so the instance is read only when one exists.
    /// </summary>
    public static Game Game { get { return Game.IsNull ? null : Game.Instance; } }

    public static Level Level { get { return Game != null ? Game.CurrentLevel : null; } }

    public static Layout Board { get { return Level != null ? Level.Board : null; } }

    public static Grid Grid { get { return Board != null ? Board.Grid : null; } }

    public static Phrase Quote { get { return Level != null ? Level.Quote : null; } }

    #endregion

    #region Server

    // GAME_SERVER_URL (e.g. "http://127.0.0.1:5080/") points the game at a server of your choice.
    private static string sServerOverride = Environment.GetEnvironmentVariable("GAME_SERVER_URL");

    /// <summary>
    /// With GAME_SERVER_URL set, trailing slashes are trimmed and exactly one is added, so a value
    /// ending in "//" ends in a single "/". DEV_URL then gets the same value. The variable is read
    /// once, when the class is first used. sServerOverride must stay declared above these two
    /// fields: static initializers run in text order, and below them it would still be null here,
    /// so the override would be ignored.
    /// </summary>
    public static string URL = string.IsNullOrEmpty(sServerOverride) ? "https://game-server.example/" : sServerOverride.TrimEnd('/') + "/";
    public static string DEV_URL = string.IsNullOrEmpty(sServerOverride) ? "https://game-server.example/dev/" : sServerOverride.TrimEnd('/') + "/";
    public static string ServerDataFolder = "Data/";
    public static string ServerQuoteFolder = "Quotes";
    public static string DataKey = "1";

    /// <summary>
    /// Starts as the local time at which Globals is first used.
    /// </summary>
    public static DateTime ServerLoginTime = DateTime.Now;
    public static string LastLoginRequest = string.Empty;
    public static string LastLoginResponse = string.Empty;
    public static string PushNotesDeviceToken = string.Empty;
    public static bool RefreshDataOnLogin = false;
    public static bool ABTestExclude = false;
    public static bool BadDeviceAccountFlag = false;

    #endregion

    #region Settings

    public static string LargeImageName = "MD";
    public static string SmallImageName = "SM";
    public static string NormalTileSuffix = "_Normal";
    public static string DefaultEnvironment = "DefaultEnvironment";
    public static string MapOverride = string.Empty;
    public static string EnvironmentOverride = string.Empty;
    public static bool UseMapOverride = false;
    public static bool UseEnvironmentOverride = false;
    public static bool FirstPlay = false;
    public static bool DebugTiles = false;
    public static bool AltAction = false;

    // A tall screen (19.5:9 and up) has a notch and a home bar to keep clear of.
    public static bool IsiPhoneX { get { return Screen.width > 0 && (float)Screen.height / Screen.width > 2.1f; } }

    #endregion

    #region Tuning

    public const int ContinueCost = 9;
    public const int SolveContinueCost = 5;
    public const int ContinueMoves = 5;
    public const int ContinueTime = 15;
    public const int MinutesToGainLife = 30;
    public const int MinMinutesForGainLifeNotification = 5;
    public const int EpisodeBaseOffset = 10000;
    /// <summary>
    /// This is static readonly rather than const, since a TimeSpan cannot be a C# constant.
    /// </summary>
    public static readonly TimeSpan TimeBetweenComeBackNotifications = TimeSpan.FromDays(1);

    #endregion
}
