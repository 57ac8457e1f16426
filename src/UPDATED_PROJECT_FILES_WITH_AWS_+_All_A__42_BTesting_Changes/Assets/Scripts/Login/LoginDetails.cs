/*
 * Holds the data returned by a login, and reads session cookies and times from its raw fields each
 * time they are asked for. The constructor and Clear both leave gamefiles and profile non-null,
 * and the getters and reports read them without checks. SetFriendsProgress takes the
 * friends_max_levels object out of a raw response string and fills friends. That field is marked
 * NonSerialized and is kept out of serializers that honour the attribute. ToString and
 * StringSummary build multi-line text reports for logging.
 */
using System;
using System.Text;
using System.Net;
using System.Collections.Generic;

using Pathfinding.Serialization.JsonFx;


[Serializable]
public class LoginDetails
{
    public string username;
    public ProfileResponse profile;
    public int timestamp;
    public string sessionid;
    public string tag;
    public string csrftoken;
    public string account_type;
    public bool registering;
    /// <summary>
    /// Maps a game file name to a Unix timestamp; the manifest and redirect entries feed the
    /// change-time properties.
    /// </summary>
    public Dictionary<string, int> gamefiles;

    [NonSerialized]
    public FacebookFriendProgress friends;

    public LoginDetails()
    {
        gamefiles = new Dictionary<string, int>();
        profile = new ProfileResponse();
        profile.New();
    }

    #region - Helper Propeties
    /// <summary>
    /// A new Cookie is built on every read from the current field value.
    /// </summary>
    public Cookie CSRFToken
    {
        get
        {
            return new Cookie("csrftoken", csrftoken);
        }
    }

    public Cookie SessionId
    {
        get
        {
            return new Cookie("sessionid", sessionid);
        }
    }

    public DateTime TimeStamp
    {
        get
        {
            return Utils.UnixTime(timestamp);
        }
    }

    public DateTime ManifestChangeTime
    {
        get
        {
            // Checks ContainsKey first because the Dictionary indexer throws KeyNotFoundException
            // for a missing key.
            if (gamefiles.ContainsKey("manifest"))
            {
                return Utils.UnixTime(gamefiles["manifest"]);
            }

            // Manifest not part of login payload, return default
            return default(DateTime);
        }
    }

    public DateTime RedirectChangeTime
    {
        get
        {
            if (gamefiles.ContainsKey("redirect"))
            {
                return Utils.UnixTime(gamefiles["redirect"]);
            }

            // Redirect not part of login payload, return default
            return default(DateTime);
        }
    }

    public string Tag
    {
        get
        {
            // A null tag is reported as an empty string.
            if (tag == null)
                return string.Empty;
            return tag;
        }
    }

    public string AccountId
    {
        get
        {
            return username;
        }
    }
    #endregion

    /// <summary>
    /// Sets all the values back to basic defaults
    /// </summary>
    public void Clear()
    {
        // Replaces the dictionary rather than emptying it, so references taken earlier still hold
        // the old entries.
        gamefiles = new Dictionary<string, int>();
        profile.Clear();
        username = String.Empty;
        timestamp = 0;
        tag = String.Empty;
        csrftoken = String.Empty;
        sessionid = String.Empty;
        account_type = String.Empty;
        registering = false;
    }

    public void SetFriendsProgress( string fullDetails )
    {
        // friends is replaced before parsing, so earlier friend data is dropped even when nothing
        // is found or parsing fails.
        friends = new FacebookFriendProgress();

        // Plain text search: it takes the first '{' after the key and the first '}' after that, so
        // the friend object must hold no nested braces.
        int indexOfFrienMaxLevels = fullDetails.IndexOf("friends_max_levels");
        if (indexOfFrienMaxLevels > 0)
        {
            // Levels section found - i.e. there are friends
            int indexOfFirstBracket = fullDetails.IndexOf("{", indexOfFrienMaxLevels);
            int indexOfLastBracket = indexOfFirstBracket > 0 ? fullDetails.IndexOf("}", indexOfFirstBracket) : -1;
            // A gap of 1 or less means an empty "{}" and goes to the else branch. Substring keeps
            // both braces.
            if (indexOfFirstBracket > 0 && indexOfLastBracket > 0 && indexOfLastBracket - indexOfFirstBracket > 1)
            {
                try
                {
                    string jsonDetails = fullDetails.Substring(indexOfFirstBracket, (indexOfLastBracket - indexOfFirstBracket) + 1);
                    Logger.Log("Friend Data Found: " + jsonDetails, 1, LogTag.Default);

                    // Each value must be a JSON array of strings, or the casts throw and the catch
                    // logs, keeping entries already added. For example, {"7":["12","15"]} adds key
                    // 7 with the list 12, 15.
                    Dictionary<string, object> retVal = JsonReader.Deserialize<Dictionary<string, object>>(jsonDetails);
                    foreach (KeyValuePair<string, object> item in retVal)
                    {
                        List<string> maxLevels = new List<string>();
                        var lastValues = (IList<object>)item.Value;
                        for (int valueIndex = 0; valueIndex < lastValues.Count; valueIndex++)
                        {
                            maxLevels.Add((string)lastValues[valueIndex]);
                        }
                        friends.friends_max_levels.Add(item.Key, maxLevels);
                    }

                }
                catch (Exception e)
                {
                    Logger.Log("Exception Caught while Parsing Friend Progress Data: " + e.Message, 3, LogTag.Default);
                }

            }
            else
            {
                // No Opening Bracket Found - i.e. the keylist is empty

                Logger.Log("There was nothing in the friends data.", 1, LogTag.Default);
            }
        }
    }

    #region - Debug Helpers
    public override string ToString()
    {
        StringBuilder sb = new StringBuilder();

        sb.AppendLine("LOGIN DETAILS:");
        sb.AppendLine("Username: " + username);
        // The "u" format writes yyyy-MM-dd HH:mm:ssZ.
        sb.AppendLine("LoginTime: " + TimeStamp.ToString("u"));
        sb.AppendLine("Session ID: " + sessionid);

        // friends stays null until SetFriendsProgress runs.
        if (friends != null && friends.friends_max_levels.Count > 0)
        {
            sb.AppendLine("\nFACEBOOK FRIENDS LIST:");
            sb.AppendLine(friends.ToString());
        }
        else
        {
            sb.AppendLine("\nNo Facebook Friends:");
        }

        if (profile != null)
        {
            sb.AppendLine("\nPROFILE DETAILS:");
            sb.AppendLine(profile.ToJason());
        }
        else
        {
            sb.AppendLine("\nNo Account Profile:");
        }

        return sb.ToString();
    }

    /// <summary>
    /// A shorter, indented report that adds the tag, account type, registering flag and friend
    /// count, and prints nothing for a null profile.
    /// </summary>
    public string StringSummary()
    {
        StringBuilder sb = new StringBuilder();

        sb.AppendLine("    Username: " + username);
        sb.AppendLine("    AB Tag: " + Tag );
        sb.AppendLine("    Server Time: " + TimeStamp.ToString());
        sb.AppendLine("    Account Type: " + account_type);
        sb.AppendLine("    Registered New Account: " + (registering ? "true" : "false"));

        if (friends != null && friends.friends_max_levels.Count > 0)
        {
            sb.AppendLine("    Friends Count: " + friends.friends_max_levels.Count);
        }
        else
        {
            sb.AppendLine("    No Facebook Friends:");
        }

        if (profile != null)
        {
            sb.AppendLine("    Player has completed up to level: " + profile.MaxLevelComplete);
        }

        return sb.ToString();
    }

    #endregion
}
