using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using System.IO;
using REST;
using Leaderboard;
using Pathfinding.Serialization.JsonFx;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

public class AccountManager 
{
	#region MEMBERS
	private static AccountManager sInstance = null;

	private static string sDeviceIDFile = "DeviceIDs.txt";

	LoginDetails mLoginDetails = null;
	LeaderBoardResponse mLeaderboardDetails = null;
	ProfileResponse mDirtyProfileData = new ProfileResponse();
	ServerManager.UserSaveData mUserIDs = null;

	private List<ServerRequest> RequestQueue = new List<ServerRequest>();

	bool mInProgress = false;

	LoginType mAccountType = LoginType.NONE;
	ServerRequest mPostRetryLogInRequest = null;

	private int mLogInRetryCount = 0;
	
	ServerRequest mCurrentRequest = null;

	private bool mCanMoveOn = false;
	private bool mLoginComplete = false;

	private bool mNewFBAccountFailed = false;
	#endregion

	#region PROPERTIES
	public static AccountManager Instance
	{
		get
		{
			if(sInstance == null)
			{
				sInstance = new AccountManager();
			}
			return sInstance;
		}
	}

	// view status
	public bool InProgress { get { return mInProgress; } }

	public LoginType AccountType { get { return mAccountType; } }

	public LoginDetails Login { get { return mLoginDetails; } }

	public string DeviceID { get { return mUserIDs.DeviceID; } }

	public string FBID { get { return mUserIDs.FBID; } }

	public string TrackerID { get { return mUserIDs.TrackerID; } }

	public bool UsingFBIDForLogin
	{
		get { return IsLoggedIn && !string.IsNullOrEmpty(mUserIDs.FBID); }
	}

	public bool IsLoggedIn
	{
		get { return mLoginDetails != null && !String.IsNullOrEmpty(mLoginDetails.csrftoken) && !String.IsNullOrEmpty(mLoginDetails.sessionid); }
	}

	public bool HasFriendsLevelList
	{
		get { return mLoginDetails.friends != null && mLoginDetails.friends.friends_max_levels.Count > 0; }
	}

	private LoginHistory _history;

	public bool CanMoveOn { get { return mCanMoveOn || (IsLoggedIn && HasProfileData); } }

	public bool LogInComplete { get { return mLoginComplete; } }

	public bool HasProfileData { get {return mLoginDetails != null && mLoginDetails.profile != null; }}

	#endregion

	private AccountManager ()
	{

	}

	#region SINGLETON
	public bool Initialize()
	{
		try
		{
			mLoginDetails = new LoginDetails();
			Logger.Log("[AccountManager]: LogIn Details set to new Details", Logger.Verbosity.DEBUG, LogTag.Data);
			mUserIDs = new ServerManager.UserSaveData();
			mPurchaseDetailsQueue = new Queue<PurchaseRestRequest>();
			mCanMoveOn = false;
			mDirtyProfileData = new ProfileResponse();
			mDirtyProfileData.New();
			_history = new LoginHistory();
			if(!LoadUserIDs(ref mUserIDs))
			{
				Logger.Log("[AccoutManager]: No user ids found during init", Logger.Verbosity.WARN, LogTag.Server);
			}
		}
		catch(Exception e)
		{
			Logger.Log("[AccountManager]: Error Encountered During Account Manager Initialization:"+e, Logger.Verbosity.ERROR, LogTag.Data);
			return false;
		}
		return true;
	}
	#endregion

	#region SERVER_INTERFACES

	public void Update()
	{
		REST.Restful.Instance.Update(Time.unscaledDeltaTime);

		if(mInProgress)
		{
			if(Restful.Instance.Finisihed)
			{
				Logger.Log("[AccountManager]: REST finished type: "+Restful.Instance.RequestType+" Code: "+Restful.Instance.ResponseCode.ToLower(), Logger.Verbosity.DEBUG, LogTag.Server);
				if(Restful.Instance.ResponseCode == "200")
				{
					HandleRequestSuccess();
				}
				else
				{
					HandleRequestFail();
				}
			}
		}
		else if(RequestQueue != null && RequestQueue.Count > 0)
		{
			Logger.Log("[AccountManager]: Dequeing Server Request: ", Logger.Verbosity.DEBUG);
			StartProcessServerRequest(DequeueRequest());
		}
	}

	#region LOGIN TRACKER
	public void RecordLogInAttempt(string username, string platform, bool register, string migrate, string serviceID)
	{
		LoginArchive la = new LoginArchive(username, platform, register, migrate, serviceID);
		_history.History.Add(la);

		Logger.Log("[AccountManager]: Recording New Login Attempt: "+ _history.History.Last().Time.ToString(), Logger.Verbosity.DEBUG);
	}

	public void RecordLoginResult(string code, LoginType actualType, string details)
	{
		LoginArchive la = _history.History.Last();
		la.Result = code;
		la.ResultDetails = details;
		la.ResponseTime = Restful.Instance.Time;
		la.ActualType = actualType;
	}

	public void RecordLoginResponse(LoginDetails details)
	{
		LoginArchive la = _history.History.Last();
		la.Response = details;
	}

	public string LoginHistoryString()
	{
		if(_history == null)
		{
			return "No Login History";
		}
		return _history.ToString();
	}
	#endregion

	#region LOGIN / LOGOUT
	public void LogIn(bool getData, ServerRequestCallback callback=null)
	{
		try
		{
			List<ServerRequestCallback> callbackList = new List<ServerRequestCallback>();
			if(callback != null)
			{
				callbackList.Add(callback);
			}

			LogInList(getData, callbackList);			
		}
		catch(Exception e)
		{
			Logger.Log("[AccountManager]: Error Occured Attempting to Log in To Red Server."+e, Logger.Verbosity.ERROR, LogTag.Server);
			if(callback != null)
			{
				callback(false);
			}
		}
	}

	private void LogInList(bool getData, List<ServerRequestCallback> callbacks)
	{
		LoginRequest loginRequest = new LoginRequest(Restful.eRequestType.LOGIN, callbacks, getData);
		loginRequest.LoginType = GetLoginRequestType();
		if (loginRequest.LoginType == LoginType.FB)
		{
			loginRequest.FBID = mUserIDs.FBID;
			if(FacebookManager.Instance.Token != null)
			{
				loginRequest.AccessToken = FacebookManager.Instance.Token.TokenString;
			}
		}
		else if (loginRequest.LoginType == LoginType.NONE)
		{
			if (FacebookManager.Instance.IsActiveLoggedIn)
			{
				loginRequest.FBID = FacebookManager.Instance.UserID;
				loginRequest.LoginType = LoginType.NEW_FB;
				loginRequest.FriendsCSV = FacebookManager.Instance.FriendCSVList;
			}
			else
			{
				loginRequest.LoginType = LoginType.NEW;
			}
		}
		AssignGameServiceInfo(loginRequest);
		StartProcessServerRequest(loginRequest);
	}

	private void AssignGameServiceInfo(LoginRequest loginRequest)
	{
		if(GameCenterManager.Instance.IsLoggedIn && loginRequest.LoginType != LoginType.NEW_FB)
		{
			string serviceID = GameCenterManager.Instance.ID;
			string serviceType = GameCenterManager.Instance.GetServiceType();

			Logger.Log("[AccountManager]: Game Service ID: "+serviceID+" - GameServiceType: "+serviceType, Logger.Verbosity.DEBUG, LogTag.Data);

			if(mUserIDs.ServiceIDAssociation != GetServiceAssociationString(serviceID, GetSavedAccountString()))
			{
				loginRequest.ServiceType = serviceType;
				loginRequest.ServiceID = serviceID;
				Logger.Log("[AccountManager]: AssignGameServiceInfo - ServiceIDAssociation different, using ServiceID for login.", Logger.Verbosity.DEBUG, LogTag.Data);
				loginRequest.IgnoreUserName = false;
			}
		}
	}

