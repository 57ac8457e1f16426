/*
 * Holds a profile as sent by the server: level scores, pack values, gems, a string list per key
 * for friends_max_levels, and a blob string. ConvertFromString rebuilds the dictionaries from a
 * raw JSON reply, marks the object non-empty, and writes the server's login time into Globals when
 * one is given. ToJason goes the other way and sends only level scores, packs and blob. New and
 * Clear both reset to an empty profile, but New swaps in fresh dictionaries while Clear empties
 * the existing ones in place, which matters to anyone holding a reference to them.
 */
using System;
using System.Collections.Generic;
using REST;
using UnityEngine;

[System.Serializable]
public class ProfileResponse
{
    #region enums
    /// <summary>
    /// Names which part of the profile a save carries; ServerManager.DirtyPUTType picks FULL,
    /// LEVEL, PACKS or NONE from its pending changes.
    /// </summary>
    public enum eInclude
    {
        NONE,
        FULL,
        LEVEL,
        PACKS,
        RETENTION
    }
    #endregion

    #region vars
    public Dictionary<string, int> level_scores;
    public Dictionary<string, int> packs;
    public int gems;
    public Dictionary<string, List<string>> friends_max_levels;
    public string blob;

    public DateTime server_time = new DateTime();

    /// <summary>
    /// Empty is true until ConvertFromString finishes, and New and Clear set it back to true.
    /// </summary>
    public bool Empty = true;

    #endregion

    #region ctors
    /// <summary>
    /// Ends with three empty dictionaries and zero gems, with Empty left true.
    /// </summary>
    public ProfileResponse() 
    {
        level_scores = null;
        packs = null;
        friends_max_levels = null;
        gems = 0;

        level_scores = new Dictionary<string, int>();
        packs = new Dictionary<string, int>();
        friends_max_levels = new Dictionary<string, List<string>>();
    }

    /// <summary>
    /// Stores the caller's dictionaries by reference, so later changes on either side are shared.
    /// Null arguments stay null, which ServerManager.HasProfileDetails reports as no profile.
    /// </summary>
    public ProfileResponse(Dictionary<string, int> l_scores, Dictionary<string, int> i_packs, Dictionary<string, List<string>> i_friends, int i_gems) 
    {
        level_scores = l_scores;
        packs = i_packs;
        friends_max_levels = i_friends;
        gems = i_gems;
    }
    #endregion

    #region mutator
    public void New()
    {
        level_scores = new Dictionary<string, int>();
        packs = new Dictionary<string, int>();
        friends_max_levels = new Dictionary<string, List<string>>();
        gems = 0;
        blob = null;
        Empty = true;
    }

    public void Clear()
    {
        // Null dictionaries are skipped and stay null, unlike New, which always allocates fresh
        // ones.
        if(level_scores != null)
            level_scores.Clear();

        if(packs != null)
            packs.Clear();

        if(friends_max_levels != null)
            friends_max_levels.Clear();

        gems = 0;
        blob = null;
        Empty = true;
    }
    #endregion

