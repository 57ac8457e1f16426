/*
 * Holds one level of a tier: two ids and a duration split into days, hours and minutes. It reads
 * and writes a flat JSON object in which every number is stored as a quoted string. EventTier
 * builds its Levels array from these objects and joins their ToJson output into its own "Levels"
 * array.
 */
using Pathfinding.Serialization.JsonFx;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace ChallengeEvent
{
  public class EventLevel
  {
    public long ID;
    public long QuoteID;
    public int Days;
    public int Hours;
    public int Minutes;

    public EventLevel() { }

    public EventLevel(long id, long quote)
    {
      ID = id;
      QuoteID = quote;
    }

    /// <summary>
    /// Each value must be a JSON string holding digits. A bare JSON number fails the (string) cast
    /// with InvalidCastException, and non-numeric text makes Parse throw FormatException. A missing
    /// key throws KeyNotFoundException.
    /// </summary>
    public static EventLevel ParseJson(string json)
    {
      EventLevel level = new EventLevel();

      Dictionary<string, object> JsonData = JsonReader.Deserialize<Dictionary<string, object>>(json);
      if (JsonData == null)
      {
        Debug.LogError("[EventLevel]: Unable to parse json: " + json);
        return level;
      }

      level.ID = long.Parse((string)JsonData["ID"]);
      // The key "Quote" maps to QuoteID, and ToJson writes the same key.
      level.QuoteID = long.Parse((string)JsonData["Quote"]);
      level.Days = int.Parse((string)JsonData["Days"]);
      level.Hours = int.Parse((string)JsonData["Hours"]);
      level.Minutes = int.Parse((string)JsonData["Minutes"]);

      return level;
    }

    /// <summary>
    /// The same mapping applied to one element of a tier's "Levels" array. An element that is not a
    /// dictionary is logged and becomes a level with all values at zero.
    /// </summary>
    public static EventLevel ParseJsonObject(object json)
    {
      EventLevel level = new EventLevel();

      Dictionary<string, object> JsonData = json as Dictionary<string, object>;
      if (JsonData == null)
      {
        Debug.LogError("[EventLevel]: Unable to parse json object");
        return level;
      }

      level.ID = long.Parse((string)JsonData["ID"]);
      level.QuoteID = long.Parse((string)JsonData["Quote"]);
      level.Days = int.Parse((string)JsonData["Days"]);
      level.Hours = int.Parse((string)JsonData["Hours"]);
      level.Minutes = int.Parse((string)JsonData["Minutes"]);

      return level;
    }

    /// <summary>
    /// Numbers are written quoted, for example "Days":"3", to match the string casts in the
    /// readers. The tab indentation places the object inside EventTier's array.
    /// </summary>
    public string ToJson()
    {
      StringBuilder json = new StringBuilder();
      json.Append("\t{\n");
      json.Append("\t\t\"ID\":\"" + ID.ToString() + "\",\n");
      json.Append("\t\t\"Quote\":\"" + QuoteID.ToString() + "\",\n");
      json.Append("\t\t\"Days\":\"" + Days.ToString() + "\",\n");
      json.Append("\t\t\"Hours\":\"" + Hours.ToString() + "\",\n");
      json.Append("\t\t\"Minutes\":\"" + Minutes.ToString() + "\"");
      json.Append("\n\t}");

      return json.ToString();
    }
  }
}
