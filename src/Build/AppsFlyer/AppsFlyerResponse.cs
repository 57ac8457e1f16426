/*
 * Serializes a user ID and an optional IDFA and ADID into a small JSON object, then logs the text
 * and returns it.
 */
using System;
using UnityEngine;

[System.Serializable]
public class AppsFlyerResponse
{
    public string UserID;
    public string IDFA;
    public string ADID;

    public AppsFlyerResponse()
    {
        
    }

    public AppsFlyerResponse(string userID, string idfa = null, string adid = null)
    {
        UserID = userID;
        IDFA = idfa;
        ADID = adid;
    }

    public string ToJson()
    {
        string json = "{";
        json += "\"customer_user_id\":\"" + UserID + "\"";

        // The IDFA and ADID keys appear only when set, so with only UserID "u1" the result is
        // {"customer_user_id":"u1"}.
        if (!string.IsNullOrEmpty(IDFA))
            json += ",\"idfa\":\"" + IDFA + "\"";

        if (!string.IsNullOrEmpty(ADID))
            json += ",\"adid\":\"" + ADID + "\"";

        json += "}";

        Logger.Log("Json to pass -- " + json, (int)Logger.eType.Info, LogTag.Default);

        return json;
    }
}
