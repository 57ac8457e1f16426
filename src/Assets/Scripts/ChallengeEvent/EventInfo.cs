/*
 * Describes one event: its name, the names of its data file, asset bundle, banner and pack, and
 * its open and close days. ParseJson reads JSON text and ParseJsonObject reads an
 * already-deserialized dictionary; both map the keys the same way and share ParseDateTime. ToJson
 * writes the same keys and day format back, so its output can be read again.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Pathfinding.Serialization.JsonFx;
using UnityEngine;
using System.Text;

namespace ChallengeEvent
{
  public class EventInfo
  {
    public string Name;
    public string JsonFile;
    public string AssetBundle;
    public string BannerFile;
    public string EventPack;
    public DateTime Open;
    public DateTime Close;

    public EventInfo() { }

    /// <summary>
    /// Every key is required and every value must be a string. A missing key throws
    /// KeyNotFoundException, and a value of another type throws InvalidCastException from the cast.
    /// </summary>
    public static EventInfo ParseJson(string json)
    {
      EventInfo info = new EventInfo();
      Dictionary<string, object> JsonData = JsonReader.Deserialize<Dictionary<string, object>>(json);

      if(JsonData == null)
      {
        Debug.LogError("[ChallengeEventInfo]: Json failed, returned null");
        return info;
      }

      info.Name = (string)JsonData["Name"];
      // The JSON keys "Json" and "Banner" fill JsonFile and BannerFile. ToJson writes the same
      // short keys.
      info.JsonFile = (string)JsonData["Json"];
      info.AssetBundle = (string)JsonData["AssetBundle"];
      info.BannerFile = (string)JsonData["Banner"];
      info.EventPack = (string)JsonData["EventPack"];
      info.Open = ParseDateTime((string)JsonData["Open"]);
      info.Close = ParseDateTime((string)JsonData["Close"]);

      return info;
    }

    /// <summary>
    /// The same mapping as ParseJson, applied to a dictionary the deserializer has already built.
    /// Any other input is logged and returns an empty EventInfo with default dates.
    /// </summary>
    public static EventInfo ParseJsonObject(object json)
    {
      EventInfo info = new EventInfo();      
      Dictionary<string, object> JsonData = json as Dictionary<string, object>;

      if(JsonData == null)
      {
        Debug.LogError("[ChallengeEventInfo]: Json failed, returned null");
        return info;
      }

      info.Name = (string)JsonData["Name"];
      info.JsonFile = (string)JsonData["Json"];
      info.AssetBundle = (string)JsonData["AssetBundle"];
      info.BannerFile = (string)JsonData["Banner"];
      info.EventPack = (string)JsonData["EventPack"];
      info.Open = ParseDateTime((string)JsonData["Open"]);
      info.Close = ParseDateTime((string)JsonData["Close"]);

      return info;
    }

    /// <summary>
    /// Splits on '/' and reads the parts as month, day and year, in that order. Any count of parts
    /// other than three is logged and gives new DateTime(), which is DateTime.MinValue. A
    /// non-numeric part throws FormatException, and an impossible month or day throws
    /// ArgumentOutOfRangeException.
    /// </summary>
    private static DateTime ParseDateTime(string toParse)
    {
      string[] splits = toParse.Split('/');
      if(splits.Length != 3)
      {
        Debug.LogError("[ChallengeEventInfo]: Failed to parse " + toParse + " to datetime");
        return new DateTime();
      }      

      int month = int.Parse(splits[0]);
      int day = int.Parse(splits[1]);
      int year = int.Parse(splits[2]);

      return new DateTime(year, month, day);
    }

    /// <summary>
    /// Dates use "M/d/yyyy" with the invariant culture, which is the month/day/year order
    /// ParseDateTime expects. The time of day is not written.
    /// </summary>
    public string ToJson()
    {
        StringBuilder json = new StringBuilder();

        json.Append("{\n");
        json.Append("\t\"Name\":\"" + Name + "\",\n");
        json.Append("\t\"Json\":\"" + JsonFile + "\",\n");
        json.Append("\t\"AssetBundle\":\"" + AssetBundle + "\",\n");
        json.Append("\t\"Banner\":\"" + BannerFile + "\",\n");
        json.Append("\t\"EventPack\":\"" + EventPack + "\",\n");
        json.Append("\t\"Open\":\"" + Open.ToString("M/d/yyyy", CultureInfo.InvariantCulture) + "\",\n");
        json.Append("\t\"Close\":\"" + Close.ToString("M/d/yyyy", CultureInfo.InvariantCulture) + "\"\n");
        json.Append("}");

        return json.ToString();
    }  
  }
}
