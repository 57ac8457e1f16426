// Stands in for the legacy AppsFlyer Unity SDK (static AppsFlyer, before v6) on a device with no network: it logs what the game tracks.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class AppsFlyer
{
	// What the SDK reports for an install that came from no campaign.
	internal const string OrganicConversionData = "{\"af_status\":\"Organic\",\"af_message\":\"organic install\",\"is_first_launch\":true}";

	internal static string CallbackObjectName { get; private set; }

	public static void setAppsFlyerKey(string key)
	{
		Debug.Log("[AppsFlyer] setAppsFlyerKey " + key);
	}

	public static void setIsDebug(bool shouldEnable)
	{
		Debug.Log("[AppsFlyer] setIsDebug " + shouldEnable);
	}

	public static void setIsSandbox(bool isSandbox)
	{
		Debug.Log("[AppsFlyer] setIsSandbox " + isSandbox);
	}

	public static void setCustomerUserID(string customerUserID)
	{
		Debug.Log("[AppsFlyer] setCustomerUserID " + customerUserID);
	}

	// The conversion data goes to the callbacks object named here once it is running (AppsFlyerTrackerCallbacks.Start).
	public static void init(string devKey, string callbackObject)
	{
		CallbackObjectName = callbackObject;
		Debug.Log("[AppsFlyer] init " + devKey + " callbacks to '" + callbackObject + "'");
	}

	public static void trackEvent(string eventName, string eventValue)
	{
		// Only logs; the real SDK sends the event to AppsFlyer.
		Debug.Log("[AppsFlyer] trackEvent " + eventName + " = " + eventValue);
	}

	public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
	{
		StringBuilder sb = new StringBuilder("[AppsFlyer] trackRichEvent ").Append(eventName).Append(" {");
		if (eventValues != null)
			foreach (KeyValuePair<string, string> kvp in eventValues)
				sb.Append(kvp.Key).Append('=').Append(kvp.Value).Append(';');
		Debug.Log(sb.Append('}').ToString());
	}
}
