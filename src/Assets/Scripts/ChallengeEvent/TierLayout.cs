/*
 * Styles one tier with border, left and right colors, plus an optional nested PrizeLayout and
 * EventLayout. It reads from JSON text or from an already-deserialized dictionary, such as
 * EventTier's "Layout" value. It hands the "Prize" and "Event" sub-objects to those classes'
 * ParseJsonObject. ToJson embeds their ToJson output under the same keys, so the whole tree can be
 * written and read back.
 */
using System.Collections.Generic;
using Pathfinding.Serialization.JsonFx;
using System.Text;
using UnityEngine;

namespace ChallengeEvent
{
  public class TierLayout
  {
    public PrizeLayout PrizeLayout;
    public EventLayout EventLayout;
    public Color BoarderColor;
    public Color LeftColor;
    public Color RightColor;

    /// <summary>
    /// Defaults are an opaque white left side, a fully transparent right side and a black border.
    /// They remain only when a reader returns early because its input is not a JSON object.
    /// </summary>
    public TierLayout()
    {
      LeftColor = Color.white;
      RightColor = new Color(0, 0, 0, 0);
      BoarderColor = Color.black;
    }

    /// <summary>
    /// The three color keys are required and throw KeyNotFoundException when missing.
    /// TryParseHtmlString assigns its out field even on failure, so a bad value does not keep the
    /// default. "Prize" and "Event" are optional and stay null when absent.
    /// </summary>
    public static TierLayout ParseJson(string json)
    {
      TierLayout layout = new TierLayout();

      Dictionary<string, object> JsonData = JsonReader.Deserialize<Dictionary<string, object>>(json);
      if(JsonData == null)
      {
        Debug.LogError("[DisplayLayout]: Unable to parse json: " + json);
        return layout;
      }

      if (!ColorUtility.TryParseHtmlString(JsonData["LeftColor"] as string, out layout.LeftColor))
        Debug.LogError("[TierLayout]: Unable to parse color");
      if (!ColorUtility.TryParseHtmlString(JsonData["RightColor"] as string, out layout.RightColor))
        Debug.LogError("[TierLayout]: Unable to parse color");
      // The JSON key is "Boarder", matching both the field name and what ToJson writes.
      if (!ColorUtility.TryParseHtmlString(JsonData["Boarder"] as string, out layout.BoarderColor))
        Debug.LogError("[EventLayout]: Unable to parse color");
      if (JsonData.ContainsKey("Prize"))
      {
        // The nested value is already a deserialized dictionary, so the object-based reader of the
        // child class is used.
        layout.PrizeLayout = PrizeLayout.ParseJsonObject(JsonData["Prize"]);
      }
      if (JsonData.ContainsKey("Event"))
      {
        layout.EventLayout = EventLayout.ParseJsonObject(JsonData["Event"]);
      }

      return layout;
    }

    /// <summary>
    /// Used by EventTier for its "Layout" entry. Colors go through Utils.HexToColor, and the same
    /// keys are required.
    /// </summary>
    public static TierLayout ParseJsonObject(object json)
    {
      TierLayout layout = new TierLayout();

      Dictionary<string, object> JsonData = json as Dictionary<string, object>;
      if(JsonData == null)
      {
        Debug.LogError("[DisplayLayout]: Unable to parse json object");
        return layout;
      }

      layout.LeftColor = Utils.HexToColor(JsonData["LeftColor"] as string);
      layout.RightColor = Utils.HexToColor(JsonData["RightColor"] as string);
      layout.BoarderColor = Utils.HexToColor(JsonData["Boarder"] as string);
      if(JsonData.ContainsKey("Prize"))
      {
        layout.PrizeLayout = PrizeLayout.ParseJsonObject(JsonData["Prize"]);
      }
      if(JsonData.ContainsKey("Event"))
      {
        layout.EventLayout = EventLayout.ParseJsonObject(JsonData["Event"]);
      }

      return layout;
    }

    /// <summary>
    /// The Boarder entry has no trailing comma, and each nested section adds its own leading comma.
    /// The object stays valid JSON whether either child is present or not.
    /// </summary>
    public string ToJson()
    {
      StringBuilder json = new StringBuilder();

      json.Append("{\n");
      json.Append("\t\"LeftColor\":\"#" + ColorUtility.ToHtmlStringRGBA(LeftColor) + "\",\n");
      json.Append("\t\"RightColor\":\"#" + ColorUtility.ToHtmlStringRGBA(RightColor) + "\",\n");
      json.Append("\t\"Boarder\":\"#" + ColorUtility.ToHtmlStringRGBA(BoarderColor) + "\"");
      if(PrizeLayout != null)
      {
        json.Append(",\n\t\"Prize\":" + PrizeLayout.ToJson());
      }
      if(EventLayout != null)
      {
        json.Append(",\n\t\"Event\":" + EventLayout.ToJson());
      }
      json.Append("\n}");

      return json.ToString();
    }
  }
}