	public void LogInFromFacebook(string accessToken, List<ServerRequestCallback> callbacks)
	{
		if(!FacebookManager.Instance.IsActiveLoggedIn)
		{
			Logger.Log("[AccountManager]: FB is not active or logged in, cancel login", Logger.Verbosity.WARN, LogTag.Server);
			return;
		}

		LoginRequest request = new LoginRequest(Restful.eRequestType.LOGIN, callbacks, LoginType.NEW_FB, true, true, accessToken, FacebookManager.Instance.UserID, true);
		request.FriendsCSV = FacebookManager.Instance.FriendCSVList;

		AssignGameServiceInfo(request);
		StartProcessServerRequest(request);
	}

	public void LogOut(ServerRequestCallback callback=null)
	{
		ServerRequest logoutRequest = new ServerRequest(Restful.eRequestType.LOGOUT, callback);
		StartProcessServerRequest(logoutRequest);
	}

	public void LogoutFromFacebook()
	{
		if (mAccountType == LoginType.FB)
		{
			Logger.Log("[AccountManager]: Start Log out of Facebook Account", Logger.Verbosity.DEBUG);
			LogOut(FinishLogOutFromFacebook);
		}
	}

	private void FinishLogOutFromFacebook(bool success)
	{
		if (!success)
			return;
	
		Logger.Log("[AccountManager]: Finish Logging out of Facebook Account, Start Log In to Device Account.", Logger.Verbosity.DEBUG);
		mUserIDs.FBID = null;
		SaveUserIDs(mUserIDs);
		NotificationManager.Instance.SubscribeToTopic(SubscriptionTopic.NonFacebook);
		LogIn(false, ChangeAccountComplete);
	}

	private void CancelFacebookLogin()
	{
		Logger.Log("[AccountManager]: Cancel Login to Facebook Account, Start Log In to Device Account.", Logger.Verbosity.DEBUG);
		mUserIDs.FBID = null;
		SaveUserIDs(mUserIDs);
		NotificationManager.Instance.SubscribeToTopic(SubscriptionTopic.NonFacebook);
		LogIn(false, (bool success) =>
		{
			ChangeAccountComplete(success);
			GenericDialogController gdc = (GenericDialogController)DialogManager.Instance.Show("GenericDialog");
			gdc.SetData(CSVManager.Get("GameText", "fb_process_fail", CSVManager.Language));
		});
	}

	private void ChangeAccountComplete(bool success)
	{
		if (success)
		{
			Logger.Log("[AccountManager]: Finished Switching Accounts from Facebook to Device.", Logger.Verbosity.DEBUG);
			Game.Instance.Progress.SyncServerProgress();
		}
		FacebookManager.Instance.EndLogOut(success);
	}

	private void RetryLogin(LoginRequest failedRequest, LoginType type = LoginType.NONE, bool ignoreUserName = false)
	{
		Logger.Log("[AccountManager]: Retrying Login...", Logger.Verbosity.DEBUG, LogTag.Server);
		LoginRequest loginRequest = new LoginRequest(Restful.eRequestType.LOGIN, failedRequest.Callbacks, failedRequest.GetData);
		loginRequest.ServiceType = failedRequest.ServiceType;
		loginRequest.ServiceID = failedRequest.ServiceID;
        

		if(type == LoginType.NONE)
		{
			loginRequest.LoginType = GetLoginRequestType();
			if (loginRequest.LoginType == LoginType.NONE)
			{
				if (FacebookManager.Instance.IsActiveLoggedIn)
				{
					loginRequest.FBID = FacebookManager.Instance.UserID;
					loginRequest.LoginType = LoginType.NEW_FB;
					loginRequest.FriendsCSV = FacebookManager.Instance.FriendCSVList;
					loginRequest.ServiceType = null;
					loginRequest.ServiceID = null;
				}
				else
				{
					loginRequest.LoginType = LoginType.NEW;
				}
			}
		}
		else
		{
			loginRequest.LoginType = type;
			loginRequest.FBID = failedRequest.FBID;
			loginRequest.AccessToken = failedRequest.AccessToken;
			loginRequest.FriendsCSV = failedRequest.FriendsCSV;
		}

		if(ignoreUserName)
		{
			if(!string.IsNullOrEmpty(loginRequest.ServiceID))
			{
				loginRequest.IgnoreUserName = true;
			}
		}
		else
		{
			loginRequest.IgnoreUserName = false;
		}

		StartProcessServerRequest(loginRequest);
	}

	private void LogInFirst(ServerRequest postLogInRequest=null)
	{
		Logger.Log("[AccountManager]: Login First, and Queue "+ postLogInRequest.Type +" Request for after.", Logger.Verbosity.DEBUG, LogTag.Server);
		LogIn(false);
		if(postLogInRequest != null)
		{
			QueueRequest(postLogInRequest);
		}
	}

	private bool LogInInternal(LoginRequest request)
	{
		mLoginComplete = false;
		string version = "editor";
#if UNITY_STANDALONE_WIN
		version = "win";
#elif UNITY_STANDALONE_OSX
		version = "osx";
#elif UNITY_IOS
		version = "ios";
#elif UNITY_ANDROID
		version = "android";
#endif

		Logger.Log(string.Format("[AccountManager]: Start Login Internal - Type:{0} Create:{1} Migrate:{2} Friends:{3} Service:{4} ServiceID:{5} IgnoreUserName:{6}",request.LoginType,request.CreateAccount,request.Migrate,request.FriendsCSV,request.ServiceType,request.ServiceID,request.IgnoreUserName), Logger.Verbosity.DEBUG, LogTag.Server);
		bool success = false;
		switch (request.LoginType)
		{
			case LoginType.DEVICE:
				string deviceLoginId = request.IgnoreUserName ? null : mUserIDs.DeviceID;
				success = Restful.Instance.Login(deviceLoginId, version, false, null, null, null, request.ServiceType, request.ServiceID);
				break;
			case LoginType.FB:
				success = Restful.Instance.Login(mUserIDs.FBID, version, false, null, request.AccessToken, null, null, null);
				break;
			case LoginType.NEW:
				success = Restful.Instance.Login(null, version, true, null, null, null, request.ServiceType, request.ServiceID);
				break;
			case LoginType.NEW_FB:
				success = Restful.Instance.Login(request.FBID, version, true, mUserIDs.DeviceID, request.AccessToken, request.FriendsCSV, null, null);
				break;
		}
		
		if(success && _history.History.Last() != null)
		{
			_history.History.Last().RequestType = request.LoginType;
		}
		else if(!success)
		{
			Logger.Log("[AccountManager]: Login type: "+request.LoginType+" failed to rest.login", Logger.Verbosity.WARN, LogTag.Server);
		}

		return success;
	}

	private bool LogOutInternal(ServerRequest request)
	{
		if (!IsLoggedIn)
		{
			Logger.Log("[AccountManager]: Player is not Logged in - no need to log out/ cannot log out", Logger.Verbosity.DEBUG);
			return false;
		}

		Logger.Log("[AccountManager]: Start Logout: "+request.ToString(), Logger.Verbosity.DEBUG, LogTag.Server);
		Restful.Instance.Logout(mLoginDetails.CSRFToken, mLoginDetails.SessionId);
		return true;
	}
	#endregion

	public bool IsProccessingType(REST.Restful.eRequestType type)
	{
		if (mCurrentRequest == null)
		{
			return false;
		}
		if(mCurrentRequest.Type == type)
		{
			Logger.Log("[AccountManager]: The current Request is of the same type.", Logger.Verbosity.DEBUG, LogTag.Server);
			return true;
		}
		for(int i = 0; i<RequestQueue.Count; i++)
		{
			if(type == RequestQueue[i].Type)
			{
				Logger.Log("[AccountManager]: A request of "+type+" is already in the Queue.", Logger.Verbosity.DEBUG, LogTag.Server);
				return true;
			}
		}
		return false;
	}

