// Stands in for the Facebook SDK for Unity 7.x (Facebook.Unity.FB) on a device with no Facebook account signed in (or, with FACEBOOK_TEST_USER=<id>, that test user's session): it logs what the game sends.
// The Graph API (FB.API) answers for the test user only: its profile (/me), its friends who play (/me/friends, from FACEBOOK_TEST_FRIENDS)
// and profile pictures (/<id>/picture: a blank placeholder texture; the picture URLs it gives are placeholder names, never fetched).
using System;
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;
using UnityEngine;

namespace Facebook.Unity
{
	public delegate void InitDelegate();

	public delegate void HideUnityDelegate(bool isUnityShown);

	public delegate void FacebookDelegate<T>(T result) where T : IResult;

	public enum HttpMethod
	{
		GET,
		POST,
		DELETE
	}

	public static class FB
	{
		public static bool IsInitialized { get; private set; }

		// A Facebook test user signed in on this device (env FACEBOOK_TEST_USER = its user id, or "id:Name"): Init restores its session, login answers with its token.
		static readonly string TestUser = Id(Environment.GetEnvironmentVariable("FACEBOOK_TEST_USER"));
		static readonly string TestUserName = Name(Environment.GetEnvironmentVariable("FACEBOOK_TEST_USER"), "Test User");
		// The test user's friends who play the game (env FACEBOOK_TEST_FRIENDS = "id:Name,id:Name,..."; a bare id is named by its id).
		static readonly string[] TestFriends = (Environment.GetEnvironmentVariable("FACEBOOK_TEST_FRIENDS") ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);

		static string Id(string entry)
		{
			return entry == null ? null : entry.Split(':')[0].Trim();
		}

		static string Name(string entry, string none)
		{
			int colon = entry == null ? -1 : entry.IndexOf(':');
			return colon < 0 ? none : entry.Substring(colon + 1).Trim();
		}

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
			// Initialization finishes at once, and onInitComplete runs before Init returns;
			// onHideUnity is never called. The SDK initializes asynchronously and calls
			// onHideUnity when Facebook's views cover the game.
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
				// The test user is signed in with the asked permissions and no dialog, where the
				// SDK shows Facebook's login dialog.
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
			// Cancelled even when the test user is signed in; the SDK would open the share dialog.
			Debug.Log("[Facebook] FeedShare to '" + toId + "' link=" + link + " name='" + linkName + "' caption='" + linkCaption + "' description='"
				+ linkDescription + "' picture=" + picture + " media='" + mediaSource + "': cancelled, no account on this device");
			if (callback != null)
				callback(new FacebookResult());
		}

		// Graph API calls: GET /me?fields=id,name, GET /me/friends?fields=id,name,picture.type(T), GET /<id>/picture?type=T.
		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
		{
			GraphResult result = Graph(query, method);
			Debug.Log("[Facebook] API " + method + " " + query + ": " + (result.Error ?? (result.Texture != null ? "picture" : result.RawResult)));
			if (callback != null)
				callback(result);
		}

		static GraphResult Graph(string query, HttpMethod method)
		{
			if (AccessToken.CurrentAccessToken == null)
				return new GraphResult(null, null, "An active access token must be used to query information about the current user.");
			string[] parts = query.Split('?');
			string[] path = parts[0].Trim('/').Split('/');
			Dictionary<string, string> args = new Dictionary<string, string>();
			if (parts.Length > 1)
			{
				foreach (string pair in parts[1].Split('&'))
				{
					string[] kv = pair.Split('=');
					args[kv[0]] = kv.Length > 1 ? Uri.UnescapeDataString(kv[1]) : "";
				}
			}
			string fields = args.ContainsKey("fields") ? args["fields"] : "id,name";
			string id = path[0] == "me" ? TestUser : path[0];
			string name = id == TestUser ? TestUserName : null;
			foreach (string friend in TestFriends)
			{
				if (Id(friend) == id)
					name = Name(friend, id);
			}
			// Any method but GET, or any node other than the test user or a listed friend, gets an
			// error result, though the Graph API serves far more.
			if (method != HttpMethod.GET || name == null || path.Length > 2)
				return new GraphResult(null, null, "Unsupported " + method.ToString().ToLower() + " request: " + query);
			if (path.Length == 1)
				return new GraphResult(User(id, name, fields), null, null);
			if (path[1] == "picture")
			{
				int size = args.ContainsKey("type") && args["type"] == "large" ? 200 : args.ContainsKey("type") && args["type"] == "small" ? 50 : 100;
				Texture2D picture = new Texture2D(size, size);
				picture.name = id + "_" + (args.ContainsKey("type") ? args["type"] : "normal");
				return new GraphResult(new Dictionary<string, object>(), picture, null);
			}
			if (path[1] == "friends" && id == TestUser)
			{
				List<object> data = new List<object>();
				foreach (string friend in TestFriends)
					data.Add(User(Id(friend), Name(friend, Id(friend)), fields));
				// total_count counts only the listed friends who play; the Graph API's summary
				// counts all of the user's friends.
				Dictionary<string, object> summary = new Dictionary<string, object> { { "total_count", (long)data.Count } };
				return new GraphResult(new Dictionary<string, object> { { "data", data }, { "summary", summary } }, null, null);
			}
			return new GraphResult(null, null, "Unsupported get request: " + query);
		}

		// A user's node with the asked fields (id, name, picture or picture.type(T)); a picture is a silhouette's placeholder.
		static Dictionary<string, object> User(string id, string name, string fields)
		{
			Dictionary<string, object> user = new Dictionary<string, object>();
			foreach (string field in fields.Split(','))
			{
				if (field == "id")
					user["id"] = id;
				else if (field == "name")
					user["name"] = name;
				else if (field.StartsWith("picture"))
				{
					string type = field.StartsWith("picture.type(") ? field.Substring(13).TrimEnd(')') : "small";
					Dictionary<string, object> picture = new Dictionary<string, object> { { "url", "placeholder://facebook/" + id + "/picture?type=" + type }, { "is_silhouette", true } };
					user["picture"] = new Dictionary<string, object> { { "data", picture } };
				}
			}
			return user;
		}

		internal static string ToJson(object value)
		{
			return JsonConvert.SerializeObject(value);
		}

		public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
		{
			// Events, like purchases below, are only written to the Unity log; the SDK sends them
			// to Facebook's app analytics.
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
				// Cancelled even for the test user; the SDK would open the invite dialog.
				Debug.Log("[Facebook] AppInvite " + appLinkUrl + " preview=" + previewImageUrl + ": cancelled, no account on this device");
				if (callback != null)
					callback(new FacebookResult());
			}
		}
	}
}
