/*
 * Holds the sprite shown as a tier's prize, stored in JSON as the asset name under "Prize". Both
 * readers look the name up through ChallengeManager.GetAsset, and ToJson writes the name back.
 * TierLayout reads and writes this object under its own "Prize" key.
 */
using System.Collections.Generic;
using Pathfinding.Serialization.JsonFx;
using System.Text;
using UnityEngine;

namespace ChallengeEvent
{
  public class PrizeLayout
  {
    public Sprite PrizeSprite;

    public PrizeLayout() { }

    /// <summary>
    /// "Prize" is optional; without it PrizeSprite stays null.
    /// </summary>
    public static PrizeLayout ParseJson(string json)
    {
      PrizeLayout layout = new PrizeLayout();

      Dictionary<string, object> JsonData = JsonReader.Deserialize<Dictionary<string, object>>(json);
      if(JsonData == null)
      {
        Debug.LogError("[DisplayLayout]: Unable to parse json: " + json);
        return layout;
      }      
      if (JsonData.ContainsKey("Prize"))
      {
        string imageName = JsonData["Prize"] as string;
        layout.PrizeSprite = ChallengeManager.GetAsset<Sprite>(imageName);
      }

      return layout;
    }

    /// <summary>
    /// Reads the already-deserialized "Prize" value of a TierLayout. A value that is not a
    /// dictionary is logged and gives an empty layout.
    /// </summary>
    public static PrizeLayout ParseJsonObject(object json)
    {
      PrizeLayout layout = new PrizeLayout();

      Dictionary<string, object> JsonData = json as Dictionary<string, object>;
      if(JsonData == null)
      {
        Debug.LogError("[DisplayLayout]: Unable to parse json object");
        return layout;
      }
      
      if (JsonData.ContainsKey("Prize"))
      {
        string imageName = JsonData["Prize"] as string;
        layout.PrizeSprite = ChallengeManager.GetAsset<Sprite>(imageName);
      }

      return layout;
    }

    /// <summary>
    /// With no sprite, the output is an empty JSON object. Reading it back finds no "Prize" key and
    /// leaves PrizeSprite null, so the round trip still holds.
    /// </summary>
    public string ToJson()
    {
      StringBuilder json = new StringBuilder();

      json.Append("{\n");
      if(PrizeSprite != null)
      {
        json.Append("\"Prize\":\"" + PrizeSprite.name + "\"");
      }      
      json.Append("\n}");

      return json.ToString();
    }
  }
}
