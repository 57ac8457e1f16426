/*
 * Holds the client's server-side state as a lazily created singleton: login details, profile,
 * leaderboard, a queue of purchase requests, pending callbacks, and local level and pack changes
 * not yet sent. Accessors derive status from that state. Being logged in means both session tokens
 * are present, being dirty means pending levels or packs exist, and DirtyPUTType maps those to a
 * ProfileResponse.eInclude. Nested classes carry the IDs saved for a user, full save payloads,
 * login parameters, and a failed save kept with its include type.
 */
using UnityEngine;
using System.Collections;
using JsonFx.Json;
using System.Collections.Generic;
using REST;
using System;

//--------------------------------------------------------------------------//
#region SERVER MANAGER
public class ServerManager
{
    //--------------------------------------------------------------------------//
    [System.Serializable]
    public class UserSaveData
    {
        public string DeviceID;
        public string FBID;
        public string TrackerID;
        public string ServiceIDAssociation;

        public UserSaveData()
        {
            DeviceID = null;
            FBID = null;
            TrackerID = null;
            ServiceIDAssociation = null;
        }

        public UserSaveData(string i_id, string i_fb)
        {
            DeviceID = i_id;
            FBID = i_fb;
            TrackerID = null;
            ServiceIDAssociation = null;
        }
    }

    [System.Serializable]
    public class LegacyUserSaveData
    {
        /// <summary>
        /// Has the same fields as UserSaveData except ServiceIDAssociation.
        /// </summary>
        public string DeviceID;
        public string FBID;
        public string TrackerID;

        public LegacyUserSaveData()
        {
            DeviceID = null;
            FBID = null;
            TrackerID = null;
        }

        public LegacyUserSaveData(string i_id, string i_fb)
        {
            DeviceID = i_id;
            FBID = i_fb;
            TrackerID = null;
        }
    }

    public class SendRequestFull
    {
        public Dictionary<string, int> LevelScores;
        public Dictionary<string, int> Packs;

        /// <summary>
        /// The default constructor gives empty dictionaries, while the other one keeps the caller's
        /// references.
        /// </summary>
        public SendRequestFull()
        {
            LevelScores = new Dictionary<string, int>();
            Packs = new Dictionary<string, int>();
        }

        public SendRequestFull(Dictionary<string, int> i_levelScores, Dictionary<string, int> i_packs)
        {
            LevelScores = i_levelScores;
            Packs = i_packs;
        }
    }

    private class LoginRequest
    {
        public LoginType Type;

        public string FBID;
        public string AccessToken;
        public string FriendsCSV;

        public bool Migrate;
        public bool CreateAccount;

        public LoginRequest() { }
        /// <summary>
        /// Type is left at LoginType's default value, and FBID and FriendsCSV stay null in every
        /// constructor.
        /// </summary>
        public LoginRequest(bool i_create, bool i_migrate, string i_at)
        {
            CreateAccount = i_create;
            Migrate = i_migrate;
            AccessToken = i_at;
        }

        public LoginRequest(LoginType i_type, bool i_create, bool i_migrate, string i_at)
        {
            Type = i_type;
            CreateAccount = i_create;
            Migrate = i_migrate;
            AccessToken = i_at;
        }

    }

    private class FailedPutRequest
    {
        /// <summary>
        /// Data has no fixed runtime type; Type records which eInclude section it belongs to.
        /// </summary>
        public System.Object Data;
        public ProfileResponse.eInclude Type;

        public FailedPutRequest(System.Object i_data, ProfileResponse.eInclude i_type)
        {
            Data = i_data;
            Type = i_type;
        }
    }

    public delegate void Callback(string code, string details);
    public delegate void RequestCallback();
    public delegate void ResultCallback(bool i_result);

    #endregion

    //--------------------------------------------------------------------------//
    #region VALUES
    private static ServerManager sInstance;
    private Restful mREST;
    private LoginResponse mLoginDetails;
    private ProfileResponse mProfileDetails;
    private LeaderBoardResponse mLeaderboardDetails;
    private Queue<PurchaseRestRequest> mPurchaseDetailsQueue;

    private Queue<RequestCallback> mRequestQueue;
    private Callback mSuccessCallback;
    private Callback mFailedCallback;
    private ResultCallback mResultCallback;