	#region GET_DATA
	public bool GetProfileData(ServerRequestCallback callback=null)
	{
		try
		{
			Logger.Log("[AccountManager]: Public Get Profile Data.", Logger.Verbosity.DEBUG, LogTag.Server);
			ServerRequest getDataRequest = new ServerRequest(Restful.eRequestType.GETDATA, callback);
			StartProcessServerRequest(getDataRequest);
		}
		catch (Exception e)
		{
			Logger.Log("[AccountManager]: Error occurred attempting to Get Player Profile Data: "+e.Message, Logger.Verbosity.ERROR, LogTag.Server);
			if(callback != null)
				callback(false);
			return false;
		}
		return true;
	}

	private void GetProfileDataList(List<ServerRequestCallback> callbacks=null)
	{
		Logger.Log("[AccountManager]: Public Get Profile Data.", Logger.Verbosity.DEBUG, LogTag.Server);
		ServerRequest getDataRequest = new ServerRequest(Restful.eRequestType.GETDATA, callbacks);
		StartProcessServerRequest(getDataRequest);
	}

	#endregion
	#region PUT_DATA
	public void PutProfileData(ServerRequestCallback callback=null, bool backgroundTest=false)
	{
		Logger.Log("[AccountManager]: Public PUT Profile Data.", Logger.Verbosity.DEBUG, LogTag.Server);
		if(!VerifyDirtyData())
		{
			if(callback != null)
				callback(true);
			return;
		}

		ServerRequest putDataRequest = new ServerRequest(Restful.eRequestType.PUTDATA, callback);
		putDataRequest.TestNetworkInBackground = backgroundTest;
		StartProcessServerRequest(putDataRequest);
	}
	#endregion

	public void PostAppsFlyerData(ServerRequestCallback callback = null)
	{
		Logger.Log("[AccountManager]: Posting ID Info to RedServer",Logger.Verbosity.DEBUG,LogTag.Server);
		ServerRequest aFRequest = new ServerRequest(Restful.eRequestType.APPSFLYER,callback);
		StartProcessServerRequest(aFRequest);
	}

	public void UpdateGamefile(bool manifest, string name)
	{
		Debug.Log("[AccountManager]: Updating the manifest");
		if(manifest)//Manifest first
			name = "ManifestData.txt";

		ManifestUpdateRequest request = new ManifestUpdateRequest(Restful.eRequestType.MANIFEST,null,manifest,name);
		StartProcessServerRequest(request);
	}

	public void GetInventory(ServerRequestCallback callback = null)
	{
		Logger.Log("[AccountManager]: Getting Inventory", Logger.Verbosity.DEBUG, LogTag.Server);
		ServerRequest getGemsRequest = new ServerRequest(Restful.eRequestType.INVENTORY, callback);
		StartProcessServerRequest(getGemsRequest);
	}

	#region DATA_MANIPULATION
	public void PutProfileData(ProfileResponse.eInclude include, Dictionary<string, int> data, ServerRequestCallback callback=null, bool backgroundTest=false)
	{
		if(data == null || data.Count == 0)
			return;

		if(include == ProfileResponse.eInclude.LEVEL)
		{
			UpdateDirtyLevels(data);
		}
		else if(include == ProfileResponse.eInclude.PACKS)
		{
			UpdateDirtyPacks(data);
		}
		else if(include == ProfileResponse.eInclude.RETENTION)
		{
			UpdateRetention(data);
		}

		BlobUtil.SetInventoryBackup();

		PutProfileData(callback, backgroundTest);
	}

	public void UpdateRetention(Dictionary<string, int> local)
	{
		foreach(string level in local.Keys)
		{
			if(mDirtyProfileData.level_scores.ContainsKey(level))
			{
				mDirtyProfileData.level_scores[level] = local[level];
			}
			else
			{
				mDirtyProfileData.level_scores.Add(level,local[level]);
			}
		}
	}

	public void UpdateDirtyLevels(Dictionary<string, int> dirtyLevels)
	{
		foreach(var kvp in dirtyLevels)
		{

			if(kvp.Key == 10303.ToString() ||
			   kvp.Key == 10304.ToString())
			{
				continue;
			}
			else if(kvp.Key == 10300.ToString() && mDirtyProfileData.level_scores.ContainsKey(kvp.Key))
			{
				mDirtyProfileData.level_scores[kvp.Key] = kvp.Value;
			}
			else if(!mDirtyProfileData.level_scores.ContainsKey(kvp.Key))
			{
				mDirtyProfileData.level_scores.Add(kvp.Key, kvp.Value);
			}
			else if(kvp.Value > mDirtyProfileData.level_scores[kvp.Key])
			{
				mDirtyProfileData.level_scores[kvp.Key] = kvp.Value;
			}
		}
	}

	public void UpdateDirtyPacks(Dictionary<string, int> dirtyPacks)
	{
		foreach(var kvp in dirtyPacks)
		{
			if(!mDirtyProfileData.packs.ContainsKey(kvp.Key))
			{
				mDirtyProfileData.packs.Add(kvp.Key, kvp.Value);
			}
			else
			{
				mDirtyProfileData.packs[kvp.Key] = kvp.Value;
			}
		}
	}

	public void UpdateDataBlob(string s)
	{
		mDirtyProfileData.blob = s;
	}
	
	private bool GetProfileDataInternal(ServerRequest request)
	{
		Logger.Log("[AccountManager]: GetProfileDataInternal", Logger.Verbosity.DEBUG, LogTag.Server);
		Restful.Instance.GetCurrentUser(mLoginDetails.CSRFToken, mLoginDetails.SessionId);
		return true;
	}
	
	private bool PutProfileDataInternal(ServerRequest request)
	{
		if(!VerifyDirtyData())
		{
			Logger.Log("[AccountManager]: There is no Dirty Data to PUT up to the server. Request Complete!", 
			           Logger.Verbosity.DEBUG, 
			           LogTag.Server);
			return false;
		}
		Restful.Instance.UpdateCurrentUser(mDirtyProfileData, mLoginDetails.CSRFToken, mLoginDetails.SessionId, ProfileResponse.eInclude.FULL);
		return true;
	}

	private bool PostAppsFlyerInternal(ServerRequest request)
	{
		Restful.Instance.SendAppsFlyerData(mLoginDetails.CSRFToken, mLoginDetails.SessionId);
		return true;
	}

	private bool GetGemsInternal(ServerRequest request)
	{
		Restful.Instance.GetInventory(mLoginDetails.CSRFToken, mLoginDetails.SessionId);
		return true;
	}

	private bool UpdateManifestInternal(ServerRequest request)
	{
		var mfRequest = request as ManifestUpdateRequest;
		Restful.Instance.UpdateManifest(null,null,mfRequest.Manifest,mfRequest.Name);
		return true;
	}
	#endregion
	#region FB_METHODS
	public void SaveFBID(string i_id)
	{
		mUserIDs.FBID = i_id;
		if(!SaveUserIDs(mUserIDs))
		{
			Logger.Log("-- Save FBID failure --", Logger.Verbosity.ERROR, LogTag.Server);
		}
	}
	#endregion
	#region PURCHASE
	public void PostPurchase(int i_itemID, string i_certificate = null, string i_transactionID = null, ServerRequestCallback i_callback=null)
	{
		Logger.Log("[AccountManager]: Public Post Purchase.", Logger.Verbosity.DEBUG, LogTag.Server);
		if(!String.IsNullOrEmpty(i_certificate))
		{
			i_certificate = i_certificate.Replace("\\", string.Empty);
		}
		PurchaseRestRequest purchaseRequest = new PurchaseRestRequest(Restful.eRequestType.PURCHASE, i_callback, i_itemID, i_certificate, i_transactionID);
		StartProcessServerRequest(purchaseRequest);
	}
	
	public bool PostPurchaseInternal(PurchaseRestRequest request)
	{

		Logger.Log("[AccountManager]: Start Purchase, setting Progress to TRUE", Logger.Verbosity.DEBUG, LogTag.Server);
		mInProgress = true;
		Restful.Instance.PurchaseItem(mLoginDetails.CSRFToken, mLoginDetails.SessionId, request.ItemID, request.Certificate, request.TransactionID);
		return true;
	}

	private bool DoesPurchaseNeedRetry(string i_code)
	{
		bool retry = false;
		int code;
		if(int.TryParse(i_code, out code))
		{
			if(code == 0 || code >= 500)
			{
				retry = true;
			}
		}
		return retry;
	}

