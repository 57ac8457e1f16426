// Stands in for the Google Play Games plugin's PlayGamesPlatform on a device with no Play Games account signed in: achievement steps are logged and answered unsent.
using System;
using UnityEngine;

namespace GooglePlayGames
{
	public class PlayGamesPlatform
	{
		static PlayGamesPlatform sInstance;

		public static PlayGamesPlatform Instance
		{
			get { return sInstance ?? (sInstance = new PlayGamesPlatform()); }
		}

		public void IncrementAchievement(string achievementID, int steps, Action<bool> callback)
		{
			Debug.Log("[PlayGames] IncrementAchievement " + achievementID + " +" + steps + ": no user signed in");
			if (callback != null)
				callback(false);
		}
	}
}
