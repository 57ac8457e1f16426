/*
 * Holds nine colors for an event's tab, text, circles, icon and the lock, open and complete tints.
 * It reads them from JSON text or a deserialized dictionary and writes them back as JSON with
 * '#RRGGBBAA' values. The JSON keys are shorter than the field names; for example, "TabText" maps
 * to TabTextColor and "Text" maps to TextColor. ToJson and both readers use the same keys, so
 * output read back gives the same colors.
 */
using System.Collections.Generic;
using Pathfinding.Serialization.JsonFx;
using System.Text;
using UnityEngine;

namespace ChallengeEvent
{
  public class EventLayout
  {
    public Color TabColor;
    public Color TabTextColor;
    public Color TextColor;
    public Color InnerCircleColor;
    public Color OuterCircleColor;
    public Color IconColor;
    public Color TintLockColor;
    public Color TintOpenColor;
    public Color TintCompleteColor;

    /// <summary>
    /// Fields a reader leaves unset keep these values; that happens only when the input is not a
    /// JSON object. The three tints differ only in color and alpha: half-transparent black for
    /// locked, half-transparent white for open and fully transparent for complete.
    /// </summary>
    public EventLayout()
    {
      TabColor = Color.white;
      TabTextColor = Color.black;
      TextColor = Color.white;
      OuterCircleColor = Color.white;
      InnerCircleColor = new Color(0, 0, 0, 0.5f);
      IconColor = Color.white;
      TintLockColor = new Color(0, 0, 0, 0.5f);
      TintOpenColor = new Color(1, 1, 1, 0.5f);
      TintCompleteColor = new Color(1, 1, 1, 0f);
    }

    /// <summary>
    /// All nine keys are required, because each is read with the dictionary indexer, which throws
    /// KeyNotFoundException on a missing key. Each TryParseHtmlString call assigns its out field
    /// even when it fails, so a bad value replaces the constructor default rather than keeping it.
    /// Each failure is logged on its own, and the remaining colors are still parsed.
    /// </summary>
    public static EventLayout ParseJson(string json)
    {
      EventLayout layout = new EventLayout();

      Dictionary<string, object> JsonData = JsonReader.Deserialize<Dictionary<string, object>>(json);
      if(JsonData == null)
      {
        Debug.LogError("[DisplayLayout]: Unable to parse json: " + json);
        return layout;
      }

      // Reads the '#'-prefixed hex that ToJson writes, for example "#000000FF" for opaque black.
      if (!ColorUtility.TryParseHtmlString(JsonData["TabColor"] as string, out layout.TabColor))
        Debug.LogError("[EventLayout]: Unable to parse color");
      if (!ColorUtility.TryParseHtmlString(JsonData["TabText"] as string, out layout.TabTextColor))
        Debug.LogError("[EventLayout]: Unable to parse color");
      if (!ColorUtility.TryParseHtmlString(JsonData["Text"] as string, out layout.TextColor))
        Debug.LogError("[EventLayout]: Unable to parse color");
      if (!ColorUtility.TryParseHtmlString(JsonData["InnerCircle"] as string, out layout.InnerCircleColor))
        Debug.LogError("[EventLayout]: Unable to parse color");
      if (!ColorUtility.TryParseHtmlString(JsonData["OuterCircle"] as string, out layout.OuterCircleColor))
        Debug.LogError("[EventLayout]: Unable to parse color");
      if (!ColorUtility.TryParseHtmlString(JsonData["Icon"] as string, out layout.IconColor))
        Debug.LogError("[EventLayout]: Unable to parse color");
      if (!ColorUtility.TryParseHtmlString(JsonData["TintLock"] as string, out layout.TintLockColor))
        Debug.LogError("[EventLayout]: Unable to parse color");
      if (!ColorUtility.TryParseHtmlString(JsonData["TintOpen"] as string, out layout.TintOpenColor))
        Debug.LogError("[EventLayout]: Unable to parse color");
      if (!ColorUtility.TryParseHtmlString(JsonData["TintComplete"] as string, out layout.TintCompleteColor))
        Debug.LogError("[EventLayout]: Unable to parse color");

      return layout;
    }

    /// <summary>
    /// Used when the layout is nested inside another JSON object, as the "Event" entry of a
    /// TierLayout, so the value is already a dictionary. It converts colors with Utils.HexToColor
    /// instead of TryParseHtmlString, and it also requires all nine keys.
    /// </summary>
    public static EventLayout ParseJsonObject(object json)
    {
      EventLayout layout = new EventLayout();

      Dictionary<string, object> JsonData = json as Dictionary<string, object>;
      if(JsonData == null)
      {
        Debug.LogError("[DisplayLayout]: Unable to parse json: " + json);
        return layout;
      }

      layout.TabColor = Utils.HexToColor(JsonData["TabColor"] as string);
      layout.TabTextColor = Utils.HexToColor(JsonData["TabText"] as string);
      layout.TextColor = Utils.HexToColor(JsonData["Text"] as string);
      layout.InnerCircleColor = Utils.HexToColor(JsonData["InnerCircle"] as string);
      layout.OuterCircleColor = Utils.HexToColor(JsonData["OuterCircle"] as string);
      layout.IconColor = Utils.HexToColor(JsonData["Icon"] as string);
      layout.TintLockColor = Utils.HexToColor(JsonData["TintLock"] as string);
      layout.TintOpenColor = Utils.HexToColor(JsonData["TintOpen"] as string);
      layout.TintCompleteColor = Utils.HexToColor(JsonData["TintComplete"] as string);

      return layout;
    }

    /// <summary>
    /// Each color is written as '#' plus eight hex digits in RGBA order; for example, the default
    /// InnerCircleColor, black at half alpha, keeps "000000" for RGB. The last entry has no
    /// trailing comma, so the object is valid JSON. The result has no surrounding indentation, so
    /// TierLayout can embed it directly after its "Event" key.
    /// </summary>
    public string ToJson()
    {
      StringBuilder json = new StringBuilder();

      json.Append("{\n");
      json.Append("\t\"TabColor\":\"#" + ColorUtility.ToHtmlStringRGBA(TabColor) + "\",\n");
      json.Append("\t\"TabText\":\"#" + ColorUtility.ToHtmlStringRGBA(TabTextColor) + "\",\n");
      json.Append("\t\"Text\":\"#" + ColorUtility.ToHtmlStringRGBA(TextColor) + "\",\n");
      json.Append("\t\"InnerCircle\":\"#" + ColorUtility.ToHtmlStringRGBA(InnerCircleColor) + "\",\n");
      json.Append("\t\"OuterCircle\":\"#" + ColorUtility.ToHtmlStringRGBA(OuterCircleColor) + "\",\n");
      json.Append("\t\"Icon\":\"#" + ColorUtility.ToHtmlStringRGBA(IconColor) + "\",\n");
      json.Append("\t\"TintLock\":\"#" + ColorUtility.ToHtmlStringRGBA(TintLockColor) + "\",\n");
      json.Append("\t\"TintOpen\":\"#" + ColorUtility.ToHtmlStringRGBA(TintOpenColor) + "\",\n");
      json.Append("\t\"TintComplete\":\"#" + ColorUtility.ToHtmlStringRGBA(TintCompleteColor) + "\"");
      json.Append("\n}");

      return json.ToString();
    }
  }
}
