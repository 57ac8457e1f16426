/*
 * Requests a leaderboard range and reads the reply. Start and End are rendered either as a query
 * string by ToREST or as a JSON body by ToJson, and an End of -1 means no end is sent.
 * ConvertFromString turns the reply into named lists of Leader entries.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Pathfinding.Serialization.JsonFx;
using REST;

[System.Serializable]
public class LeaderBoardResponse
{
    public Dictionary<string, List<Leaderboard.Leader>> LeaderBoards;

    public int Start;
    public int End;

    public LeaderBoardResponse(int i_start, int i_end)
    {
        Start = i_start;
        End = i_end;
    }

    public string ToREST()
    {
       // Start 0 with End 10 gives "?start=0&end=10", and End -1 gives "?start=0".
       string rest = "?";
       rest += "start=" + Start;

       if(End != -1)
           rest += "&end=" + End;

       return rest;
    }

    public string ToJson()
    {
        string json = "{";
        json += "\"start\":" + Start;
        if(End != -1)
            json += ",\"end\":" + End;

        json += "}";

        Logger.Log("Json to pass -- " + json, (int)Logger.eType.Info, LogTag.Default);

        return json;
    }

    public void ConvertFromString(string i_details)
    {
        // A new dictionary is made on every call, so boards from an earlier reply are dropped.
        LeaderBoards = new Dictionary<string, List<Leaderboard.Leader>>();

       var parsedDocument= JsonReader.Deserialize<Dictionary<string, object>>(i_details);

        foreach(KeyValuePair<string, object> kvp in parsedDocument)
        {
            List<Leaderboard.Leader> boards = new List<Leaderboard.Leader>();

            // Every top-level value must be an array of objects, each holding an int score and a
            // string fbid; a missing key throws KeyNotFoundException.
            foreach (Dictionary<string, object> leaders in (object[])kvp.Value)
            {
                int score = (int)leaders["score"];
                string fbid = (string)leaders["fbid"];

                boards.Add(new Leaderboard.Leader(score, fbid));
            }

            LeaderBoards.Add(kvp.Key, boards);
        }

        Logger.Log("Converted from string.  Count: " + LeaderBoards.Count, (int)Logger.eType.Info, LogTag.Server);
    }
}