	private Queue<PurchaseRestRequest> mPurchaseDetailsQueue = null;
	#endregion
	#region LEADER_BOARD
	public void GetLeaderboard(int level, ServerRequestCallback i_callback=null)
	{
		GetLeaderboard(level, -1, i_callback);
	}
	
	public void GetLeaderboard(int i_start, int i_end, ServerRequestCallback i_callback=null)
	{
		Logger.Log("[AccountManager]: Public Get Leader Board for Levels: "+i_start+" - "+i_end, Logger.Verbosity.DEBUG, LogTag.Server);
		mLeaderboardDetails = new LeaderBoardResponse(i_start, i_end);
		LeadersRequest leaderboardRequest = new LeadersRequest(Restful.eRequestType.LEADERBOARD, i_callback, i_start, i_end);
		StartProcessServerRequest(leaderboardRequest);
	}
	
	private bool GetLeaderboardInternal(LeadersRequest request)
	{
		Logger.Log("[AccountManager]: GetProfileDataInternal", Logger.Verbosity.DEBUG, LogTag.Server);
		Restful.Instance.GetLeaderboard(request.StartLevel, request.EndLevel, mLoginDetails.CSRFToken, mLoginDetails.SessionId);
		return true;
	}
	#endregion
	#region PROCESSING
	private void StartProcessServerRequest(ServerRequest request)
	{
		Debug.Log("[AccountManager]: Processing "+ ((request is LoginRequest) ? (request as LoginRequest).ToString() : request.ToString())+" ("+request.ProcessAttempts+" Tries)");

		if (request.ProcessAttempts > 1)
		{
			Debug.LogError("[AccountManager]: This request cannot be processed.");
			request.RunCallbacks(false);
			return;
		}

		request.ProcessAttempts++;

		if (request.TestNetworkInBackground)
		{
			FinishProcessServerRequest(true, request);
		}
		else
		{
			FinishProcessServerRequest(true, request);
		}
	}

	private void FinishProcessServerRequest(bool hasNetwork, ServerRequest request)
	{
		if (!hasNetwork)
		{
			Logger.Log("[AccountManager]: There is no internet connection. "+request.Type.ToString()+" Request Canceled", Logger.Verbosity.ERROR, LogTag.Server);
			request.RunCallbacks(false);
			return;
		}

		if (mInProgress)
		{
			Logger.Log("[AccountManager]: Another Server Request is Processing: "+mCurrentRequest.ToString()+" - Queing this request for later.", Logger.Verbosity.DEBUG, LogTag.Default);
			QueueRequest(request);
			return;
		}

		if (RequiresLogIn(request.Type) && !IsLoggedIn)
		{
			Logger.Log("[AccountManager]: A "+ request.Type.ToString() +" Request Requires that the player be Logged In First", Logger.Verbosity.DEBUG, LogTag.Server);
			LogInFirst(request);
			return;
		}

		mCurrentRequest = request;

		bool success = false;
		Debug.Log("[AccountManager]: Sending "+request.ToString()+" to type: "+request.Type);
		switch (request.Type)
		{
			case Restful.eRequestType.LOGIN:
				success = LogInInternal(request as LoginRequest);
				break;
			case Restful.eRequestType.LOGOUT:
				success = LogOutInternal(request);
				break;
			case Restful.eRequestType.GETDATA:
				success = GetProfileDataInternal(request);
				break;
			case Restful.eRequestType.LEADERBOARD:
				success = GetLeaderboardInternal(request as LeadersRequest);
				break;
			case Restful.eRequestType.PURCHASE:
				success = PostPurchaseInternal(request as PurchaseRestRequest);
				break;
			case Restful.eRequestType.PUTDATA:
				success = PutProfileDataInternal(request);
				break;
			case Restful.eRequestType.APPSFLYER:
				success = PostAppsFlyerInternal(request);
				break;
			case Restful.eRequestType.INVENTORY:
				success = GetGemsInternal(request);
				break;
			case Restful.eRequestType.MANIFEST:
				success = UpdateManifestInternal(request);
				break;
		}

		if (success)
		{
			Logger.Log("[AccountManager]: Setting Progess to TRUE on request: "+request.ToString(), Logger.Verbosity.DEBUG, LogTag.Server);
			mInProgress = true;
		}
		else
		{
			Logger.Log("[AccountManager]: Server Request failure: "+request.ToString(), Logger.Verbosity.WARN, LogTag.Server);
			CompleteCurrentRequest(true, false);
		}
	}

	private void QueueRequest(ServerRequest request)
	{
		if(mCurrentRequest.Type == request.Type && request.Type != Restful.eRequestType.PURCHASE)
		{
			Logger.Log("[AccountManager]: The current Request is of the same type.", Logger.Verbosity.DEBUG, LogTag.Server);

			mCurrentRequest.AddCallbacks(request);
		}
		else
		{
			for(int i = 0; i<RequestQueue.Count; i++)
			{
				if(request.Type == RequestQueue[i].Type)
				{
					Logger.Log("[AccountManager]: A requst of "+request.Type+" is allready in the Queue.", Logger.Verbosity.DEBUG, LogTag.Server);
					RequestQueue[i].AddCallbacks(request);
					return;
				}
			}
			RequestQueue.Add(request);
		}
	}

	private ServerRequest DequeueRequest()
	{
		if (RequestQueue.Count == 0)
			return null;

		ServerRequest request = RequestQueue[0];
		RequestQueue.RemoveAt(0);
		return request;
	}

	private bool RequiresProfileData(Restful.eRequestType type)
	{
		if(type == Restful.eRequestType.PUTDATA || type == Restful.eRequestType.LEADERBOARD)
		{
			return true;
		}
		return false;
	}

	private bool RequiresLogIn(Restful.eRequestType type)
	{
		if(type == Restful.eRequestType.LEADERBOARD ||
		   type == Restful.eRequestType.GETDATA ||
		   type == Restful.eRequestType.PUTDATA ||
		   type == Restful.eRequestType.PURCHASE ||
		   type == Restful.eRequestType.APPSFLYER ||
		   type == Restful.eRequestType.INVENTORY)
		{
			return true;
		}
		return false;
	}

	private void HandleRequestSuccess()
	{
		Logger.Log("[AccountManager]: Handle Success Request: "+ Restful.Instance.RequestType, Logger.Verbosity.DEBUG, LogTag.Default);
		bool success = true;
		try
		{
			OnRequestSuccess(Restful.Instance.ResponseCode, Restful.Instance.Details);

			if(Restful.Instance.RequestType == Restful.eRequestType.LOGIN)
			{
				success = ProcessLoginSuccess();
			}
			else if(Restful.Instance.RequestType == Restful.eRequestType.LOGOUT)
			{
				success = ProcessLogoutSuccess();
			}
			else if(Restful.Instance.RequestType == Restful.eRequestType.GETDATA)
			{
				success = ProcessGetDataSuccess();
			}
			else if(Restful.Instance.RequestType == Restful.eRequestType.PUTDATA)
			{
				success = ProcessPutDataSuccess();
			}
			else if(Restful.Instance.RequestType == Restful.eRequestType.PURCHASE)
			{
				success = ProcessPurchaseSuccess();
			}
			else if(Restful.Instance.RequestType == Restful.eRequestType.LEADERBOARD)
			{
				success = ProcessLeaderboardSuccess();
			}
			else if(Restful.Instance.RequestType == Restful.eRequestType.APPSFLYER)
			{
				success = ProcessAppsFlyerSuccess();
			}
			else if(Restful.Instance.RequestType == Restful.eRequestType.INVENTORY)
			{
				success = ProcessGetInventorySuccess();
			}

		}
		catch
		{
			success = false;
		}

		if(!success)
		{
			HandleRequestFail();
			return;
		}
		CompleteCurrentRequest(true);
	}

