/*
 * Wraps the Facebook SDK in a singleton that is created on first use. Initialize starts the SDK
 * and, for a user who is already logged in, loads the profile and friends. Login asks for read
 * permissions, loads the profile and friends, and then hands the token to AccountManager.
 * HandleServerLogin or CancelFBLogin finishes the login by calling the stored success or fail
 * callback once and clearing both. Friends are merged by id from Graph results and from the
 * server's per-level friend lists, and their pictures fill in as requests return.
 */
using System;
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;

/// <summary>
/// Facebook login and social data over the Facebook SDK: the player's token and profile, their friends and
/// the highest level each reached, and sharing quotes to the feed.
/// </summary>
public class FacebookManager
{
    /// <summary>
    /// The read permissions requested at login.
    /// </summary>
    private static readonly List<string> Permissions = new List<string> { "public_profile", "email", "user_friends" };
    private const string ProfileQuery = "/me?fields=id,name";
    private const string FriendsQuery = "/me/friends?fields=id,name,picture.type(large)&limit=100";
    /// <summary>
    /// Granted only once, guarded by the flag in the save.
    /// </summary>
    private const int LoginRewardGems = 50;

    private static FacebookManager _instance;
    private List<FacebookFriend> mFriends = new List<FacebookFriend>();
    private Dictionary<PictureSize, Texture2D> mPictures = new Dictionary<PictureSize, Texture2D>();
    private string mProfileName = string.Empty;
    private Action mLoginSuccess;
    private Action mLoginFail;
    private Action mLogoutDone;