    #region interface
    public void ConvertFromString(string i_details)
    {
        // Fresh dictionaries are made before parsing, so a reply missing a section leaves that
        // section empty rather than stale. Gems, by contrast, keep their old value if the key is
        // missing.
        level_scores = new Dictionary<string, int>();
        packs = new Dictionary<string, int>();
        friends_max_levels = new Dictionary<string, List<string>>();

        Logger.Log("RAW GET DATA RESPONSE: " + i_details, (int)Logger.eType.Important, LogTag.Server);

       var parsedDocument= Pathfinding.Serialization.JsonFx.JsonReader.Deserialize<Dictionary<string, object>>( i_details);

        if (parsedDocument.ContainsKey("gems"))
        {
            gems = (int)parsedDocument["gems"];
        }

        if (parsedDocument.ContainsKey("timestamp"))
        {
            server_time = Utils.UnixTime((int)parsedDocument["timestamp"]);
        }

        //----------------------------level scores-------------------------------------
        if (parsedDocument.ContainsKey("level_scores") && ! (parsedDocument["level_scores"] is string))
        {
            // A string in place of an object is skipped and leaves the section empty. Each score
            // is unboxed as int, so a value boxed as any other type throws InvalidCastException.
            Dictionary<string, object> levelScores = (Dictionary<string, object>)parsedDocument["level_scores"];
            foreach (KeyValuePair<string, object> score in levelScores)
            {
                level_scores.Add(score.Key, (int)score.Value);
            }
        }

        //----------------------------packs-------------------------------------
        if (parsedDocument.ContainsKey("packs") && ! (parsedDocument["packs"] is string))
        {
            Dictionary<string, object> pack = ((Dictionary<string, object>)parsedDocument["packs"]);
            foreach (KeyValuePair<string, object> kvp in pack)
            {
                packs.Add(kvp.Key, (int)kvp.Value);
            }
        }

        //----------------------------friends_max_levels-------------------------------------
        if (parsedDocument.ContainsKey("friends_max_levels"))
        {
            // Each value must be a JSON array of strings; for example, {"7":["a","b"]} yields key
            // "7" with the list a, b.
            Dictionary<string, object> friend = (Dictionary<string, object>)parsedDocument["friends_max_levels"];

            foreach (KeyValuePair<string, object> kvp in friend)
            {
                List<string> list = new List<string>();

                IList<object> values = (IList<object>)kvp.Value;

                for (int i = 0; i < values.Count; ++ i)
                {
                    list.Add((string)values[i]);
                }

                friends_max_levels.Add(kvp.Key, list);
            }
        }

        //----------------------------server time-------------------------------------
        if (parsedDocument.ContainsKey("time"))
        {
            // The value is read as .NET ticks (100-nanosecond units since year 1), not Unix time,
            // must arrive boxed as long, and is stored in Globals as UTC.
            long serverTime = (long)parsedDocument["time"];
            Globals.ServerLoginTime = new DateTime(serverTime, DateTimeKind.Utc);
        }

        // This is set only after every section has parsed, so an exception above leaves Empty
        // unchanged.
        Empty = false;
        Logger.Log("---- Converted To Profile ----\n" + ToString(), (int)Logger.eType.Info, LogTag.Server);
    }

    public string ToJason()
    {
        // The flag records whether a field has been written, so a comma precedes every later field
        // but never the first. With only blob "x" set the result is {"blob":"x"}, and with nothing
        // set it is {}. Gems and friends_max_levels are never sent.
        bool flag = false;
        string json = "{";

        if (level_scores != null && level_scores.Count > 0)
        {
            json += Restful.JsonDictionary<string, int>("\"level_scores\"", level_scores);
            flag = true;
        }


        if (packs != null && packs.Count > 0)
        {
            if (flag)
                json += ",";

            json += Restful.JsonDictionary<string, int>("\"packs\"", packs);
            flag = true;
        }

        if (!string.IsNullOrEmpty(blob))
        {
            json += (flag ? "," : string.Empty) + "\"blob\":\"" + blob + "\"";
        }

        json += "}";

        Logger.Log("Json to pass -- " + json, (int)Logger.eType.Info, LogTag.Default);

        return json;
    }

    // Highest level order with a score (the server keeps its own records from 10300 up).
    public int MaxLevelComplete
    {
        get
        {
            int max = 0;
            if (level_scores != null)
            {
                foreach (KeyValuePair<string, int> kvp in level_scores)
                {
                    int level;
                    // Non-numeric keys, levels of 10300 and above, and zero scores are ignored.
                    // For example, "5"→100, "12"→0, "10301"→50 and "abc"→9 give 5, and an empty
                    // dictionary gives 0.
                    if (int.TryParse(kvp.Key, out level) && level < 10300 && kvp.Value > 0 && level > max)
                        max = level;
                }
            }
            return max;
        }
    }

    public override string ToString()
    {
        string output = "---- Levels Scores ----\n";

        if (level_scores != null)
        {
            foreach (KeyValuePair<string, int> kvp in level_scores)
            {
                output += kvp.Key + ":\t" + kvp.Value + "\n";
            }
        }

        string pack_data = "---- Pack Data ----\n";
        if (packs != null)
        {
            foreach (KeyValuePair<string, int> kvp in packs)
            {
                // Pack values are shown as LifeFocusType names by casting the int.
                pack_data += kvp.Key + ":\t" + (LifeFocusType)kvp.Value + "\n";
            }
        }

        string max_levels = "---- Max Levels With Friends ----\n";

        if (friends_max_levels != null)
        {
            foreach (KeyValuePair<string, List<string>> kvp in friends_max_levels)
            {
                max_levels += kvp.Key + ":\t";
                for (int i = 0; i < kvp.Value.Count; ++i)
                {
                    // Each list entry is followed by a comma, including the last one.
                    max_levels += kvp.Value[i] + ",";
                }

                max_levels += "\n";
            }
        }

        return string.Format("{0}{1}{2}Gems:{3}", output, pack_data, max_levels, gems);
    }
    #endregion
}