	private void HandleRequestFail()
	{
		Logger.Log("[AccountManager]: Handle Failed Request", Logger.Verbosity.DEBUG, LogTag.Default);
		switch(Restful.Instance.RequestType)
		{
			case Restful.eRequestType.LOGIN:
				if(!ProcessFailedLogin())
				{
					Logger.Log("[AccountManager]: Process failed login return false", Logger.Verbosity.WARN, LogTag.Server);
					return;
				}
				break;
			case Restful.eRequestType.GETDATA:
				ProcessFailedGetData();
				break;
			case Restful.eRequestType.PUTDATA:
				ProcessFailedPutData();
				break;
			case Restful.eRequestType.PURCHASE:
				ProcessFailedPurchases();
				break;
		}
		OnRequestFailure(Restful.Instance.ResponseCode, Restful.Instance.Details);
		CompleteCurrentRequest(false);
	}

	private void CompleteCurrentRequest(bool success, bool skipCallbacks = false)
	{
		if(mCurrentRequest == null)
		{
			Logger.Log("[AccountManager]: Current Request was NULL, Cannot wrap up request callbacks, setting Progress to FALSE.", Logger.Verbosity.ERROR, LogTag.Server);
			mInProgress = false;
			return;
		}

		Logger.Log("[AccountManager]: END "+mCurrentRequest.Type+" REQUEST.", Logger.Verbosity.DEBUG, LogTag.Server);

		Logger.Log("[AccountManager]: Setting Progress to FALSE", Logger.Verbosity.DEBUG, LogTag.Server);
		mInProgress = false;

		ServerRequest temp = mCurrentRequest;
		mCurrentRequest = null;

		if(!skipCallbacks)
		{
			temp.RunCallbacks(success);
		}
	}

	#endregion

	#region ON_RESULT
	private bool ProcessFailedLogin()
	{
		mLoginComplete = true;
		mCanMoveOn = true;
		RecordLoginResult(Restful.Instance.ResponseCode, LoginType.NONE, Restful.Instance.Details);
		if (mCurrentRequest == null)
		{
			Logger.Log("[AccountManager]: Error Processing Login Fail: mCurrentRequest is null", Logger.Verbosity.ERROR, LogTag.Server);
			return true;
		}

		LoginRequest request = mCurrentRequest as LoginRequest;

		if(request == null)
		{
			Logger.Log("[AccountManager]: Request Processing Error: Restful.RequstType = Login but mCurrentRequest = "+ mCurrentRequest.Type, Logger.Verbosity.ERROR, LogTag.Server);
			return true;
		}

		if (Restful.Instance.ResponseCode == "900") // Got login details back, but Process Login Success() failed
		{
			if (request.LoginType == LoginType.NEW_FB ||
			    request.LoginType == LoginType.FB)
			{
				Logger.Log("[AccountManager]: Facebook Login was successful, but Process Login Success Failed", Logger.Verbosity.ERROR);
				FacebookManager.Instance.CancelFBLogin();
				CompleteCurrentRequest(true);
				CancelFacebookLogin();
				return false;
			}
		}

		if(Restful.Instance.ResponseCode == "003" || Restful.Instance.ResponseCode == "401")
		{
			Logger.Log("[AccountManager]: Error: This Account Does not Exist on the Server - "+mUserIDs.DeviceID, Logger.Verbosity.ERROR, LogTag.Server);
			if (request.LoginType == LoginType.FB)
			{
				if (FacebookManager.Instance.IsActiveLoggedIn)
				{
					if (mNewFBAccountFailed) // facebook login taken, can't create account
					{
						Logger.Log("[AccountManager]: Cannot Log in with this Facebook Account or create a new account with this ID."+FacebookManager.Instance.Token.UserId, Logger.Verbosity.ERROR, LogTag.Server);
					}
					else
					{
						Logger.Log("[AccountManager]: Facebook account is missing, try creating new facebook account with id:"+FacebookManager.Instance.Token.UserId, Logger.Verbosity.ERROR, LogTag.Server);
						CompleteCurrentRequest(false, true);
						LogInFromFacebook(FacebookManager.Instance.Token.TokenString, request.Callbacks);
						return false;
					}
				}
				else
				{
					Logger.Log("[AccountManager]: Cannot Log in with this Facebook Account. Player needs to Log in to Facebook again to create a new FB account.", Logger.Verbosity.ERROR, LogTag.Server);
				}
			}
			else
			{
				if(SaveUtils.CheckBadDeviceAccount())
				{
					Logger.Log("[AccountManager]: Device Account is Bad. Create New Device Account and Transfre progress.", Logger.Verbosity.ERROR, LogTag.Server);
					SaveUtils.SetBadDeviceAccount(false);
					CompleteCurrentRequest(false, true);
					mUserIDs.DeviceID = null;
					RetryLogin(request, LoginType.NEW);
					return false;
				}
				else
				{
					Logger.Log("[AccountManager]: Player Device Account is Bad or missing. Play Offline", Logger.Verbosity.ERROR, LogTag.Server);
					SaveUtils.SetBadDeviceAccount(true);
				}
			}
		}
		else if(Restful.Instance.ResponseCode == "400")
		{
			if (request.LoginType == LoginType.NEW_FB)
			{
				Logger.Log("[AccountManager]: New Facebook Account Creation Failed!", Logger.Verbosity.ERROR, LogTag.Server);
				mNewFBAccountFailed = true;
				if (FacebookManager.Instance.IsActiveLoggedIn)
				{
					mUserIDs.FBID = FacebookManager.Instance.Token.UserId;
					request.FBID = FacebookManager.Instance.Token.UserId;
					request.AccessToken = FacebookManager.Instance.Token.TokenString;
					Logger.Log("[AccountManager]: Player is Logged Into Facebook. Retry login using existing Facebook Account: "+mUserIDs.FBID, Logger.Verbosity.WARN, LogTag.Server);
					CompleteCurrentRequest(false, true);
					RetryLogin(request, LoginType.FB);
					return false;
				}
				else
				{
					Logger.Log("[AccountManager]: Player is not Logged into Facebook. Switch to Device Account and retry login.", Logger.Verbosity.WARN, LogTag.Server);
					mUserIDs.FBID = null;
					CompleteCurrentRequest(false, true);
					RetryLogin(request, LoginType.DEVICE);
					return false;
				}
			}
			else
			{
				Logger.Log("[AccountManager]: Login Request was Bad. Play offline.", Logger.Verbosity.ERROR, LogTag.Server);
			}
		}
		else if(Restful.Instance.ResponseCode == "404")
		{
			if(request.LoginType == LoginType.DEVICE ||
			   request.LoginType == LoginType.FB)
			{
				if(!string.IsNullOrEmpty(request.ServiceID))
				{
					Logger.Log("[AccountManager]: Login failed with ServiceID not found. Retry login, providing username and ServiceID.", Logger.Verbosity.WARN, LogTag.Server);
					CompleteCurrentRequest(false, true);
					bool ignoreUsername = false;
					RetryLogin(request, request.LoginType, ignoreUsername);
					return false;
				}
			}

			Logger.Log("[AccountManager]: Login Request had unresolved Not-Found error. Play offline.", Logger.Verbosity.ERROR, LogTag.Server);
		}
		else if(Restful.Instance.ResponseCode == "409")
		{
			if(request.LoginType == LoginType.DEVICE ||
			   request.LoginType == LoginType.FB)
			{
				if(!string.IsNullOrEmpty(request.ServiceID))
				{
					Logger.Log("[AccountManager]: Login failed [409] with ServiceID already associated to an account. Retry login, ignoring username.", Logger.Verbosity.ERROR, LogTag.Server);
					CompleteCurrentRequest(false, true);
					bool ignoreUsername = true;
					RetryLogin(request, request.LoginType, ignoreUsername);
					return false;
				}
			}

			Logger.Log("[AccountManager]: Login Request had unresolved conflict. Play offline.", Logger.Verbosity.ERROR, LogTag.Server);
		}
		else if (Restful.Instance.ResponseCode == "000" && Restful.Instance.Details.Contains("Aborted"))
		{
			Logger.Log("[AccountManager]: Login Request Timed Out. Internet is Bad. Play offline.", Logger.Verbosity.ERROR, LogTag.Server);
			NetworkTest.FailedConnection();
		}
		else
		{
			Logger.Log("[AccountManager]: Login Failed with an Unknown response: "+Restful.Instance.ResponseCode+" Details: "+Restful.Instance.Details+". Play offline.", Logger.Verbosity.ERROR, LogTag.Server);
		}

		return true;
	}

