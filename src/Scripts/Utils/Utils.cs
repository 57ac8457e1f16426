/*
 * Static helpers used across the game. All colours are built from 0-255 channels by PSDColor,
 * which the hex parser and both per-tile-type palettes call. Enum and number parsing return a
 * default value instead of throwing, and only the enum parser logs. JSON helpers serialize with
 * JsonFx, and FormatJSON re-indents the compact output. Camera helpers look a camera up by name
 * through CameraManager.Instance, so that singleton and the named camera must exist when they are
 * called.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

// General helpers: colours, enums, parsing, serialization, camera space.
public static class Utils
{
    #region Colors

    // A colour as Photoshop shows it (0-255 channels).
    public static Color PSDColor(int r, int g, int b, int a = 255)
    {
        // Each channel is divided by 255, so 128 becomes about 0.502; values outside 0-255 are not
        // clamped here.
        return new Color(r / 255f, g / 255f, b / 255f, a / 255f);
    }

    // "RRGGBB" or "RRGGBBAA", with or without a leading '#'.
    public static Color HexToColor(string hex)
    {
        if (string.IsNullOrEmpty(hex))
        {
            return Color.white;
        }
        // TrimStart removes every leading '#', so "##FF0000" also reads as "FF0000".
        hex = hex.Trim().TrimStart('#');
        if (hex.Length != 6 && hex.Length != 8)
        {
            Logger.Log("[Utils]: Bad hex colour " + hex, 2, LogTag.Default);
            return Color.white;
        }
        // Alpha starts at 255, so a six-digit colour is opaque; the short-circuit means the alpha
        // pair is only parsed when there are eight digits.
        int r, g, b, a = 255;
        // Each two-digit pair is read as hex, so "FF8000" gives 255, 128, 0 and then (1, 0.502, 0,
        // 1); any pair that fails returns white.
        if (!int.TryParse(hex.Substring(0, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out r)
            || !int.TryParse(hex.Substring(2, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out g)
            || !int.TryParse(hex.Substring(4, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out b)
            || (hex.Length == 8 && !int.TryParse(hex.Substring(6, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out a)))
        {
            Logger.Log("[Utils]: Bad hex colour " + hex, 2, LogTag.Default);
            return Color.white;
        }
        return PSDColor(r, g, b, a);
    }

    /// <summary>
    /// Tile types without a case, White among them, get mid grey.
    /// </summary>
    public static Color GetDeepColorForGameTileType(GameTileType type)
    {
        switch (type)
        {
            case GameTileType.Blue:     return PSDColor(0, 70, 170);
            case GameTileType.Orange:   return PSDColor(190, 80, 0);
            case GameTileType.Purple:   return PSDColor(90, 20, 120);
            case GameTileType.Green:    return PSDColor(0, 110, 40);
            case GameTileType.Red:      return PSDColor(150, 0, 0);
            case GameTileType.Pink:     return PSDColor(190, 40, 120);
            case GameTileType.Yellow:   return PSDColor(200, 140, 0);
            case GameTileType.Teal:     return PSDColor(0, 130, 110);
            case GameTileType.Lavendar: return PSDColor(110, 80, 190);
            case GameTileType.Black:    return PSDColor(20, 20, 20);
            default:                    return PSDColor(100, 100, 100);
        }
    }

    /// <summary>
    /// Tile types without a case fall back to a near-white grey.
    /// </summary>
    public static Color GetSoftColorForGameTileType(GameTileType type)
    {
        switch (type)
        {
            case GameTileType.Blue:     return PSDColor(128, 200, 255);
            case GameTileType.Orange:   return PSDColor(255, 195, 120);
            case GameTileType.Purple:   return PSDColor(210, 150, 240);
            case GameTileType.Green:    return PSDColor(150, 240, 160);
            case GameTileType.Red:      return PSDColor(255, 140, 140);
            case GameTileType.Pink:     return PSDColor(255, 180, 220);
            case GameTileType.Yellow:   return PSDColor(255, 240, 150);
            case GameTileType.Teal:     return PSDColor(135, 245, 230);
            case GameTileType.Lavendar: return PSDColor(215, 200, 255);
            case GameTileType.Black:    return PSDColor(120, 120, 120);
            default:                    return PSDColor(230, 230, 230);
        }
    }

    // The letter on a coloured letter tile: dark on the light tiles, white on the others.
    public static Color GetTextColorForColorLetter(GameTileType type)
    {
        switch (type)
        {
            case GameTileType.Yellow:
            case GameTileType.White:
            case GameTileType.Lavendar:
                // White has no case in the deep palette, so it uses Black's deep colour (20, 20,
                // 20), while Yellow and Lavendar use their own deep colour.
                return GetDeepColorForGameTileType(type == GameTileType.White ? GameTileType.Black : type);
            default:
                return Color.white;
        }
    }

    #endregion

    #region Enums

    public static T ParseEnum<T>(string value, bool ignoreCase = false)
    {
        try
        {
            // Enum.Parse throws on null or on an unknown name and is caught below; a numeric
            // string parses even when no member has that value.
            return (T)Enum.Parse(typeof(T), value, ignoreCase);
        }
        catch (Exception)
        {
            Logger.Log("[Utils]: '" + value + "' is not a " + typeof(T).Name, 3, LogTag.Default);
            // default(T) is the enum's zero value, so a failed parse cannot be told apart from a
            // real zero-valued member.
            return default(T);
        }
    }

    public static T[] GetEnumArray<T>()
    {
        // The cast only succeeds when T is the enum type itself, because T is unconstrained.
        return (T[])Enum.GetValues(typeof(T));
    }

    public static IEnumerable<T> GetEnumValues<T>()
    {
        return (T[])Enum.GetValues(typeof(T));
    }

    #endregion

    #region Parsing

    public static int StringToInt(string value, int defaultValue = 0)
    {
        int result;
        // Parsing uses the invariant culture; null, non-numeric or overflowing text such as "12a"
        // returns defaultValue.
        return int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ? result : defaultValue;
    }

    public static long StringToLong(string value)
    {
        long result;
        return long.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ? result : 0L;
    }

    public static float StringToFloat(string value)
    {
        float result;
        // NumberStyles.Float allows no group separators, so "1,5" fails and returns 0, while "1.5"
        // parses.
        return float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out result) ? result : 0f;
    }

    // Seconds since 1970-01-01 UTC.
    public static DateTime UnixTime(long seconds)
    {
        // For example, 86400 seconds gives midnight UTC on 1970-01-02, and the result's Kind is
        // Utc.
        return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(seconds);
    }

    public static string FileSafeTimeStamp(DateTime time)
    {
        // Hyphens and an underscore replace slashes and colons, so the text can be used in a file
        // name.
        return time.ToString("yyyy-MM-dd_HH-mm-ss", CultureInfo.InvariantCulture);
    }

    #endregion

    #region Serialization

    public static string FormatSerializableObject(object obj)
    {
        return FormatJSON(JsonFx.Json.JsonWriter.Serialize(obj));
    }

    public static T CopySerializableObject<T>(T obj)
    {
        // The copy is a JSON round trip, so only what JsonFx writes and reads back survives into
        // the new object.
        return JsonFx.Json.JsonReader.Deserialize<T>(JsonFx.Json.JsonWriter.Serialize(obj));
    }

    // Indents a one-line JSON text, one value per line.
    public static string FormatJSON(string json)
    {
        if (string.IsNullOrEmpty(json))
        {
            return json;
        }
        StringBuilder sb = new StringBuilder();
        int indent = 0;
        bool inString = false;
        // A single pass tracks whether it is inside a string literal, so braces, commas and colons
        // inside strings are copied unchanged.
        for (int i = 0; i < json.Length; i++)
        {
            char c = json[i];
            if (inString)
            {
                sb.Append(c);
                // After a backslash the next character is copied too, so an escaped quote does not
                // end the string.
                if (c == '\\' && i + 1 < json.Length)
                {
                    sb.Append(json[++i]);
                }
                else if (c == '"')
                {
                    inString = false;
                }
                continue;
            }
            switch (c)
            {
                case '"':
                    inString = true;
                    sb.Append(c);
                    break;
                case '{':
                case '[':
                    // Each level adds four spaces; {"a":[1,2]} becomes "a": at four spaces, then 1
                    // and 2 at eight, with ] at four and } at zero.
                    sb.Append(c).Append('\n').Append(' ', ++indent * 4);
                    break;
                case '}':
                case ']':
                    // The indent drops before the closer is written, so the closer lines up with
                    // the line that opened the block; an empty {} becomes a brace, a line of four
                    // spaces and a brace.
                    sb.Append('\n').Append(' ', --indent * 4).Append(c);
                    break;
                case ',':
                    sb.Append(c).Append('\n').Append(' ', indent * 4);
                    break;
                case ':':
                    sb.Append(": ");
                    break;
                default:
                    // Whitespace outside strings is dropped, so already-indented input is
                    // re-indented rather than doubled.
                    if (!char.IsWhiteSpace(c))
                    {
                        sb.Append(c);
                    }
                    break;
            }
        }
        return sb.ToString();
    }

    #endregion

    #region Camera and space

    public static float WorldHeight(string camera)
    {
        // orthographicSize is half the view height, so it is doubled; this only holds for an
        // orthographic camera.
        return CameraManager.Instance.GetCamera(camera).orthographicSize * 2f;
    }

    public static float WorldWidth(string camera)
    {
        Camera cam = CameraManager.Instance.GetCamera(camera);
        // Width is the height times the aspect ratio: a size of 5 at 16:9 gives 10 × 1.778 ≈ 17.78
        // units.
        return cam.orthographicSize * 2f * cam.aspect;
    }

    public static Vector3 WorldTopRight(string camera)
    {
        // A viewport z of 0 puts the corner at the camera's own depth.
        return CameraManager.Instance.GetCamera(camera).ViewportToWorldPoint(new Vector3(1f, 1f, 0f));
    }

    public static Vector3 WorldBottomLeft(string camera)
    {
        return CameraManager.Instance.GetCamera(camera).ViewportToWorldPoint(new Vector3(0f, 0f, 0f));
    }

    // Width over height of the screen.
    public static float ScreenRatio()
    {
        // The float cast keeps this from being integer division, which would give 0 for a portrait
        // screen.
        return (float)Screen.width / Screen.height;
    }

    // A size in the game camera's world units as screen pixels.
    public static Vector3 GetDistanceForUI(Vector3 worldSize)
    {
        // For example, a 1920-pixel screen over 10 world units gives 192 pixels per unit, applied
        // to all three components.
        float pixelsPerUnit = Screen.height / WorldHeight("Game");
        return worldSize * pixelsPerUnit;
    }

    public static Vector3 RotatePointAroundPivot(Vector3 point, Vector3 pivot, Vector3 angles)
    {
        // The offset from the pivot is rotated and then added back to the pivot.
        return Quaternion.Euler(angles) * (point - pivot) + pivot;
    }

    #endregion

    #region Misc

    // Shuffles the items from start to end (both included).
    public static void RandomizeList<T>(ref List<T> list, int start, int end)
    {
        // This is a Fisher–Yates pass over [start, end]; Random.Range excludes its int maximum,
        // hence i + 1. end must be a valid index.
        for (int i = end; i > start; i--)
        {
            int k = UnityEngine.Random.Range(start, i + 1);
            T tmp = list[i];
            list[i] = list[k];
            list[k] = tmp;
        }
    }

    private static readonly string[] sUnits = { "zero", "one", "two", "three", "four", "five", "six", "seven", "eight", "nine", "ten",
        "eleven", "twelve", "thirteen", "fourteen", "fifteen", "sixteen", "seventeen", "eighteen", "nineteen" };
    private static readonly string[] sTens = { "", "", "twenty", "thirty", "forty", "fifty", "sixty", "seventy", "eighty", "ninety" };

    public static string NumberToWords(int number)
    {
        if (number < 0)
        {
            return "minus " + NumberToWords(-number);
        }
        if (number < 20)
        {
            return sUnits[number];
        }
        if (number < 100)
        {
            // For example, 42 gives sTens[4] plus "-" plus sUnits[2], which is "forty-two".
            return sTens[number / 10] + (number % 10 > 0 ? "-" + sUnits[number % 10] : "");
        }
        if (number < 1000)
        {
            // For example, 315 gives "three hundred and fifteen", with the remainder recursing
            // into the branches above.
            return sUnits[number / 100] + " hundred" + (number % 100 > 0 ? " and " + NumberToWords(number % 100) : "");
        }
        if (number < 1000000)
        {
            // For example, 1234 gives "one thousand two hundred and thirty-four".
            return NumberToWords(number / 1000) + " thousand" + (number % 1000 > 0 ? " " + NumberToWords(number % 1000) : "");
        }
        // There is no larger unit, so 1,000,000,000 comes out as "one thousand million".
        return NumberToWords(number / 1000000) + " million" + (number % 1000000 > 0 ? " " + NumberToWords(number % 1000000) : "");
    }

    public static string GetTileSpriteName(GameTileType type, BoostType boost)
    {
        return type.ToString() + "_" + boost.ToString();
    }

    public static DialogController FindMyDialogController(GameObject obj)
    {
        // The search starts at the object itself and walks up the parents, returning the nearest
        // DialogController, or null when there is none or obj is null.
        Transform t = obj != null ? obj.transform : null;
        while (t != null)
        {
            DialogController dc = t.GetComponent<DialogController>();
            if (dc != null)
            {
                return dc;
            }
            t = t.parent;
        }
        return null;
    }

    // Empties the downloaded asset bundle cache.
    public static void ClearDefaultCache()
    {
        Caching.ClearCache();
    }

    #endregion
}
