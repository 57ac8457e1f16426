using System.Collections.Generic;
using REST;

/// <summary>
/// A LOGIN request: which account to log in with (device, Facebook, new) and the game service id to tie to it.
/// </summary>
public class LoginRequest : ServerRequest
{
	public LoginType LoginType;
	public string FBID;
	public string AccessToken;
	public string FriendsCSV;
	public string ServiceType;
	public string ServiceID;
	public bool IgnoreUserName;
	public bool GetData;
	public bool CreateAccount;
	public bool Migrate;

	public LoginRequest(Restful.eRequestType type, List<ServerRequestCallback> callbacks, bool getData)
		: base(type, callbacks)
	{
		GetData = getData;
	}

	public LoginRequest(Restful.eRequestType type, List<ServerRequestCallback> callbacks, LoginType loginType, bool create, bool migrate, string accessToken, string fbid, bool getData)
		: base(type, callbacks)
	{
		LoginType = loginType;
		CreateAccount = create;
		Migrate = migrate;
		AccessToken = accessToken;
		FBID = fbid;
		GetData = getData;
	}

	public override string ToString()
	{
		return "[LOGIN Request - " + LoginType + " - FBID: " + FBID + " - Service: " + ServiceType + " " + ServiceID
			+ " - IgnoreUserName: " + IgnoreUserName + " - Attempts: " + ProcessAttempts + "]";
	}
}
