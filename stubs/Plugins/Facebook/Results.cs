// Stands in for the Facebook SDK for Unity 7.x result types and AccessToken (Facebook.Unity): the answers of a dialog the user closed.
using System;
using System.Collections.Generic;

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
