/*
 * Converts the loosely typed values in JsonFx-parsed dictionaries into ints, floats, longs,
 * vectors, colors and fonts, and writes vectors and colors back out as text. Every Parse method
 * first passes its input through JsonObjectToString, so only non-empty strings are accepted and a
 * value already held as a number is rejected. On failure each one logs a warning and returns
 * false. Vectors and colors share a colon-separated form such as "1:2:3", which the ToJson methods
 * produce.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class JsonUtil
{
    public static Dictionary<string, object> ParseJson(string json)
    {
        try
        {
            // The as-cast yields null when the parsed root is not a Dictionary<string, object>, so
            // callers get null for that case and for a caught parse error alike.
            return Pathfinding.Serialization.JsonFx.JsonReader.Deserialize(json) as Dictionary<string, object>;
        }
        catch (Exception exc)
        {
            Debug.LogWarning("[JsonUtil]: Unable to parse json " + json + "\n" + exc);
            return null;
        }
    }

    public static bool JsonObjectToString(object toParse, out string str)
    {
        // A non-string such as a boxed int or bool becomes null here, so it fails the same way as
        // a missing or empty string.
        str = toParse as string;
        if (string.IsNullOrEmpty(str))
        {
            Debug.LogWarning("[JsonUtil]: Unable to parse object to string");
            return false;
        }
        return true;
    }

    public static bool ParseToInt(object toParse, out int value)
    {
        value = 0;
        string str = null;
        if (!JsonObjectToString(toParse, out str))
            return false;
        // Parses with the current culture and integer styles: "42" gives 42, while "42.5" or a
        // number outside int range returns false with value 0.
        if (!int.TryParse(str, out value))
        {
            Debug.LogWarning("[JsonUtil]: Unable to parse " + str + " to int");
            return false;
        }
        return true;
    }

    public static bool ParseToFloat(object toParse, out float value)
    {
        value = 0f;
        string str = null;
        if (!JsonObjectToString(toParse, out str))
            return false;
        // The invariant culture makes "1.5" read as 1.5 whatever the device locale;
        // NumberStyles.Float also accepts a sign and an exponent, so "1e3" gives 1000.
        if (!float.TryParse(str, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
        {
            Debug.LogWarning("[JsonUtil]: Unable to parse " + str + " to float");
            return false;
        }
        return true;
    }

    public static bool ParseToLong(object toParse, out long value)
    {
        value = 0;
        string str = null;
        if (!JsonObjectToString(toParse, out str))
            return false;
        // Text outside the long range fails here rather than wrapping around.
        if (!long.TryParse(str, out value))
        {
            Debug.LogWarning("[JsonUtil]: Unable to parse " + toParse + " to long");
            return false;
        }
        return true;
    }

    /// <summary>
    /// string to vector2 like... "1.2345:2.345"
    /// </summary>
    public static bool ParseToVector2(object toParse, out Vector2 vector)
    {
        vector = Vector2.zero;
        string str = null;
        if (!JsonObjectToString(toParse, out str))
            return false;
        // Empty pieces are dropped, so "1.5::2" still gives two parts and parses as (1.5, 2),
        // while "1:2:3" gives three parts and is rejected.
        string[] strings = str.Split(new char[1] { ':' }, StringSplitOptions.RemoveEmptyEntries);
        if (strings.Length != 2)
        {
            Debug.LogWarning("[ParseVector2]: Split caused more/less than 2 values");
            return false;
        }
        // Each component is parsed straight into the out struct, so a failure on y returns false
        // with x already filled in from the text.
        if (!float.TryParse(strings[0], NumberStyles.Float, CultureInfo.InvariantCulture, out vector.x))
        {
            Debug.LogWarning("[ParseVector2]: Float parse failed on x");
            return false;
        }
        if (!float.TryParse(strings[1], NumberStyles.Float, CultureInfo.InvariantCulture, out vector.y))
        {
            Debug.LogWarning("[ParseVector2]: Float parse failed on y");
            return false;
        }
        return true;
    }

    /// <summary>
    /// string to vector3 like... "1.2343:544.8:234.234"
    /// </summary>
    public static bool ParseToVector3(object toParse, out Vector3 vector)
    {
        vector = Vector3.zero;
        string str = null;
        if (!JsonObjectToString(toParse, out str))
            return false;
        string[] strings = str.Split(new char[1] { ':' }, StringSplitOptions.RemoveEmptyEntries);
        if (strings.Length != 3)
        {
            Debug.LogWarning("[ParseVector3]: Split caused more/less than 3 values");
            return false;
        }
        // These components use the current culture and default styles, not the invariant culture
        // used by ParseToVector2 and ParseToFloat.
        if (!float.TryParse(strings[0], out vector.x))
        {
            Debug.LogWarning("[ParseVector3]: Float parse failed on x");
            return false;
        }
        if (!float.TryParse(strings[1], out vector.y))
        {
            Debug.LogWarning("[ParseVector3]: Float parse failed on y");
            return false;
        }
        if (!float.TryParse(strings[2], out vector.z))
        {
            Debug.LogWarning("[ParseVector3]: Float parse failed on z");
            return false;
        }
        return true;
    }

    /// <summary>
    /// string to vector4 like... "1.2343:544.8:234.234:456.23"
    /// </summary>
    public static bool ParseToVector4(object toParse, out Vector4 vector)
    {
        vector = Vector4.zero;
        string str = null;
        if (!JsonObjectToString(toParse, out str))
            return false;
        string[] strings = str.Split(new char[1] { ':' }, StringSplitOptions.RemoveEmptyEntries);
        if (strings.Length != 4)
        {
            Debug.LogWarning("[ParseVector4]: Split caused more/less than 4 values");
            return false;
        }
        if (!float.TryParse(strings[0], out vector.x))
        {
            Debug.LogWarning("[ParseVector4]: Float parse failed on x");
            return false;
        }
        if (!float.TryParse(strings[1], out vector.y))
        {
            Debug.LogWarning("[ParseVector4]: Float parse failed on y");
            return false;
        }
        if (!float.TryParse(strings[2], out vector.z))
        {
            Debug.LogWarning("[ParseVector4]: Float parse failed on z");
            return false;
        }
        if (!float.TryParse(strings[3], out vector.w))
        {
            Debug.LogWarning("[ParseVector4]: Float parse failed on w");
            return false;
        }
        return true;
    }

    public static bool ParseHTMLToColor(object toParse, out Color color)
    {
        // color starts as white, so a non-string input returns with white in the out value.
        color = Color.white; string str;
        if (!JsonObjectToString(toParse, out str))
            return false;

        // Unity's parser accepts forms such as "#RRGGBB", "#RRGGBBAA" and color names like "red".
        if (!ColorUtility.TryParseHtmlString(str, out color))
        {
            Debug.LogWarning("[ParseColor]: Could not parse " + str);
            return false;
        }
        return true;
    }

    public static bool ParseToColor(object toParse, out Color color)
    {
        color = Color.white;
        string str = null;
        if (!JsonObjectToString(toParse, out str))
            return false;
        // Expects four channels in r:g:b:a order, stored as given without clamping, so "1:0:0:1"
        // gives opaque red; like the Vector3 and Vector4 parsers, these channels use the current
        // culture.
        string[] strings = str.Split(new char[1] { ':' }, StringSplitOptions.RemoveEmptyEntries);
        if (strings.Length != 4)
        {
            Debug.LogWarning("[ParseColor]: Split caused more/less than 4 values");
            return false;
        }
        if (!float.TryParse(strings[0], out color.r))
        {
            Debug.LogWarning("[ParseColor]: Float parse failed on r");
            return false;
        }
        if (!float.TryParse(strings[1], out color.g))
        {
            Debug.LogWarning("[ParseColor]: Float parse failed on g");
            return false;
        }
        if (!float.TryParse(strings[2], out color.b))
        {
            Debug.LogWarning("[ParseColor]: Float parse failed on b");
            return false;
        }
        if (!float.TryParse(strings[3], out color.a))
        {
            Debug.LogWarning("[ParseColor]: Float parse failed on a");
            return false;
        }
        return true;
    }

    //string to font like... "Lib Sans"
    public static bool ParseJsonFont(object toParse, out Font font)
    {
        font = null;

        string name = null;
        if (!JsonObjectToString(toParse, out name))
            return false;

        // Looks up a Font asset by name, without extension, in a Fonts folder inside any Resources
        // directory.
        font = Resources.Load<Font>("Fonts/" + name);
        if (font == null)
        {
            Debug.LogWarning("[JsonUtil]: No font found @" + name);
            return false;
        }

        return true;
    }



    public static string Vector2ToJson(Vector2 value)
    {
        // Writes "x:y" with the current culture's default float formatting; for example (1.5, 2)
        // becomes "1.5:2" under a culture that uses a period for decimals, which ParseToVector2
        // reads back.
        return value.x.ToString() + ":" + value.y.ToString();
    }

    public static string Vector3ToJson(Vector3 value)
    {
        return value.x.ToString() + ":" + value.y.ToString() + ":" + value.z.ToString();
    }

    public static string Vector4ToJson(Vector4 value)
    {
        return value.x.ToString() + ":" + value.y.ToString() + ":" + value.z.ToString() + ":" + value.w.ToString();
    }

    /// <summary>
    /// The channel order matches ParseToColor, so that method can read this output back.
    /// </summary>
    public static string ColorToJson(Color color)
    {
        return color.r.ToString() + ":" + color.g.ToString() + ":" + color.b.ToString() + ":" + color.a.ToString();
    }
}
