using System;
using System.Text;
using System.Collections.Generic;

/// <summary>
/// The login answer's "friends_max_levels": for each level, the Facebook ids of friends whose furthest level it is.
/// </summary>
[Serializable]
public class FacebookFriendProgress
{
    public Dictionary<string, List<string>> friends_max_levels;

    public FacebookFriendProgress()
    {
        friends_max_levels = new Dictionary<string, List<string>>();
    }

    public override string ToString()
    {
        StringBuilder sb = new StringBuilder();
        foreach (KeyValuePair<string, List<string>> kvp in friends_max_levels)
        {
            sb.AppendLine(kvp.Key + ": " + string.Join(",", kvp.Value.ToArray()));
        }

        return sb.ToString();
    }
}
