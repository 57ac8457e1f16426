// Stands in for the AppsFlyer Unity SDK's AppsFlyerTrackerCallbacks component: receives the SDK's attribution answers and logs them.
using UnityEngine;

public class AppsFlyerTrackerCallbacks : MonoBehaviour
{
	void Start()
	{
		if (AppsFlyer.CallbackObjectName == gameObject.name)
			didReceiveConversionData(AppsFlyer.OrganicConversionData);
	}

	public void didReceiveConversionData(string conversionData)
	{
		Debug.Log("[AppsFlyer] conversion data: " + conversionData);
	}

	public void didReceiveConversionDataWithError(string error)
	{
		Debug.Log("[AppsFlyer] conversion data error: " + error);
	}

	public void onAppOpenAttribution(string validateResult)
	{
		Debug.Log("[AppsFlyer] app open attribution: " + validateResult);
	}

	public void onAppOpenAttributionFailure(string error)
	{
		Debug.Log("[AppsFlyer] app open attribution failure: " + error);
	}
}
