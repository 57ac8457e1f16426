/*
 * Holds the login session returned by the server: CSRF token, session ID, account name and server
 * time. ConvertFromString fills it from the raw JSON reply and also pushes the A/B tag into
 * Game.Instance.ABTag. The two cookie helpers then wrap the stored token and session ID for HTTP
 * requests. Clear resets the session strings but leaves TimeTicks and server_time as they were.
 */
using System;
using System.Collections.Generic;
using System.Net;
using Pathfinding.Serialization.JsonFx;
using UnityEngine;

[System.Serializable]
public class LoginResponse
{
    public string Csrftoken;
    public string SessionID;
    public string DeviceID;
    public int TimeTicks;
    /// <summary>
    /// Starts at DateTime's default value of year 1 and changes only when a parsed reply carries
    /// "timestamp".
    /// </summary>
    public DateTime server_time = new DateTime();
    public string Tag;

    public LoginResponse()
    {
        Csrftoken = null;
        SessionID = null;
        DeviceID = null;
        Tag = string.Empty;
    }

    public LoginResponse(string csrf, string session, string deviceID)
    {
        Csrftoken = csrf;
        SessionID = session;
        DeviceID = deviceID;
        Tag = string.Empty;
    }

    public void Clear()
    {
        Csrftoken = null;
        SessionID = null;
        DeviceID = null;
        Tag = string.Empty;
    }

    public Cookie GetCookieCSRF()
    {
        return new Cookie("csrftoken", Csrftoken);
    }

    public Cookie GetCookieSession()
    {
        return new Cookie("sessionid", SessionID);
    }

    public void ConvertFromString(string i_details)
    {
        Logger.Log("RAW LOGIN RESPONSE received, length: " + (i_details == null ? 0 : i_details.Length), (int)Logger.eType.Important, LogTag.Server);

        // These fields are cleared before parsing, so a parse that throws part way leaves them
        // null rather than still holding the previous session.
        Csrftoken = null;
        SessionID = null;
        DeviceID = null;
        TimeTicks = 0;

       var parsedDocument= JsonReader.Deserialize<Dictionary<string, object>>(i_details);

        Logger.Log("Deserialosed Login Data", (int)Logger.eType.Info, LogTag.Default);

        // The tag is used only if the key exists and A/B testing is not excluded. Otherwise the
        // game's tag is set to empty, while this object's Tag keeps whatever it held before.
        if (parsedDocument.ContainsKey("tag") && !Globals.ABTestExclude)
        {
            Tag = (string)parsedDocument["tag"];
            if (Tag == null)
                Tag = string.Empty;

            Game.Instance.ABTag = Tag;
        }
        else
        {
            Game.Instance.ABTag = string.Empty;
        }

        Logger.Log("Parsed AB Tag", (int)Logger.eType.Trivial, LogTag.Default);

        // These three keys must be present, because indexing a missing key throws
        // KeyNotFoundException. The reply's "username" is stored as DeviceID.
        Csrftoken = (string)parsedDocument["csrftoken"];
        Logger.Log("Parsed token", (int)Logger.eType.Info, LogTag.Default);
        SessionID = (string)parsedDocument["sessionid"];
        Logger.Log("Parsed session id", (int)Logger.eType.Info, LogTag.Default);
        DeviceID = (string)parsedDocument["username"];
        Logger.Log("Parsed username: " + DeviceID, (int)Logger.eType.Info, LogTag.Default);
        // The timestamp is optional. When present it is unboxed as int and passed to
        // Utils.UnixTime to set server_time; when absent, TimeTicks stays 0 and server_time is
        // untouched.
        TimeTicks = parsedDocument.ContainsKey("timestamp") ? (int)parsedDocument["timestamp"] : 0;
        Logger.Log("Parsed timestamp: " + TimeTicks, (int)Logger.eType.Trivial, LogTag.Default);

        if (parsedDocument.ContainsKey("timestamp"))
        {
            server_time = Utils.UnixTime(TimeTicks);
        }

        Logger.Log("Converted Values: ACCOUNTID: " + DeviceID + "\nTIMETICKS: " + TimeTicks, (int)Logger.eType.Info, LogTag.Server);
    }

    public override string ToString()
    {
        return string.Format("CSRFTOKEN: {0}\nSESSIONID: {1}\nACCOUNTID: {2}\nTIMETICKS: {3}", Csrftoken, SessionID, DeviceID, TimeTicks);
    }
}