    /// <summary>
    /// Level and pack changes waiting to be sent; IsDirty and DirtyPUTType read only their counts.
    /// </summary>
    private Dictionary<string, int> mDirtyLevelData;
    private Dictionary<string, int> mDirtyPackData;
    private FailedPutRequest mFailedRequest;
    private LoginRequest mFailedLogin;

    private static string sDirtyFileName = "DirtyFile.json";
    private static string sDeviceIDFile = "DeviceIDs.txt";
    private Restful.eRequestType mRequestType;
    private UserSaveData mUserIDs;
    private LoginType mLoginType;

    private bool mInProgress;
    private bool mCanMoveOn;
    private bool mLoginComplete;

    private static System.Object sDataLock = new System.Object();

    private LoginType mAccountType;
    #endregion

    //--------------------------------------------------------------------------//
    #region ACCESSORS
    public bool InProgress { get { return mInProgress; } }
    public Restful RESTAPI { get { return mREST; } }
    public ProfileResponse Profile { get { return mProfileDetails; } }
    public string DeviceID { get { return mUserIDs.DeviceID; } }
    public string FBID { get { return mUserIDs.FBID; } }
    public string TrackerID { get { return mUserIDs.TrackerID; } }

    public LoginType LogType { get { return mLoginType; } }


    /// <summary>
    /// Requires both a live session and a stored FBID, so an empty FBID counts as not using it.
    /// </summary>
    public bool UsingFBIDForLogin { get { return IsLoggedIn && !string.IsNullOrEmpty(mUserIDs.FBID); } }

    /// <summary>
    /// Logged in means both the CSRF token and the session ID are non-empty, and mLoginDetails
    /// itself must not be null when this is read.
    /// </summary>
    public bool IsLoggedIn { get { return !string.IsNullOrEmpty(mLoginDetails.Csrftoken) && !string.IsNullOrEmpty(mLoginDetails.SessionID); } }
    /// <summary>
    /// Reads the friends dictionary directly, so mProfileDetails and its friends_max_levels must be
    /// set first, unlike HasProfileDetails, which checks for null.
    /// </summary>
    public bool HasFriendsLevelList { get { return mProfileDetails.friends_max_levels.Count > 0; } }

    /// <summary>
    /// True when the flag has been set, or when a session and a complete profile both exist.
    /// </summary>
    public bool CanMoveOn { get { return mCanMoveOn || (IsLoggedIn && HasProfileDetails); } }
    public bool LogInComplete { get { return mLoginComplete; } }

    public bool IsDirty
    {
        get
        {
            if (mDirtyLevelData.Count > 0)
                return true;

            if (mDirtyPackData.Count > 0)
                return true;

            return false;
        }
    }

    public ProfileResponse.eInclude DirtyPUTType
    {
        get
        {
           

            // Both counts non-empty gives FULL. For example, 2 dirty levels and 0 packs gives
            // LEVEL, 0 and 3 gives PACKS, and 0 and 0 gives NONE.
            if (mDirtyLevelData.Count > 0 && mDirtyPackData.Count > 0)
                return ProfileResponse.eInclude.FULL;
            else if (mDirtyLevelData.Count > 0)
                return ProfileResponse.eInclude.LEVEL;
            else if (mDirtyPackData.Count > 0)
                return ProfileResponse.eInclude.PACKS;
            else
                return ProfileResponse.eInclude.NONE;
        }
    }

    public bool HasProfileDetails
    {
        get
        {
            if (mProfileDetails == null)
                return false;

            // A profile built by ProfileResponse's default constructor passes, while one built
            // with null dictionaries does not.
            return mProfileDetails.friends_max_levels != null && mProfileDetails.level_scores != null && mProfileDetails.packs != null;
        }
    }
    #endregion

    //--------------------------------------------------------------------------//
    #region MANAGER FUNCTIONS
    public static ServerManager Instance 
    {
        get
        {
            // The instance is created on first access and the same one is returned after that.
            if (sInstance == null)
                sInstance = new ServerManager();

            return sInstance;
        }
    }
    
    /// <summary>
    /// Assigns nothing, so every field keeps its default value and must be filled before any
    /// accessor that dereferences it is read.
    /// </summary>
    private ServerManager()
    {

    }
    #endregion

    #region HELPERS

    public void PostObject(string fileName)
    {
    }
    #endregion
}