	private void ProcessFailedGetData()
	{
		if(Restful.Instance.ResponseCode == "001")
		{
			Logger.Log("[AccountManager]: Player was not logged in before attemtping to get data. Log In now and queue the get data request for later.", 
			           Logger.Verbosity.WARN, 
			           LogTag.Server);
			ServerRequest serverRequest = mCurrentRequest;
			LogInFirst(serverRequest);
			return;
		}
		Logger.Log("[AccountManager]: Get Data Failed.", Logger.Verbosity.ERROR, LogTag.Server);
	}

	private void ProcessFailedPutData()
	{
		switch (Restful.Instance.ResponseCode)
		{
			case "001":
				Logger.Log("[AccountManager]: Player was not logged in before attemtping to get data. Log In now and queue the get data request for later.", 
				           Logger.Verbosity.WARN, 
				           LogTag.Server);
				ServerRequest serverRequest = mCurrentRequest;
				LogInFirst(serverRequest);
				break;
			case "002":
				break;
			default:
				break;
		}
	}

	private void ProcessFailedPurchases()
	{
		PurchaseRestRequest request = mCurrentRequest as PurchaseRestRequest;
		if(request == null)
		{
			Restful.Instance.SetConnectionDetails("700", "Purchase in Queue is null");
			Logger.Log("[AccountManager]: Purchase Request Failed: Purchase Details are null", Logger.Verbosity.ERROR, LogTag.Store);
		}
		else
		{
			Logger.Log("[AccountManager]: Purchase Request Failed - Transaction ID:"+request.TransactionID+" Certificate: "+request.Certificate+" Item: "+request.ItemID,
			           Logger.Verbosity.ERROR, LogTag.Store);
		}
		switch (Restful.Instance.ResponseCode)
		{
			case "001": 
				ServerRequest serverRequest = mCurrentRequest;
				LogInFirst(serverRequest);
				break;
			case "002":
				break;
			default:
			{
				bool retry = DoesPurchaseNeedRetry(Restful.Instance.ResponseCode);
				PurchaseManager.Instance.PurchaseValidator(false, request.ItemID, retry, request.TransactionID,null);
				if(Restful.Instance.Details != "{}")
				{
					try
					{
						var dictionary = JsonReader.Deserialize<Dictionary<string, object>>(Restful.Instance.Details);
						if(dictionary != null && dictionary.ContainsKey("gems"))
						{
							SyncGems((int)dictionary["gems"]);
						}
					}
					catch(Exception e)
					{
						Logger.Log("[AccountManager]: Bad response unable to parse: "+e.Message, Logger.Verbosity.ERROR, LogTag.Server);
					}
				}
				QueueFailedPurchases();
            }
			break;
		}

	}

	private void QueueFailedPurchases()
	{
		if(mPurchaseDetailsQueue != null && mPurchaseDetailsQueue.Count > 0)
		{
			while(mPurchaseDetailsQueue.Count>0)
			{
				PurchaseRestRequest pr = mPurchaseDetailsQueue.Dequeue();
				if(pr.ItemID != 0)
				{
					Logger.Log("[AccountManager]: Failing purchse "+pr.ItemID,
					           Logger.Verbosity.ERROR, LogTag.Server);
					PurchaseManager.Instance.PurchaseValidator(false, pr.ItemID, DoesPurchaseNeedRetry(Restful.Instance.ResponseCode), pr.TransactionID,null);
				}
			}
		}
	}
	#region LOGIN
	private bool ProcessLoginSuccess()
	{
		Globals.LastLoginResponse = "StatusCode: " + Restful.Instance.ResponseCode + " Details: " + Restful.Instance.Details;
		LoginRequest loginRequest = mCurrentRequest as LoginRequest;

		if (loginRequest == null)
		{
			Logger.Log("[AccountManager]: LogIn request is null.", Logger.Verbosity.WARN);
			return false;
		}

		if (!CheckResponse())
			return false;

		try
		{
			mLoginDetails = Data.DeserializeJsonString<LoginDetails>(Restful.Instance.Details);

			Logger.Log("[AccountManager]: LogIn Details set to Account: " + mLoginDetails.AccountId, Logger.Verbosity.DEBUG, LogTag.Data);
			mLoginDetails.SetFriendsProgress(Restful.Instance.Details);
			RecordLoginResponse(mLoginDetails);
			Logger.Log(mLoginDetails.ToString(), Logger.Verbosity.DEBUG);
		}
		catch (Exception e)
		{
			Restful.Instance.SetConnectionDetails("900", "Unable to Parse Login Details: " + e.Message);
			return false;
		}

		LoginType actualLoginType = loginRequest.LoginType;
		RecordLoginResult(Restful.Instance.ResponseCode, actualLoginType, "Successful Login");

        if (!string.IsNullOrEmpty(loginRequest.ServiceID))
		{
			HandleGameServiceLogin(loginRequest, out actualLoginType);
		}

		CheckABExclude(actualLoginType);

		mAccountType = actualLoginType == LoginType.FB || actualLoginType == LoginType.NEW_FB ? LoginType.FB : LoginType.DEVICE;

		if (actualLoginType == LoginType.NEW)
		{
			Logger.Log("[AccountManager]: This was a new device login.", Logger.Verbosity.DEBUG);
			HandleNewDeviceLogin();
		}
		else if (actualLoginType == LoginType.NEW_FB || actualLoginType == LoginType.FB)
		{
			Logger.Log("[AccountManager]: This was a Facebook Login. LoginRequest ID=" + loginRequest.FBID + " - mUsers.FBID=" + mUserIDs.FBID, Logger.Verbosity.DEBUG);
			HandleFacebookLogin(loginRequest.FBID);
		}

		Logger.Log("[AccountManager]: Log In Success: " + actualLoginType + " ID: " + GetSavedAccountString(), Logger.Verbosity.DEBUG, LogTag.Server);

		ProcessLoginDetails();
		mLoginComplete = true;
		return true;
	}

	private bool ProcessLogoutSuccess()
	{
		Logger.Log("[AccountManager]: Processing Log Out Success", Logger.Verbosity.DEBUG);
		mLoginDetails.Clear();
		
		lock(sDataLock)
		{
			mDirtyProfileData.Clear();
		}

		// Log out clears game save, sync outstanding progress
		Game.Instance.Progress.ClearProgress(true);

		return true;
	}

	private bool ProcessGetDataSuccess()
	{
		return true;
	}

	private bool ProcessPutDataSuccess()
	{
		mDirtyProfileData.Clear();
		return true;
	}

	private bool ProcessPurchaseSuccess()
	{
		if (Restful.Instance.Details == "{}")
		{
			Restful.Instance.SetConnectionDetails("800", "Response is empty");
			return false;
		}

		PurchaseRestRequest purchaseRequest = (PurchaseRestRequest)mCurrentRequest;
		ProfileResponse profileResponse = new ProfileResponse();
		try
		{
			profileResponse.ConvertFromString(Restful.Instance.Details);
			Logger.Log("[AccountManager]: Purchase Request Succeeded - Transaction ID:"+purchaseRequest.TransactionID+" Certificate: "+purchaseRequest.Certificate+" Item: "+purchaseRequest.ItemID, Logger.Verbosity.DEBUG, LogTag.Store);

			SyncGems(profileResponse.gems);
			PurchaseManager.Instance.PurchaseValidator(true, purchaseRequest.ItemID, false, purchaseRequest.TransactionID, purchaseRequest.Certificate);
			return true;
		}
		catch (Exception e)
		{
			Restful.Instance.SetConnectionDetails("700", "Unable to parse response\n" + e.ToString());
			return false;
		}
	}

