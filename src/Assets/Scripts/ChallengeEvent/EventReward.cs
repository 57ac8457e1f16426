/*
 * Pairs an RCRID item with an amount and reads and writes it as a small JSON object. The item is
 * stored by its enum name, and the amount is stored as a quoted number. EventTier parses each
 * element of its "Rewards" array with ParseJsonObject and joins ToJson output back into that
 * array.
 */
using Pathfinding.Serialization.JsonFx;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace ChallengeEvent
{
  public class EventReward
  {
    public RCRID Item;
    public int Amount;

    public EventReward() { }

    public EventReward(RCRID item, int amount)
    {
      Item = item;
      Amount = amount;
    }

    /// <summary>
    /// Each value must be a string. A non-string "Amount" throws InvalidCastException, and a
    /// missing key throws KeyNotFoundException.
    /// </summary>
    public static EventReward ParseJson(string json)
    {
      EventReward reward = new EventReward();
      
      Dictionary<string, object> JsonData = JsonReader.Deserialize<Dictionary<string, object>>(json);
      if(JsonData == null)
      {
        Debug.LogError("[EventReward]: Failed to parse json: " + json);
        return reward;
      }

      string itemName = JsonData["Item"] as string;
      // Compares the name with the names of enum values 0 through 40, which is 41 candidates. The
      // first match wins. A name that matches none, including null, leaves Item at (RCRID)0.
      for(int i = 0; i <= 40; i++)
      {
        if(itemName == ((RCRID)i).ToString())
        {
          reward.Item = (RCRID)i;
          break;
        }
      }

      reward.Amount = int.Parse((string)JsonData["Amount"]);

      return reward;
    }

    /// <summary>
    /// The same parsing applied to one element of a tier's "Rewards" array. A non-dictionary
    /// element is logged and gives a reward with Item (RCRID)0 and Amount 0.
    /// </summary>
    public static EventReward ParseJsonObject(object json)
    {
      EventReward reward = new EventReward();
      
      Dictionary<string, object> JsonData = json as Dictionary<string, object>;
      if(JsonData == null)
      {
        Debug.LogError("[EventReward]: Failed to parse json object");
        return reward;
      }

      string itemName = JsonData["Item"] as string;
      for(int i = 0; i <= 40; i++)
      {
        if(itemName == ((RCRID)i).ToString())
        {
          reward.Item = (RCRID)i;
          break;
        }
      }

      reward.Amount = int.Parse((string)JsonData["Amount"]);
      return reward;  
    }

    public string ToJson()
    {
      StringBuilder json = new StringBuilder();
      json.Append("\t{\n");
      // Writes the enum name, which the readers' loop matches back to a value.
      json.Append("\t\t\"Item\":\"" + Item.ToString() + "\",\n");
      json.Append("\t\t\"Amount\":\"" + Amount.ToString() + "\"");
      json.Append("\n\t}");

      return json.ToString();
    }
  }
}
