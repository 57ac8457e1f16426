// Stands in for the Facebook SDK for Unity 7.x (Facebook.Unity.FB) on a device with no Facebook account signed in (or, with FACEBOOK_TEST_USER=<id>, that test user's session): it logs what the game sends.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Facebook.Unity
{
	public delegate void InitDelegate();

	public delegate void HideUnityDelegate(bool isUnityShown);

	public delegate void FacebookDelegate<T>(T result) where T : IResult;

	public static class FB
	{
		public static bool IsInitialized { get; private set; }

		// A Facebook test user signed in on this device (env FACEBOOK_TEST_USER = its user id): Init restores its session, login answers with its token.
		static readonly string TestUser = Environment.GetEnvironmentVariable("FACEBOOK_TEST_USER");

		static AccessToken TestUserToken(IEnumerable<string> permissions)
		{
			return new AccessToken("test-token-" + TestUser, TestUser, DateTime.UtcNow.AddDays(60), permissions ?? new[] { "public_profile" });
		}

		// Nobody signs in on this device: every login dialog is closed without an account.
		public static bool IsLoggedIn
		{
			get { return AccessToken.CurrentAccessToken != null; }
		}

		public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
		{
			IsInitialized = true;
			if (!string.IsNullOrEmpty(TestUser))
				AccessToken.CurrentAccessToken = TestUserToken(null);
			Debug.Log("[Facebook] Init app " + Settings.FacebookSettings.AppIds[Settings.FacebookSettings.SelectedAppIndex]);
			if (onInitComplete != null)
				onInitComplete();
		}

		public static void ActivateApp()
		{
			Debug.Log("[Facebook] ActivateApp");
		}

		public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
		{
			if (!string.IsNullOrEmpty(TestUser))
			{
				AccessToken.CurrentAccessToken = TestUserToken(permissions);
				Debug.Log("[Facebook] LogInWithReadPermissions " + (permissions == null ? "" : string.Join(",", permissions)) + ": signed in as test user " + TestUser);
				if (callback != null)
					callback(new FacebookResult(AccessToken.CurrentAccessToken));
				return;
			}
			Debug.Log("[Facebook] LogInWithReadPermissions " + (permissions == null ? "" : string.Join(",", permissions)) + ": cancelled, no account on this device");
			if (callback != null)
				callback(new FacebookResult());
		}

		public static void LogOut()
		{
			Debug.Log("[Facebook] LogOut");
			AccessToken.CurrentAccessToken = null;
		}

		public static void FeedShare(string toId = "", Uri link = null, string linkName = "", string linkCaption = "", string linkDescription = "",
			Uri picture = null, string mediaSource = "", FacebookDelegate<IShareResult> callback = null)
		{
			Debug.Log("[Facebook] FeedShare to '" + toId + "' link=" + link + " name='" + linkName + "' caption='" + linkCaption + "' description='"
				+ linkDescription + "' picture=" + picture + " media='" + mediaSource + "': cancelled, no account on this device");
			if (callback != null)
				callback(new FacebookResult());
		}

		public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
		{
			Debug.Log("[Facebook] LogAppEvent " + logEvent + (valueToSum.HasValue ? " value=" + valueToSum.Value : "") + Describe(parameters));
		}

		public static void LogPurchase(float logPurchase, string currency = null, Dictionary<string, object> parameters = null)
		{
			Debug.Log("[Facebook] LogPurchase " + logPurchase + " " + currency + Describe(parameters));
		}

		static string Describe(Dictionary<string, object> parameters)
		{
			if (parameters == null || parameters.Count == 0)
				return "";
			StringBuilder sb = new StringBuilder(" {");
			foreach (KeyValuePair<string, object> kvp in parameters)
				sb.Append(sb.Length > 2 ? ", " : "").Append(kvp.Key).Append('=').Append(kvp.Value);
			return sb.Append('}').ToString();
		}

		public static class Mobile
		{
			public static void AppInvite(Uri appLinkUrl, Uri previewImageUrl = null, FacebookDelegate<IAppInviteResult> callback = null)
			{
				Debug.Log("[Facebook] AppInvite " + appLinkUrl + " preview=" + previewImageUrl + ": cancelled, no account on this device");
				if (callback != null)
					callback(new FacebookResult());
			}
		}
	}
}
