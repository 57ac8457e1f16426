// Stands in for the Facebook SDK for Unity 7.x result types and AccessToken (Facebook.Unity): the answers of a dialog the user closed, and of the Graph API (FB.API).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
	public interface IResult
	{
		string Error { get; }
		IDictionary<string, object> ResultDictionary { get; }
		string RawResult { get; }
		bool Cancelled { get; }
	}

	public interface ILoginResult : IResult
	{
		AccessToken AccessToken { get; }
	}

	public interface IShareResult : IResult
	{
		string PostId { get; }
	}

	public interface IAppInviteResult : IResult
	{
	}

	public interface IGraphResult : IResult
	{
		IList<object> ResultList { get; }
		Texture2D Texture { get; }
	}

	// A Graph API answer: its JSON as dictionaries and lists (MiniJSON's shapes), a picture's texture, or an error.
	internal class GraphResult : IGraphResult
	{
		public GraphResult(IDictionary<string, object> answer, Texture2D texture, string error)
		{
			ResultDictionary = answer;
			Texture = texture;
			Error = error;
		}
		public string Error { get; private set; }
		public IDictionary<string, object> ResultDictionary { get; private set; }
		public string RawResult { get { return Error != null ? "{\"error\":{\"message\":" + FB.ToJson(Error) + "}}" : FB.ToJson(ResultDictionary); } }
		public bool Cancelled { get { return false; } }
		public IList<object> ResultList { get { return null; } }
		public Texture2D Texture { get; private set; }
	}

	// What every dialog answers on this device: cancelled, no error, no token, no post (a test user's login: its token).
	internal class FacebookResult : ILoginResult, IShareResult, IAppInviteResult
	{
		public FacebookResult(AccessToken token = null) { AccessToken = token; }
		public string Error { get { return null; } }
		public IDictionary<string, object> ResultDictionary { get { return new Dictionary<string, object> { { "cancelled", Cancelled } }; } }
		public string RawResult { get { return "{\"cancelled\":" + (Cancelled ? "true" : "false") + "}"; } }
		public bool Cancelled { get { return AccessToken == null; } }
		public AccessToken AccessToken { get; private set; }
		public string PostId { get { return null; } }
	}

	public class AccessToken
	{
		public static AccessToken CurrentAccessToken { get; internal set; }

		public string TokenString { get; private set; }
		public DateTime ExpirationTime { get; private set; }
		public IEnumerable<string> Permissions { get; private set; }
		public string UserId { get; private set; }

		public AccessToken(string tokenString, string userId, DateTime expirationTime, IEnumerable<string> permissions)
		{
			TokenString = tokenString;
			UserId = userId;
			ExpirationTime = expirationTime;
			Permissions = permissions;
		}
	}
}