    public static FacebookManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new FacebookManager();
            }
            return _instance;
        }
    }

    #region Properties
    /// <summary>
    /// True from Login until the server login succeeds or CancelFBLogin runs.
    /// </summary>
    public bool ProcessingLogIn { get; private set; }

    public AccessToken Token
    {
        get { return AccessToken.CurrentAccessToken; }
    }

    public bool IsActiveLoggedIn
    {
        get { return FB.IsInitialized && FB.IsLoggedIn && Token != null; }
    }

    public bool IsAccountLoggedIn
    {
        // Also requires that the game account itself was logged in through Facebook.
        get { return IsActiveLoggedIn && AccountManager.Instance.IsLoggedIn && AccountManager.Instance.AccountType == LoginType.FB; }
    }

    public bool HasCollectedGems
    {
        get { return SaveUtils.CollectedFacebookLoginReward(); }
    }

    public bool HasAvatarTexture
    {
        // True once at least one profile picture request has returned a texture.
        get { return IsActiveLoggedIn && mPictures.Count > 0; }
    }

    public string UserID
    {
        get { return Token != null ? Token.UserId : string.Empty; }
    }

    public string FBProfileName
    {
        get { return mProfileName; }
    }

    public FacebookFriend[] FriendsArray
    {
        get { return mFriends.ToArray(); }
    }

    public int FriendsCount
    {
        get { return mFriends.Count; }
    }

    /// <summary>
    /// The friends' ids joined with commas.
    /// </summary>
    public string FriendCSVList
    {
        get
        {
            string[] ids = new string[mFriends.Count];
            for (int i = 0; i < mFriends.Count; i++)
            {
                ids[i] = mFriends[i].AccountID;
            }
            return string.Join(",", ids);
        }
    }
    #endregion

    public bool Initialize()
    {
        // The callback runs when the SDK has finished starting; this method returns true without
        // waiting for it.
        FB.Init(delegate
        {
            if (FB.IsLoggedIn)
            {
                FB.ActivateApp();
                LoadProfile();
                // No follow-up is passed, so no server login starts here.
                LoadFriends(null);
            }
        });
        return true;
    }

    public void OnApplicationPause(bool paused)
    {
        // On resume, the app is activated again if the SDK is ready.
        if (!paused && FB.IsInitialized)
        {
            FB.ActivateApp();
        }
    }

    #region Login
    public void Login(Action success, Action fail)
    {
        ProcessingLogIn = true;
        // A second Login before the first finishes replaces these callbacks.
        mLoginSuccess = success;
        mLoginFail = fail;
        FB.LogInWithReadPermissions(Permissions, HandleLoginResult);
    }

    private void HandleLoginResult(ILoginResult result)
    {
        // A cancel, an error or a missing token all count as failure: the SDK session is logged
        // out and the fail callback runs.
        if (result == null || result.Cancelled || !string.IsNullOrEmpty(result.Error) || result.AccessToken == null)
        {
            Logger.Log("[Facebook]: Login did not complete" + (result != null && result.Error != null ? ": " + result.Error : "."), 2, LogTag.Server);
            TelemetryManager.ProcessFBLogin(false);
            CancelFBLogin();
            return;
        }
        TelemetryManager.ProcessFBLogin(true);
        // The token string is taken now, for the server login that runs after the friends request
        // returns.
        string token = result.AccessToken.TokenString;
        LoadProfile();
        // The done callback runs whether or not the friends request succeeded, so the server login
        // always follows.
        LoadFriends(delegate
        {
            List<ServerRequestCallback> callbacks = new List<ServerRequestCallback>();
            callbacks.Add(HandleServerLogin);
            AccountManager.Instance.LogInFromFacebook(token, callbacks);
        });
    }

    private void HandleServerLogin(bool success)
    {
        if (!success)
        {
            CancelFBLogin();
            return;
        }
        ProcessingLogIn = false;
        // The flag is saved before the gems are given, so the reward is handed out once.
        if (!SaveUtils.CollectedFacebookLoginReward())
        {
            SaveUtils.CollectFBReward();
            Inventory.GiveBonusReward(RCRID.Gem, LoginRewardGems, ItemSource.FBLogin, "FacebookLogin");
        }
        // Both callbacks are cleared before the success callback is invoked, so a Login made from
        // inside it keeps its own callbacks.
        Action done = mLoginSuccess;
        mLoginSuccess = null;
        mLoginFail = null;
        if (done != null) done();
    }

    public void CancelFBLogin()
    {
        ProcessingLogIn = false;
        if (FB.IsLoggedIn)
        {
            FB.LogOut();
        }
        Action fail = mLoginFail;
        mLoginSuccess = null;
        mLoginFail = null;
        if (fail != null) fail();
    }

    public void Logout(Action onLoggedOut)
    {
        // Read before logging out, to pick the path that finishes the logout.
        bool accountWasFacebook = AccountManager.Instance.AccountType == LoginType.FB;
        mLogoutDone = onLoggedOut;
        FB.LogOut();
        mFriends.Clear();
        mPictures.Clear();
        mProfileName = string.Empty;
        if (accountWasFacebook)
        {
            AccountManager.Instance.LogoutFromFacebook();
        }
        else
        {
            // Without a Facebook game account, the logout finishes right away.
            EndLogOut(true);
        }
    }

    public void EndLogOut(bool success)
    {
        Logger.Log("[Facebook]: Log out finished: " + success, 1, LogTag.Server);
        Action done = mLogoutDone;
        mLogoutDone = null;
        if (done != null) done();
    }
    #endregion

    #region Friends
    /// <summary>
    /// The player's name and pictures from the Graph API.
    /// </summary>
    private void LoadProfile()
    {
        // The name is stored only if the Graph result has one; on failure the previous name stays.
        FB.API(ProfileQuery, HttpMethod.GET, delegate(IGraphResult result)
        {
            if (result == null || !string.IsNullOrEmpty(result.Error) || !result.ResultDictionary.ContainsKey("name"))
            {
                Logger.Log("[Facebook]: Profile not loaded" + (result != null && result.Error != null ? ": " + result.Error : "."), 2, LogTag.Server);
                return;
            }
            mProfileName = (string)result.ResultDictionary["name"];
        });
        // Each picture is stored by size as it arrives; a failed request leaves that size absent.
        LoadPicture("me", PictureSize.normal, delegate(Texture2D picture) { mPictures[PictureSize.normal] = picture; });
        LoadPicture("me", PictureSize.large, delegate(Texture2D picture) { mPictures[PictureSize.large] = picture; });
    }

    /// <summary>
    /// The player's friends who play, with their names, picture URLs and pictures; then the highest levels the last login gave for them.
    /// </summary>
    private void LoadFriends(Action done)
    {
        FB.API(FriendsQuery, HttpMethod.GET, delegate(IGraphResult result)
        {
            if (result == null || !string.IsNullOrEmpty(result.Error) || !result.ResultDictionary.ContainsKey("data"))
            {
                Logger.Log("[Facebook]: Friends not loaded" + (result != null && result.Error != null ? ": " + result.Error : "."), 2, LogTag.Server);
            }
            else
            {
                // The Graph response is read as a list of dictionaries, one per friend.
                List<object> data = (List<object>)result.ResultDictionary["data"];
                for (int i = 0; i < data.Count; i++)
                {
                    Dictionary<string, object> entry = (Dictionary<string, object>)data[i];
                    FacebookFriend loaded = new FacebookFriend((string)entry["id"], (string)entry["name"]);
                    if (entry.ContainsKey("picture"))
                    {
                        // The picture URL is nested under picture, then data, then url.
                        Dictionary<string, object> picture = (Dictionary<string, object>)((Dictionary<string, object>)entry["picture"])["data"];
                        loaded.AddUrl(PictureSize.large, (string)picture["url"]);
                    }
                    // A friend already in the list, for example one added from the server's level
                    // lists with no name, is merged through CompareValues rather than added twice.
                    FacebookFriend friend = GetFriendWithFBID(loaded.AccountID);
                    if (friend == null)
                    {
                        friend = loaded;
                        mFriends.Add(friend);
                    }
                    else
                    {
                        friend.CompareValues(loaded);
                    }
                    // friend is declared inside the loop, so each callback captures its own
                    // friend.
                    LoadPicture(friend.AccountID, PictureSize.large, delegate(Texture2D texture) { friend.AddTexture(PictureSize.large, texture); });
                }
                Logger.Log("[Facebook]: " + mFriends.Count + " friends: " + FriendCSVList, 1, LogTag.Server);
                // High levels are applied after the friend list is loaded, so they land on the
                // loaded entries.
                if (AccountManager.Instance.HasFriendsLevelList)
                {
                    UpdateFriendHighScores(AccountManager.Instance.Login.friends.friends_max_levels);
                }
            }
            // Runs on success and on failure alike.
            if (done != null) done();
        });
    }

    private void LoadPicture(string id, PictureSize size, Action<Texture2D> loaded)
    {
        FB.API("/" + id + "/picture?type=" + size, HttpMethod.GET, delegate(IGraphResult result)
        {
            if (result != null && string.IsNullOrEmpty(result.Error) && result.Texture != null)
            {
                loaded(result.Texture);
            }
        });
    }

    public FacebookFriend GetFriendWithFBID(string id)
    {
        for (int i = 0; i < mFriends.Count; i++)
        {
            if (mFriends[i].AccountID == id) return mFriends[i];
        }
        return null;
    }

    public FacebookFriend[] GetFriendsAtHighLevel(int levelOrder)
    {
        List<FacebookFriend> friends = new List<FacebookFriend>();
        for (int i = 0; i < mFriends.Count; i++)
        {
            if (mFriends[i].HighLevel == levelOrder) friends.Add(mFriends[i]);
        }
        return friends.ToArray();
    }

    /// <summary>
    /// The server sends, per level order, the ids of the friends whose highest level it is.
    /// </summary>
    public void UpdateFriendHighScores(Dictionary<string, List<string>> friendsMaxLevels)
    {
        foreach (KeyValuePair<string, List<string>> level in friendsMaxLevels)
        {
            int order;
            // Keys that are not integers are skipped.
            if (!int.TryParse(level.Key, out order)) continue;
            for (int i = 0; i < level.Value.Count; i++)
            {
                FacebookFriend friend = GetFriendWithFBID(level.Value[i]);
                if (friend == null)
                {
                    // An id the list doesn't hold yet is added with an empty name.
                    friend = new FacebookFriend(level.Value[i], string.Empty);
                    mFriends.Add(friend);
                }
                // A friend listed under several keys keeps the last one enumerated.
                friend.HighLevel = order;
            }
        }
    }

    public Texture2D GetProfilePictureBySize(PictureSize size)
    {
        Texture2D picture;
        mPictures.TryGetValue(size, out picture);
        return picture;
    }
    #endregion

    public void ShareQuote(long quoteId)
    {
        PhraseData data = QuoteManager.Instance.GetQuoteById(quoteId).Data;
        string link = Game.Instance.Tuning != null ? Game.Instance.Tuning.URL.InviteFriendsURL : null;
        string message = Game.Instance.Tuning != null ? Game.Instance.Tuning.URL.FacebookMessage : string.Empty;
        // The quote text is put in quotation marks with '^' replaced by spaces; the link is null
        // when no URL is configured.
        FB.FeedShare(string.Empty, string.IsNullOrEmpty(link) ? null : new Uri(link), "\"" + data.Full.Replace('^', ' ') + "\"", data.Source, message, null, string.Empty,
            delegate(IShareResult result)
            {
                Logger.Log("[FacebookManager]: Share of quote " + quoteId + (result == null ? " got no answer" : result.Cancelled ? " cancelled"
                    : !string.IsNullOrEmpty(result.Error) ? " failed: " + result.Error : " shared"), 1, LogTag.Default);
                // Only shares that were neither cancelled nor failed are counted and reported.
                if (result != null && !result.Cancelled && string.IsNullOrEmpty(result.Error))
                {
                    SaveUtils.IncTotalShareCount();
                    TelemetryManager.ProcessShareQuote(data, SocialPlatform.Facebook, "FeedShare", "QuoteBrowser");
                }
            });
    }
}
