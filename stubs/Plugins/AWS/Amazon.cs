// Stands in for the AWS SDK for Unity core (namespace Amazon): the main-thread initializer, AWSConfigs and RegionEndpoint.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Amazon
{
	// The SDK's hook into the engine: service callbacks queued by the clients run here, on the main thread, in Update.
	public class UnityInitializer : MonoBehaviour
	{
		static UnityInitializer sInstance;
		static readonly Queue<Action> sPending = new Queue<Action>();

		public static void AttachToGameObject(GameObject gameObject)
		{
			if (sInstance != null)
				return;
			sInstance = gameObject.AddComponent<UnityInitializer>();
			UnityEngine.Object.DontDestroyOnLoad(gameObject);
		}

		// Runs on the next frame once attached (as the SDK does); before any attach, runs at once.
		internal static void RunOnMainThread(Action callback)
		{
			if (sInstance == null)
				callback();
			else
				sPending.Enqueue(callback);
		}

		void Update()
		{
			int count = sPending.Count;
			for (int i = 0; i < count; i++)
				sPending.Dequeue()();
		}

		void OnDestroy()
		{
			if (sInstance == this)
				sInstance = null;
		}
	}

	public static class AWSConfigs
	{
		public enum HttpClientOption
		{
			UnityWWW,
			UnityWebRequest
		}

		public static HttpClientOption HttpClient = HttpClientOption.UnityWWW;
	}

	public class RegionEndpoint
	{
		static readonly Dictionary<string, RegionEndpoint> sAll = new Dictionary<string, RegionEndpoint>();

		public static readonly RegionEndpoint USEast1 = new RegionEndpoint("us-east-1", "US East (Virginia)");
		public static readonly RegionEndpoint USWest1 = new RegionEndpoint("us-west-1", "US West (N. California)");
		public static readonly RegionEndpoint USWest2 = new RegionEndpoint("us-west-2", "US West (Oregon)");

		public string SystemName { get; private set; }
		public string DisplayName { get; private set; }

		RegionEndpoint(string systemName, string displayName)
		{
			SystemName = systemName;
			DisplayName = displayName;
			sAll[systemName] = this;
		}

		public static RegionEndpoint GetBySystemName(string systemName)
		{
			RegionEndpoint region;
			if (!sAll.TryGetValue(systemName, out region))
				region = new RegionEndpoint(systemName, "Unknown");
			return region;
		}

		public override string ToString()
		{
			return DisplayName + " (" + SystemName + ")";
		}
	}
}