	private bool ProcessLeaderboardSuccess()
	{
		if(Restful.Instance.Details == "{}")
		{
			Restful.Instance.SetConnectionDetails("800", "Details returned empty");
			return false;
		}

		try
		{
			mLeaderboardDetails.ConvertFromString(Restful.Instance.Details);

			foreach(var board in mLeaderboardDetails.LeaderBoards)
			{
				LeaderboardManager.AddToLeaderboard(board.Key, board.Value);
			}

			return true;
		}
		catch(Exception e)
		{
			Restful.Instance.SetConnectionDetails("700", "Unable to parse details: " + e.Message);
			return false;
		}
	}

	private bool ProcessAppsFlyerSuccess()
	{
		Logger.Log("[AccountManager]: Processing AppsFlyer Post Success",Logger.Verbosity.DEBUG);
		return true;
	}

	private bool ProcessGetInventorySuccess()
	{
		Logger.Log("[AccountManager]: Processing Get inventory success", Logger.Verbosity.DEBUG);
		if (Restful.Instance.Details == "{}")
		{
			Restful.Instance.SetConnectionDetails("800", "Details returned empty");
			return false;
		}
		ProfileResponse d = new ProfileResponse();
		try
		{
			d.ConvertFromString(Restful.Instance.Details);
		}
		catch (Exception e)
		{
			Restful.Instance.SetConnectionDetails("700", "Unable to parse response\n" + e.ToString());
			return false;
		}
		SyncGems(d.gems);
		return true;
	}
	#endregion
	#endregion
	#endregion



	#region LOGGING_METHODS
	private void OnRequestFailure(string i_code, string i_details)
	{
		Logger.Log("[AccountManager]: Request failure: " + i_code + " Details: " + i_details, Logger.Verbosity.ERROR, LogTag.Server);
	}

	private void OnRequestSuccess(string i_code, string i_details)
	{
		Logger.Log("[AccountManager]: Request success: " + i_code + " Details: " + i_details, Logger.Verbosity.DEBUG, LogTag.Server);
	}
	#endregion

	#region DEVICE_ID_SAVE/LOAD
	private sealed class UserIDsBinder : SerializationBinder
	{
		public override Type BindToType(string assemblyName, string typeName)
		{
			Type userDataType = typeof(ServerManager.UserSaveData);
			Type legacyDataType = typeof(ServerManager.LegacyUserSaveData);
			if (typeName == userDataType.FullName)
				return userDataType;
			if (typeName == legacyDataType.FullName)
				return legacyDataType;
			throw new SerializationException("Unexpected type in user id file: " + typeName);
		}
	}

	private bool SaveUserIDs(ServerManager.UserSaveData i_data)
	{
		string temp = Application.persistentDataPath + "/GameSave/";
		if (!Directory.Exists(temp))
			Directory.CreateDirectory(temp);

		temp = temp + sDeviceIDFile;

		try
		{
			BinaryFormatter formatter = new BinaryFormatter();

			using (FileStream stream = new FileStream(temp, FileMode.Create))
			{
				formatter.Serialize(stream, i_data);
			}

			return true;
		}
		catch(Exception e)
		{
			Logger.Log("[AccountManager]: Expection: "+ e.Message+" -- unable to serialize UserSaveData", Logger.Verbosity.ERROR, LogTag.Server);
			return false;
		}

	}
	
	private bool LoadUserIDs(ref ServerManager.UserSaveData o_userData)
	{
		Logger.Log("[AccoutManager]: Loading User Ids.", Logger.Verbosity.DEBUG, LogTag.Server);
		string temp = Application.persistentDataPath + "/GameSave/" + sDeviceIDFile;
		if (!File.Exists(temp))
		{
			Debug.Log("[AccountManager]: No UserID file find @ " + temp);
			return false;
		}

		o_userData = LoadUserData( temp );
		if(o_userData != null)
		{
			return true;
		}

		o_userData = LoadLegacyUserData( temp );
		if(o_userData != null)
		{
			return true;
		}

		// File is here but doesn't parse, set user to guest and reset the user IDs file.
		Logger.Log("[AccountManager]: Unable to parse userdata, setting to new login.", Logger.Verbosity.ERROR, LogTag.Server);
		mAccountType = LoginType.NONE;

		return false;
	}

	private ServerManager.UserSaveData LoadUserData( string path )
	{
		try
		{
			BinaryFormatter formatter = new BinaryFormatter();
			formatter.Binder = new UserIDsBinder();

			using (FileStream stream = new FileStream(path, FileMode.Open))
			{
				return (ServerManager.UserSaveData)formatter.Deserialize(stream);
			}
		}
		catch(Exception e)
		{
			Logger.Log("[AccountManager]: Unable to parse userdata to userdatawithservice.\nExpection: "+e.Message, Logger.Verbosity.WARN, LogTag.Server);
		
			return null;
		}
	}

	private ServerManager.UserSaveData LoadLegacyUserData( string path )
	{
		try
		{
			BinaryFormatter formatter = new BinaryFormatter();
			formatter.Binder = new UserIDsBinder();

			using (FileStream stream = new FileStream(path, FileMode.Open))
			{
				ServerManager.LegacyUserSaveData legacyData = (ServerManager.LegacyUserSaveData)formatter.Deserialize(stream);
        		return new ServerManager.UserSaveData(legacyData.DeviceID, legacyData.FBID){TrackerID = legacyData.TrackerID};
			}
		}
		catch (Exception e)
		{
			Logger.Log("[AccountManager]: Unable to parse userdata to userdata.\nExpection: " + e.Message, Logger.Verbosity.WARN, LogTag.Server);

			return null;
		}
	}
	#endregion

	private void SyncGems(int i_serverGems)
	{
		int addGems = i_serverGems - Inventory.Instance.CountOf(RCRID.Gem);
		Inventory.Add(RCRID.Gem, addGems);
		Inventory.Instance.Save();
	}

	private void HandleNewDeviceLogin()
	{
		mUserIDs.DeviceID=mLoginDetails.AccountId;
		SaveUserIDs(mUserIDs);
        TelemetryManager.ProcessNewAccountAssigned(TimeKeeper.UtcDay);
	}

	private void HandleFacebookLogin(string fbid)
	{
		mUserIDs.FBID = fbid;
		if(!SaveUserIDs(mUserIDs))
		{
			Logger.Log("[AccountManager]: Warning: Unable to save FB id: " + fbid, Logger.Verbosity.ERROR,LogTag.Data);
		}
	}

