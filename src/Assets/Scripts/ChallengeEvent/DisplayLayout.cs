/*
 * Holds a display's three colors and an optional sprite. It reads them from JSON text or from an
 * already-deserialized dictionary, and writes them back as JSON text. Both readers use the keys
 * that ToJson writes, so its output can be read back. The sprite is stored as its asset name and
 * is looked up again through ChallengeManager.GetAsset when read.
 */
using Pathfinding.Serialization.JsonFx;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace ChallengeEvent
{
  public class DisplayLayout
  {
    public Sprite MainSprite;
    public Color MainColor;    
    public Color TextColor;
    public Color BannerColor;

    /// <summary>
    /// These defaults remain only when a reader returns early because its input is not a JSON
    /// object.
    /// </summary>
    public DisplayLayout()
    {
      MainColor = Color.gray;
      TextColor = Color.white;
      BannerColor = Color.black;
    }

    /// <summary>
    /// The three color keys are read with the dictionary indexer, so a missing key throws
    /// KeyNotFoundException. Only MainSprite may be absent.
    /// </summary>
    public static DisplayLayout ParseJson(string json)
    {
      DisplayLayout layout = new DisplayLayout();

      Dictionary<string, object> JsonData = JsonReader.Deserialize<Dictionary<string, object>>(json);
      if(JsonData == null)
      {
        Debug.LogError("[DisplayLayout]: Unable to parse json: " + json);
        return layout;
      }

      // TryParseHtmlString accepts the '#'-prefixed hex that ToJson writes. Its out argument is
      // assigned even when it returns false, so a bad color does not keep the constructor default.
      if (!ColorUtility.TryParseHtmlString(JsonData["MainColor"] as string, out layout.MainColor))
        Debug.LogWarning("[DisplayLayout]: Unable to parse color");
      if (!ColorUtility.TryParseHtmlString(JsonData["TextColor"] as string, out layout.TextColor))
        Debug.LogWarning("[DisplayLayout]: Unable to parse color");
      if (!ColorUtility.TryParseHtmlString(JsonData["BannerColor"] as string, out layout.BannerColor))
        Debug.LogWarning("[DisplayLayout]: Unable to parse color");
      if (JsonData.ContainsKey("MainSprite"))
      {
        string imageName = JsonData["MainSprite"] as string;
        layout.MainSprite = ChallengeManager.GetAsset<Sprite>(imageName);
      }      
     
      return layout;
    }

    /// <summary>
    /// Takes a value the deserializer has already produced, such as a nested object. Anything that
    /// is not a string-keyed dictionary is logged and yields the defaults.
    /// </summary>
    public static DisplayLayout ParseJsonObject(object json)
    {
      DisplayLayout layout = new DisplayLayout();

      Dictionary<string, object> JsonData = json as Dictionary<string, object>;
      if(JsonData == null)
      {
        Debug.LogError("[DisplayLayout]: Unable to parse json object");
        return layout;
      }

      layout.MainColor = Utils.HexToColor(JsonData["MainColor"] as string);
      layout.TextColor = Utils.HexToColor(JsonData["TextColor"] as string);
      layout.BannerColor = Utils.HexToColor(JsonData["BannerColor"] as string);
      
      if(JsonData.ContainsKey("MainSprite"))
      {
        string imageName = JsonData["MainSprite"] as string;
        layout.MainSprite = ChallengeManager.GetAsset<Sprite>(imageName);
      }

      return layout;
    }

    /// <summary>
    /// Each color becomes '#' plus eight RGBA hex digits; for example, Color.white gives
    /// "#FFFFFFFF". BannerColor has no trailing comma because the optional sprite entry adds its
    /// own leading comma.
    /// </summary>
    public string ToJson()
    {
      StringBuilder json = new StringBuilder();

      json.Append("{\n");
      json.Append("\t\"MainColor\":\"#" + ColorUtility.ToHtmlStringRGBA(MainColor) + "\",\n");
      json.Append("\t\"TextColor\":\"#" + ColorUtility.ToHtmlStringRGBA(TextColor) + "\",\n");
      json.Append("\t\"BannerColor\":\"#" + ColorUtility.ToHtmlStringRGBA(BannerColor) + "\"");

      if(MainSprite != null)
      {
        json.Append(",\n\t\"MainSprite\":\"" + MainSprite.name + "\"");
      }

      json.Append("\n}");

      return json.ToString();
    }
  }
}
