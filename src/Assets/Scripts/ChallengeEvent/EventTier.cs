/*
 * Holds one tier of an event: a board name, a list of levels, a list of rewards and an optional
 * TierLayout. ParseJson and ParseJsonObject read the board and then pass each nested object or
 * array element to TierLayout, EventLevel and EventReward. ToJson builds one JSON object by
 * embedding those classes' ToJson output under the same keys, so a written tier can be read back.
 * AddLevel, RemoveLevel, AddReward and RemoveReward grow or shrink the arrays by one entry,
 * keeping them exactly as long as their contents.
 */
using Pathfinding.Serialization.JsonFx;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace ChallengeEvent
{
  public class EventTier
  {
    public string Board;
    public EventLevel[] Levels;
    public EventReward[] Rewards;
    public TierLayout Layout;

    /// <summary>
    /// "GrassEnvironment" remains only when a reader returns early. Otherwise ParseJson replaces
    /// Board from the "Board" key.
    /// </summary>
    public EventTier()
    {
      Board = "GrassEnvironment";
    }

    /// <summary>
    /// Layout is left null here, so ToJson omits the "Layout" key for a tier built this way.
    /// </summary>
    public EventTier(string board, EventLevel[] levels, EventReward[] rewards)
    {
      this.Board = board;
      this.Levels = levels;
      this.Rewards = rewards;
    }

    /// <summary>
    /// "Board" must be present, or the indexer throws KeyNotFoundException; a non-string value
    /// makes Board null through the as-cast. Layout, Levels and Rewards are optional and stay null
    /// when their key is absent.
    /// </summary>
    public static EventTier ParseJson(string json)
    {
      EventTier tier = new EventTier();
      
      Dictionary<string, object> JsonData = JsonReader.Deserialize<Dictionary<string, object>>(json);
      if(JsonData == null)
      {
        Debug.LogError("[EventLevel]: Unable to parse json: " + json);
        return tier;
      }
      
      tier.Board = JsonData["Board"] as string;
      if(JsonData.ContainsKey("Layout"))
      {
        tier.Layout = TierLayout.ParseJsonObject(JsonData["Layout"]);
      }
      if(JsonData.ContainsKey("Levels"))
      {
        // The value must deserialize to an object array. Any other type makes the as-cast give
        // null, and reading Length then throws NullReferenceException. An empty JSON array gives
        // an empty Levels array, not null.
        object[] arrayLevel = JsonData["Levels"] as object[];
        tier.Levels = new EventLevel[arrayLevel.Length];
        for(int i = 0; i < arrayLevel.Length; i++)
        {
          tier.Levels[i] = EventLevel.ParseJsonObject(arrayLevel[i]);
        }
      }
      if(JsonData.ContainsKey("Rewards"))
      {
        object[] arrayReward = JsonData["Rewards"] as object[];
        tier.Rewards = new EventReward[arrayReward.Length];
        for (int i = 0; i < arrayReward.Length; i++)
        {
          tier.Rewards[i] = EventReward.ParseJsonObject(arrayReward[i]);
        }
      }      

      return tier;
    }

    /// <summary>
    /// The same reading as ParseJson, applied to a tier that the deserializer has already built as
    /// a dictionary, such as an element of an array of tiers.
    /// </summary>
    public static EventTier ParseJsonObject(object json)
    {
      EventTier tier = new EventTier();
      
      Dictionary<string, object> JsonData = json as Dictionary<string, object>;
      if(JsonData == null)
      {
        Debug.LogError("[EventLevel]: Unable to parse json object");
        return tier;
      }
      
      tier.Board = JsonData["Board"] as string;
      if (JsonData.ContainsKey("Layout"))
      {
        tier.Layout = TierLayout.ParseJsonObject(JsonData["Layout"]);
      }
      if(JsonData.ContainsKey("Levels"))
      {
        object[] arrayLevel = JsonData["Levels"] as object[];
        tier.Levels = new EventLevel[arrayLevel.Length];
        for(int i = 0; i < arrayLevel.Length; i++)
        {
          tier.Levels[i] = EventLevel.ParseJsonObject(arrayLevel[i]);
        }
      }
      if(JsonData.ContainsKey("Rewards"))
      {
        object[] arrayReward = JsonData["Rewards"] as object[];
        tier.Rewards = new EventReward[arrayReward.Length];
        for (int i = 0; i < arrayReward.Length; i++)
        {
          tier.Rewards[i] = EventReward.ParseJsonObject(arrayReward[i]);
        }
      }      

      return tier;
    }

    /// <summary>
    /// Treats a missing array as zero entries, so callers can loop without checking for null.
    /// </summary>
    public int LevelCount
    {
      get
      {
        if (Levels == null)
          return 0;
        else
          return Levels.Length;
      }
    }

    public int RewardCount
    {
      get
      {
        if (Rewards == null)
          return 0;
        else
          return Rewards.Length;
      }
    }

    /// <summary>
    /// Arrays have a fixed size, so each call allocates an array one longer, copies the existing
    /// levels and puts a default EventLevel in the new last slot. For example, three levels become
    /// four, and the first three are the same objects.
    /// </summary>
    public void AddLevel()
    {
      if(Levels == null)
      {
        Levels = new EventLevel[] { new EventLevel() };
      }
      else
      {
        EventLevel[] newLevels = new EventLevel[Levels.Length + 1];
        Levels.CopyTo(newLevels, 0);
        newLevels[Levels.Length] = new EventLevel();
        Levels = newLevels;
      }
    }

    /// <summary>
    /// Always removes the last level, copying the rest into a shorter array. Called on a null or
    /// empty array, it does nothing. Removing the only level leaves an empty array rather than
    /// null, so ToJson still writes an empty "Levels" array.
    /// </summary>
    public void RemoveLevel()
    {
      if (Levels == null || Levels.Length == 0)
        return;

      EventLevel[] newLevels = new EventLevel[Levels.Length - 1];
      for(int i = 0; i < (Levels.Length - 1); i++)
      {
        newLevels[i] = Levels[i];
      }

      Levels = newLevels;
    }

    /// <summary>
    /// Same growth as AddLevel: copy into an array one longer and add a default EventReward at the
    /// end.
    /// </summary>
    public void AddReward()
    {
      if (Rewards == null)
      {
        Rewards = new EventReward[] { new EventReward() };
      }
      else
      {
        EventReward[] newRewards = new EventReward[Rewards.Length + 1];
        Rewards.CopyTo(newRewards, 0);
        newRewards[Rewards.Length] = new EventReward();
        Rewards = newRewards;
      }
    }

    /// <summary>
    /// Same rule as RemoveLevel: drops the last reward and does nothing when there are none.
    /// </summary>
    public void RemoveReward()
    {
      if (Rewards == null || Rewards.Length == 0)
        return;

      EventReward[] newRewards = new EventReward[Rewards.Length - 1];
      for (int i = 0; i < (Rewards.Length - 1); i++)
      {
        newRewards[i] = Rewards[i];
      }

      Rewards = newRewards;
    }

    /// <summary>
    /// Board is written first without a trailing comma, and each optional section adds its own
    /// leading comma. Within an array, ",\n" is written only before elements after the first. For
    /// example, two levels give the text of level 0, then ",\n", then level 1.
    /// </summary>
    public string ToJson()
    {
      StringBuilder json = new StringBuilder();
      json.Append("\t{\n");
      json.Append("\t\t\"Board\":\"" + Board + "\"" );

      if (Layout != null)
      {
        json.Append(",\n\t\"Layout\":" + Layout.ToJson());
      }

      if (Levels != null)
      {
        json.Append(",\n\t\"Levels\":[\n");
        for (int i = 0; i < Levels.Length; i++)
        {
          if (i == 0)
            json.Append(Levels[i].ToJson());
          else
            json.Append(",\n" + Levels[i].ToJson());
        }
        json.Append("\n]");
      }

      if(Rewards != null)
      {
        json.Append(",\n\t\"Rewards\":[\n");
        for(int i = 0; i < Rewards.Length; i++)
        {
          if(i == 0)
            json.Append(Rewards[i].ToJson());
          else
            json.Append(",\n" + Rewards[i].ToJson());
        }
        json.Append("\n\t]");
      }
      json.Append("\n\t}");

      return json.ToString();
    }
  }
}