	private void HandleGameServiceLogin(LoginRequest loginRequest, out LoginType actualLoginType)
	{
		Logger.Log("[AccountManager]: HandleGameServiceLogin", Logger.Verbosity.DEBUG, LogTag.Default);
		actualLoginType = loginRequest.LoginType;
		if(string.IsNullOrEmpty(loginRequest.ServiceID))
		{
			return;
		}

		if (loginRequest.LoginType == LoginType.NEW && mLoginDetails.registering)
        {
            return;
        }

        if (loginRequest.LoginType == LoginType.NEW_FB)
		{
			return;
		}

		string savedAccountString = null;
		if(!string.IsNullOrEmpty(mUserIDs.FBID))
		{
			savedAccountString = mUserIDs.FBID;
		}
		else if(!string.IsNullOrEmpty(mUserIDs.DeviceID))
		{
			savedAccountString = mUserIDs.DeviceID;
		}

		bool needsAccountChange = false;

		// check if associated account exists and is different than current
		if(mLoginDetails.AccountId != savedAccountString)
		{
			needsAccountChange = true;
		}

		if(needsAccountChange)
		{
			if(!string.IsNullOrEmpty(savedAccountString))
			{
				SaveLoadManager.Instance.ForceSaveImmediate();
				SaveLoadManager.Instance.BackupSaveData(savedAccountString);
			}

			if(!string.IsNullOrEmpty(mLoginDetails.AccountId))
			{
				SaveLoadManager.Instance.ClearSaveImmediate();
				lock(sDataLock)
				{
					mDirtyProfileData.Clear();
				}

				bool isGameInitialized = Game.Instance.Initialized && Game.Instance.Progress != null;
				if(isGameInitialized)
				{
					bool syncBeforeClear = false;
					Game.Instance.Progress.ClearProgress(syncBeforeClear);
				}

				bool restored = SaveLoadManager.Instance.RestoreSaveDataFromBackup(mLoginDetails.AccountId);
				if(restored && isGameInitialized)
				{
					Game.Instance.Progress.UpdateAllProgress();

					if(Game.Instance.CurrentState == GameState.Map)
					{
						Game.Instance.ResetMap();
					}
				}
				if(isGameInitialized)
				{
					Game.Instance.Progress.SyncServerProgress();
					DailyLoginManager.Instance.AccountChange();
				}
			}
		}

		// save new account
		mUserIDs.ServiceIDAssociation = GetServiceAssociationString(loginRequest.ServiceID, mLoginDetails.AccountId);
		
		if(mLoginDetails.account_type.Equals("device", StringComparison.OrdinalIgnoreCase))
		{
			if(mLoginDetails.registering)
			{
				actualLoginType = LoginType.NEW;
			}
			else
			{
				actualLoginType = LoginType.DEVICE;
				if(mUserIDs.DeviceID != mLoginDetails.AccountId)
				{
					mUserIDs.DeviceID = mLoginDetails.AccountId;
					mUserIDs.FBID = null;
					SaveUserIDs(mUserIDs);
				}
			}
		}
		else if(mLoginDetails.account_type.Equals("facebook", StringComparison.OrdinalIgnoreCase))
		{
			if(mLoginDetails.registering)
			{
				actualLoginType = LoginType.NEW_FB;
			}
			else
			{
				actualLoginType = LoginType.FB;
				if(mUserIDs.FBID != mLoginDetails.AccountId)
				{
					mUserIDs.FBID = mLoginDetails.AccountId;
					SaveUserIDs(mUserIDs);
				}
			}
		}
	}

	private string GetSavedAccountString()
	{
		if(!string.IsNullOrEmpty(mUserIDs.FBID))
		{
			return mUserIDs.FBID;
		}
		else if(!string.IsNullOrEmpty(mUserIDs.DeviceID))
		{
			return mUserIDs.DeviceID;
		}
		return string.Empty;
	}

	private string GetServiceAssociationString(string serviceID, string accountString)
	{
		System.Char separator = '#';
		string associationString = string.Format("{0}{1}{2}",serviceID,separator,accountString);
		return associationString;
	}

	private string GetServiceIDFromAssociationString(string associationString)
	{
		System.Char[] separator = {'#'};
		string[] split = associationString.Split(separator);
		if(split.Length < 1)
		{
			return null;
		}
		return split[0];
	}

	private bool CheckResponse()
	{
		if (Restful.Instance.Details == "{}")
		{
			Logger.Log("[AccountManager]: Request Responce details are empty.", Logger.Verbosity.DEBUG);
			Restful.Instance.SetConnectionDetails("800", "Details returned empty");
			return false;
		}
		return true;
	}

	private bool CheckABExclude(LoginType type)
	{
		if(type == LoginType.NEW && GameUtils.BeatLevelOne())
		{
			Logger.Log("[AccountManager]: This user is excluded from AB tests, from now until FOREVER!", Logger.Verbosity.DEBUG);
			SaveUtils.SetABExclude();
			Globals.ABTestExclude = true;
			return true;
		}
		return false;
	}

	private bool VerifyDirtyData()
	{
		var matching = new List<string>();
		foreach(KeyValuePair<string, int> level in mDirtyProfileData.level_scores)
		{
			if(mLoginDetails.profile.level_scores.ContainsKey(level.Key)
			   && mLoginDetails.profile.level_scores[level.Key] == level.Value)
			{
				matching.Add(level.Key);
			}
		}
		for(int i = 0; i < matching.Count; i++)
		{
			mDirtyProfileData.level_scores.Remove(matching[i]);
		}
		matching.Clear();
		foreach(KeyValuePair<string, int> pack in mDirtyProfileData.packs)
		{
			if(mLoginDetails.profile.packs.ContainsKey(pack.Key)
			   && mLoginDetails.profile.packs[pack.Key] == pack.Value)
			{
				matching.Add(pack.Key);
			}
		}
		for(int i = 0; i < matching.Count; i++)
		{
			mDirtyProfileData.packs.Remove(matching[i]);
		}

		if(!String.IsNullOrEmpty(mDirtyProfileData.blob))
		{
			return true;
		}

		if (mDirtyProfileData.level_scores.Count == 0
		    && mDirtyProfileData.packs.Count == 0)
		{
			return false;
		}
		return true;
	}

	private bool ProcessLoginDetails()
	{
		if (mLoginDetails == null || mLoginDetails.profile == null)
		{
			Debug.LogError("[AccountManager]: Login Details is null after successful login.");
			return false;
		}

		try
		{
			Game.Instance.ABTag = mLoginDetails.Tag;

			// store time
			DateTime serverTime = mLoginDetails.TimeStamp;
			if(serverTime != default(DateTime))
			{
				Globals.ServerLoginTime = serverTime;
				TimeKeeper.PlayerLogin(serverTime);
				DailyLoginManager.Instance.SetTime(serverTime);
			}

			RefreshManager.Instance.SetManifestChangedTimes(mLoginDetails.ManifestChangeTime, mLoginDetails.RedirectChangeTime);

			BlobUtil.SetDataBlobFromServer(mLoginDetails.profile.blob);

			string savedAccountString = GetSavedAccountString();
			bool inventoryRestored = SaveUtils.GetRestoredInventoryBackup(savedAccountString);
			if(!inventoryRestored)
			{
				Logger.Log("[AccountManager]: Trying to restore inventory from backup.", Logger.Verbosity.WARN, LogTag.Data);
				BlobUtil.RestoreFromInventoryBackup();
				SaveUtils.SetRestoredInventoryBackup(savedAccountString);
			}

			int addGems = mLoginDetails.profile.gems - Inventory.Instance.CountOf(RCRID.Gem);
			if(addGems != 0)
			{
				Inventory.Add(RCRID.Gem, addGems);
			}
			Inventory.Instance.Save();

			if (FacebookManager.Instance.IsActiveLoggedIn && mLoginDetails.friends.friends_max_levels.Count > 0)
			{
				FacebookManager.Instance.UpdateFriendHighScores(mLoginDetails.friends.friends_max_levels);
			}

			SpecialCases(mLoginDetails.profile.level_scores);
        }
		catch (Exception e)
		{
			Debug.LogError("[AccountManager]: An Error Occured While Processing the Login Details\n" + e.Message);
			return false;
		}

		return true;
	}

	private void SpecialCases(Dictionary<string, int> levelScores)
	{
		if (levelScores.ContainsKey(10303.ToString()))
		{
			if (levelScores.ContainsKey(10304.ToString()))
			{
				HandleDailyLogin(levelScores[10303.ToString()], levelScores[10304.ToString()]);
			}
		}

		if (levelScores.ContainsKey(10300.ToString()))
		{
			HandleRetention(levelScores[10300.ToString()]);
		}
	}

	private void HandleRetention(int score)
	{
		int localHighest = SaveUtils.GetLevelSaveData(10300L).Score;

		int maxStreak = Mathf.Max(RetentionManager.ConvertToStreak(score), RetentionManager.ConvertToStreak(localHighest));

		if (maxStreak == 0)
		{
			return;
		}

		DailyLoginManager.Instance.ConvertRetentionStreak(maxStreak);
		if (mDirtyProfileData.level_scores.ContainsKey(10300.ToString()))
		{
			mDirtyProfileData.level_scores[10300.ToString()] = 0;
		}
	}

	private void HandleDailyLogin(int date, int days)
	{
		DailyLoginManager.Instance.ServerDetails(date, days);
	}

	private LoginType GetLoginRequestType()
	{
		if (!string.IsNullOrEmpty(mUserIDs.FBID))
            return LoginType.FB;
		else if (!string.IsNullOrEmpty(mUserIDs.DeviceID))
            return LoginType.DEVICE;
		else
            return LoginType.NONE;
	}

	
	private static object sDataLock = new object();
}
