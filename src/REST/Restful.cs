/*
 * Sends the game's HTTP calls to one server, one tracked request at a time, through a lazily
 * created singleton. Public request methods reset the timer and call the private HttpWebRequest
 * dispatcher. The dispatcher builds the request with CreateHttpWebRequest, attaches cookies and
 * the CSRF header, and stores the payload on a fresh RequestState. Requests that carry a body go
 * through StreamToServer to HttpResponseCallback; the others go straight to HttpResponseCallback.
 * The callbacks write the status code and body into shared fields and then mark the state
 * Finished, which callers read through Finisihed, ResponseCode and Details. Update must be fed
 * elapsed time so the backup timeout can drop a stalled request.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Security;
using System.IO;
using System.Text;
using System.Threading;
using System.Security.Cryptography.X509Certificates;
using UnityEngine;
using REST;

namespace REST
{
    /// <summary>
    /// Holds at most one tracked request in mRequestState. Results land in mResponse and mDetails,
    /// which both the thread-pool callbacks and NonAsyncUpdateProfile overwrite.
    /// </summary>
    public class Restful
    {
        /// <summary>
        /// Created on the first read of Instance; the private constructor stops any other instance
        /// being made.
        /// </summary>
        private static Restful sInstance = null;

        //=======================================
        // Types
        //=======================================
        
        public enum eRequestType
        {
            /// <summary>
            /// Chooses the branch in the HttpWebRequest dispatcher and the payload in
            /// StreamToServer. LOGOUT, GETDATA, LEADERBOARD and INVENTORY start the response
            /// directly and send no body; the rest write a body first.
            /// </summary>
            LOGIN,
            LOGOUT,
            PUTDATA,
            GETDATA,
            PURCHASE,
            LEADERBOARD,
            APPSFLYER,
            INVENTORY,
            MANIFEST,
            UPLOAD
        };

        //=======================================
        // Private Data Members
        //=======================================
    
        private const float cRequestTimeout = 10.0f;
        static private string sURL = (Environment.GetEnvironmentVariable("GAME_SERVER_URL") ?? "https://game-server.example").TrimEnd('/');
        /// <summary>
        /// Joined with sNetworkPass as "user:pass" and sent as the Basic Authorization header on
        /// every request built by CreateHttpWebRequest.
        /// </summary>
        static private string sNetworkUser = "<network-user>";
        static private string sNetworkPass = "<network-password>";
        /// <summary>
        /// Milliseconds for each thread-pool wait on an async stage, so 4000 is 4 s per stage. This
        /// is shorter than the 10 s frame-driven backup in Update.
        /// </summary>
        static private int sTimeout = 4000;

        /// <summary>
        /// The request currently tracked. Null means idle, which makes Finisihed report true and
        /// RequestType report LOGIN. It is replaced on every dispatch and cleared by the backup
        /// timeout in Update.
        /// </summary>
        private RequestState mRequestState = null;
        private IAsyncResult mAsync = null;

        /// <summary>
        /// Response body text on success or HTTP error, or an exception message when no response
        /// arrived.
        /// </summary>
        private string mDetails = null;
        /// <summary>
        /// HTTP status code as a string, such as "200" or "404", or "000" when the request failed
        /// before any response existed.
        /// </summary>
        private string mResponse = null;
        /// <summary>
        /// Seconds summed by Update since the timer was last reset. Only the methods that check for
        /// a busy request reset it.
        /// </summary>
        private float mRequestTime = 0.0f;

        //=======================================
        // Delegates
        //=======================================

        private delegate void ResponseCallback(IAsyncResult i_ar);

        /// <summary>
        /// Passed as the async state to BeginGetRequestStream, BeginGetResponse and every timeout
        /// registration, so each callback receives the request it was started for. Only the payload
        /// field matching Type is filled.
        /// </summary>
        private class RequestState
        {
            public HttpWebRequest HttpRequest;
            public HttpWebResponse HttpResponse;
            public RequestLoginContainer LoginRequest;
            public ProfileResponse ProfileResponseData;
            public PurchaseRestRequest PurchaseData;
            public LeaderBoardResponse LeaderBoard;
            public AppsFlyerResponse AppsFlyerData;
            public ManifestUpdateResponse ManifestUpdateData;
            public string FileUpload;

            /// <summary>
            /// Label of the async stage now pending; it is written into the timeout log lines.
            /// </summary>
            public string LastOp;
            public eRequestType Type;
            /// <summary>
            /// Set true by HttpResponseCallback, by a failure in StreamToServer, or by
            /// TimeoutCallback when a stage times out.
            /// </summary>
            public bool Finished;

            public RequestState()
            {
                HttpRequest = null;
                HttpResponse = null;
                ProfileResponseData = null;
                PurchaseData = null;
                LoginRequest = null;
                LeaderBoard = null;
                LastOp = null;
                Finished = false;
            }
        }

        /// <summary>
        /// Login parameters; null or empty fields are left out of the body that ToJson produces.
        /// </summary>
        private class RequestLoginContainer
        {
            public string Account;
            public string MergeAccount;
            public string Token;
            public string FriendCSV;
            public string Platform;
            public bool Register;
            public string ServiceType;
            public string ServiceID;

            public RequestLoginContainer(string i_user, bool i_reg, string i_merge, string i_token, string i_friends, string i_platform, string i_serviceType, string i_serviceID)
            {
                Account = i_user;
                Register = i_reg;
                MergeAccount = i_merge;
                Token = i_token;
                FriendCSV = i_friends;
                Platform = i_platform;
                ServiceType = i_serviceType;
                ServiceID = i_serviceID;
            }

            /// <summary>
            /// Despite the name, this builds a form-urlencoded string, not JSON, and values are
            /// appended as given. For example, Account "abc", Register true and Platform "ios" give
            /// "username=abc&amp;registering=true&amp;platform=ios".
            /// </summary>
            public string ToJson()
            {
                // Guards only the separator before "registering"; every later field always
                // prefixes its own '&'.
                bool firstValuePassed = false;

                string sentToServerString = string.Empty;

                if( !string.IsNullOrEmpty( Account ) )
                {
                    sentToServerString = "username=" + Account;
                    firstValuePassed = true;
                }

                if( Register )
                {
                    if( firstValuePassed )
                    {
                        sentToServerString = sentToServerString + "&";
                    }

                    sentToServerString = sentToServerString + "registering=true";
                }

                if( !string.IsNullOrEmpty( Token ) )
                {
                    sentToServerString = sentToServerString + "&access_token=" + Token;
                }

                if( !string.IsNullOrEmpty( MergeAccount ) )
                {
                    sentToServerString = sentToServerString + "&migrate_from=" + MergeAccount;
                }

                if( !string.IsNullOrEmpty( FriendCSV ) )
                {
                    sentToServerString = sentToServerString + "&friends_list=" + FriendCSV;
                }

                if( !string.IsNullOrEmpty( Platform ) )
                {
                    sentToServerString = sentToServerString + "&platform=" + Platform;
                }

                if(!string.IsNullOrEmpty(ServiceType))
                {
                    sentToServerString = sentToServerString + "&service=" + ServiceType;
                }

                if(!string.IsNullOrEmpty(ServiceID))
                {
                    sentToServerString = sentToServerString + "&service_id=" + ServiceID;
                }

                return sentToServerString;
            }
        }

        //=======================================
        // Public Member Functions
        //=======================================

        private Restful()
        {
            mRequestState = null;
            mDetails = null;
            mResponse = null;
            // ServicePointManager settings are process-wide, so this callback applies to every
            // HttpWebRequest in the app. A certificate is accepted only when the TLS check reports
            // no policy errors.
            ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(
                (sender, certificate, chain, sslPolicyErrors) =>
            {
                return sslPolicyErrors == SslPolicyErrors.None;
            }
            );
            // Also process-wide: this caps concurrent connections per endpoint at 6.
            ServicePointManager.DefaultConnectionLimit = 6;
        }

        public string Details
        {
            get { return mDetails; }
        }

        public string ResponseCode
        {
            get { return mResponse; }
        }

        public float Time
        {
            get { return mRequestTime; }
        }

        /// <summary>
        /// Returns "None" unless the tracked request is a login. Any later request replaces
        /// mRequestState with a state that has no LoginRequest, so the name is then gone too.
        /// </summary>
        public string UserAccountName
        {
            get
            {
                if (mRequestState == null || mRequestState.LoginRequest == null)
                {
                    return "None";
                }

                return mRequestState.LoginRequest.Account;
            }
        }

        /// <summary>
        /// Reports LOGIN when idle, so it cannot tell "no request" apart from a login.
        /// </summary>
        public eRequestType RequestType
        {
            get
            {
                if (mRequestState == null)
                {
                    return eRequestType.LOGIN;
                }

                return mRequestState.Type;
            }
        }

        /// <summary>
        /// True when no request is tracked, after a finished request, and after Update's backup
        /// timeout has cleared the state.
        /// </summary>
        public bool Finisihed
        {
            get
            {
                if (mRequestState == null)
                {
                    return true;
                }

                return mRequestState.Finished;
            }
        }

        /// <summary>
        /// Creating the instance also runs the constructor, which installs the certificate callback
        /// and connection limit.
        /// </summary>
        public static Restful Instance
        {
            get
            {
                if (sInstance == null)
                {
                    sInstance = new Restful();
                }

                return sInstance;
            }
        }
        /// <summary>
        /// Registered with executeOnlyOnce, so it fires once per stage. A timeout of false means
        /// the async handle was signalled in time and nothing happens. On a real timeout the
        /// request is aborted and marked Finished, but mResponse is left as it was.
        /// </summary>
        private void TimeoutCallback(object state, bool timeout)
        {
            RequestState reqState = (RequestState)state;
            if (timeout && reqState != null)
            {
                mDetails = "Network timed out: " + reqState.Type;
                Logger.Log("Thread time out " + reqState.LastOp, 2, LogTag.Server);
                reqState.HttpRequest.Abort();
                reqState.HttpRequest = null;
                reqState.Finished = true;
            }
        }

        /// <summary>
        /// Frame-driven fallback that does not depend on the thread-pool timers. For example, at a
        /// delta of 0.0167 s the 10 s limit passes after about 600 calls. The request is then
        /// aborted and the state dropped, so Finisihed turns true while mResponse and mDetails keep
        /// their old values.
        /// </summary>
        public void Update(float i_delta)
        {
            if (mRequestState != null && mRequestState.Finished == false)
            {
                mRequestTime = mRequestTime + i_delta;
                if (mRequestTime > cRequestTimeout)
                {
                    Logger.Log("Backup timeout on thread. CurrentTime = " + mRequestTime + " TimeOutTime = " + cRequestTimeout + " - Opperation: " + mRequestState.LastOp + " - " + mRequestState.Type, 3, LogTag.Default);
                    if (mRequestState.HttpRequest != null)
                    {
                        mRequestState.HttpRequest.Abort();
                    }

                    mRequestState = null;
                }
            }
        }

        /// <summary>
        /// The only request method that reports refusal: it returns false while another request is
        /// unfinished, and true once the login is dispatched.
        /// </summary>
        public bool Login(string i_user, string i_platform, bool i_reg = false, string i_migrate = null, string i_accessToken = null, string i_friends = null, string i_gameServiceType = null, string i_gameServiceID = null)
        {
            if (mRequestState != null && mRequestState.Finished == false)
            {
                Logger.Log("Cannot do operation when operation is not finished");
                return false;
            }

            // The attempt is recorded before the request is built, so it is logged even if the
            // request later fails.
            AccountManager.Instance.RecordLogInAttempt(i_user, i_platform, i_reg, i_migrate, i_gameServiceID);

            mRequestTime = 0.0f;
            string output = "---- Login Request String ----\n";
            if (!string.IsNullOrEmpty(i_user))
            {
                output = output + "\tUser: " + i_user + "\n";
            }
            output = output + "\tRegister: " + i_reg + "\n";

            if (!string.IsNullOrEmpty(i_migrate))
            {
                output = output + "\tMigrateID: " + i_migrate + "\n";
            }

            if (!string.IsNullOrEmpty(i_accessToken))
            {
                // The token is replaced by a fixed marker so it never reaches the log or
                // Globals.LastLoginRequest.
                output = output + "\tAccessToken: <HIDDEN>\n";
            }

            if (!string.IsNullOrEmpty(i_friends))
            {
                output = output + "\tFriendsID: " + i_friends + "\n";
            }

            Logger.Log(output, 1, LogTag.Server);
            Globals.LastLoginRequest = output;

            RequestLoginContainer loginRequest = new RequestLoginContainer(i_user, i_reg, i_migrate, i_accessToken, i_friends, i_platform, i_gameServiceType, i_gameServiceID);
            // Sent as a form body. The dispatcher sets ContentLength from the same ToJson string
            // that StreamToServer later writes.
            HttpWebRequest("/api/v1/login/", "POST", "application/x-www-form-urlencoded", "application/json", Restful.eRequestType.LOGIN, null, null, loginRequest);
            return true;
        }

        /// <summary>
        /// Returns silently while busy. LOGOUT sends no body and goes straight to the response
        /// stage.
        /// </summary>
        public void Logout(Cookie i_csrf, Cookie i_session)
        {
            if (mRequestState != null && mRequestState.Finished == false)
            {
                Logger.Log("Cannot do operation when operation is not finished");
                return;
            }

            mRequestTime = 0.0f;
            HttpWebRequest("/api/v1/logout/", "POST", "application/x-www-form-urlencoded", "application/json", Restful.eRequestType.LOGOUT, i_csrf, i_session);
        }

        /// <summary>
        /// Has no busy check, so dispatching aborts any request in flight. The ID is FBID when set,
        /// else DeviceID, and the literal "error" when both are empty; the email is always sent as
        /// null.
        /// </summary>
        public void SendAppsFlyerData(Cookie i_csrf, Cookie i_session)
        {
            string idForAFID = null;

            if(!string.IsNullOrEmpty(AccountManager.Instance.FBID))
            {
                idForAFID = AccountManager.Instance.FBID;
            }
            else
                idForAFID = AccountManager.Instance.DeviceID;

            if (string.IsNullOrEmpty(idForAFID))
                idForAFID = "error";

            string userEmail = null;

            string advertisingId = null;

            // Gets the Android advertising ID through Unity's Java bridge, using the current
            // activity from UnityPlayer.
            AndroidJavaClass up = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject currentActivity = up.GetStatic<AndroidJavaObject>("currentActivity");

            AndroidJavaClass customClassObject = new AndroidJavaClass("com.google.android.gms.ads.identifier.AdvertisingIdClient");
            AndroidJavaObject advertisingIdClientInfo = customClassObject.CallStatic<AndroidJavaObject>("getAdvertisingIdInfo", currentActivity);
            advertisingId = advertisingIdClientInfo.Call<string>("getId").ToString();

            AppsFlyerResponse savedData = new AppsFlyerResponse(idForAFID, userEmail, advertisingId);
            Logger.Log("Json Response: " + savedData.ToJson(), 1, LogTag.Server);

            HttpWebRequest("/appsflyer/", "POST", "application/json", "application/json", Restful.eRequestType.APPSFLYER, i_csrf, i_session, savedData);
        }

        /// <summary>
        /// The cookie arguments are not forwarded. The MANIFEST branch gives the request an empty
        /// cookie container and no CSRF header.
        /// </summary>
        public void UpdateManifest(Cookie i_csrf, Cookie i_session, bool manifest, string name)
        {
            Logger.Log("Fetching server inventory.", 1, LogTag.Server);
            ManifestUpdateResponse inventory = new ManifestUpdateResponse(manifest, name);
            HttpWebRequest("/gamefile/update/", "POST", "application/json", "application/json", Restful.eRequestType.MANIFEST, null, null, inventory);
        }

        /// <summary>
        /// Has no busy check. The path becomes the filename in a JSON body that StreamToServer
        /// builds by string concatenation, so "a/b.json" is sent as {"filename":"a/b.json"}.
        /// </summary>
        public void UpdateCacheFile(string path)
        {
            Debug.LogWarning("[Rest]: Updating cache file: " + path);
            HttpWebRequest("/gamefile/upload/", "POST", "application/json", "application/json", Restful.eRequestType.UPLOAD, null, null, path);
        }

        /// <summary>
        /// Has no busy check and does not reset mRequestTime, so the backup timer keeps counting
        /// from the last reset.
        /// </summary>
        public void GetInventory(Cookie i_csrf, Cookie i_session)
        {
            Logger.Log("Fetching server inventory.", 1, LogTag.Server);
            HttpWebRequest("/api/v1/my_gems/", "GET", "application/json", "application/json", Restful.eRequestType.INVENTORY, i_csrf, i_session);
        }

        /// <summary>
        /// A GET with session and CSRF cookies; the profile text comes back through Details.
        /// </summary>
        public void GetCurrentUser(Cookie i_csrf, Cookie i_session)
        {
            if (mRequestState != null && mRequestState.Finished == false)
            {
                Logger.Log("Cannot do operation when operation is not finished");
                return;
            }

            mRequestTime = 0.0f;
            HttpWebRequest("/api/v1/profile/", "GET", "application/x-www-form-urlencoded", "application/json", Restful.eRequestType.GETDATA, i_csrf, i_session);
        }

        /// <summary>
        /// The range travels only in the URL from ToREST, because the LEADERBOARD branch starts the
        /// response without writing a body.
        /// </summary>
        public void GetLeaderboard(int i_start, int i_end, Cookie i_csrf, Cookie i_session)
        {
            if (mRequestState != null && mRequestState.Finished == false)
            {
                Logger.Log("Cannot do operation when operation is not finished");
                return;
            }

            mRequestTime = 0.0f;
            LeaderBoardResponse leaderBoard = new LeaderBoardResponse(i_start, i_end);
            HttpWebRequest("/api/v1/leaderboard/" + leaderBoard.ToREST(), "GET", "application/json", "application/json", Restful.eRequestType.LEADERBOARD, i_csrf, i_session, leaderBoard);
        }

        /// <summary>
        /// The i_include argument is not passed on; the body comes from the profile's ToJason call
        /// in StreamToServer.
        /// </summary>
        public void UpdateCurrentUser(ProfileResponse i_data, Cookie i_csrf, Cookie i_session, ProfileResponse.eInclude i_include = ProfileResponse.eInclude.FULL)
        {
            if (mRequestState != null && mRequestState.Finished == false)
            {
                Logger.Log("Cannot do operation when operation is not finished");
                return;
            }

            mRequestTime = 0.0f;
            HttpWebRequest("/api/v1/profile/", "PUT", "application/json", "application/json", Restful.eRequestType.PUTDATA, i_csrf, i_session, i_data);
        }

        /// <summary>
        /// Unlike the other busy checks, this one returns without logging.
        /// </summary>
        public void PurchaseItem(Cookie i_csrf, Cookie i_session, int i_itemID, string i_certificate, string i_transactionID)
        {
            if (mRequestState != null && mRequestState.Finished == false)
            {
                return;
            }

            mRequestTime = 0.0f;
            PurchaseRestRequest purchase = new PurchaseRestRequest(i_itemID, i_certificate, i_transactionID);
            HttpWebRequest("/api/v1/purchase/", "POST", "application/json", "application/json", Restful.eRequestType.PURCHASE, i_csrf, i_session, purchase);
        }

        /// <summary>
        /// Blocks the calling thread until the server answers, without touching mRequestState or
        /// the timers. It returns the HTTP status, or 0 when none was received. For example, a 403
        /// reply raises a ProtocolError WebException and returns 403 with the error body in
        /// mDetails.
        /// </summary>
        public int NonAsyncUpdateProfile(ProfileResponse i_data, System.Net.Cookie i_csrf, System.Net.Cookie i_session, ProfileResponse.eInclude i_include)
        {
            HttpWebRequest request = CreateHttpWebRequest("/api/v1/profile/", "PUT", "application/json", "application/json");
            CookieContainer container = new CookieContainer();
            container.Add(new Uri(sURL), i_csrf);
            container.Add(new Uri(sURL), i_session);
            request.CookieContainer = container;
            // The CSRF cookie's value is also sent as the X-CSRFToken header, as on every
            // cookie-bearing async request.
            request.Headers.Add("X-CSRFToken", i_csrf.Value);

            Stream postStream = null;
            HttpWebResponse response = null;

            try
            {
                // Disposing the writer flushes the body and closes the request stream; that must
                // happen before GetResponse can send the request.
                using (postStream = request.GetRequestStream())
                {
                    using (StreamWriter writer = new StreamWriter(postStream))
                    {
                        string jsonVal;
                        jsonVal = i_data.ToJason();
                        writer.Write(jsonVal);
                    }

                    using (response = (HttpWebResponse)request.GetResponse())
                    {
                        mResponse = ((int)response.StatusCode).ToString();
                        Stream responseStream = response.GetResponseStream();
                        using (StreamReader reader = new StreamReader(responseStream))
                        {
                            mDetails = reader.ReadToEnd();
                        }

                        return ((int)response.StatusCode);
                    }
                }
            }
            catch (WebException e)
            {
                int out_StatusCode = 0;
                // ProtocolError means the server did answer with a non-success status, so its code
                // and body are read from e.Response.
                if (e.Status == WebExceptionStatus.ProtocolError)
                {
                    using (response = (HttpWebResponse)e.Response)
                    {
                        mResponse = ((int)response.StatusCode).ToString();

                        using (Stream errorResponse = response.GetResponseStream())
                        {
                            using (StreamReader reader = new StreamReader(errorResponse))
                            {
                                mDetails = reader.ReadToEnd();
                            }
                            out_StatusCode = (int)response.StatusCode;
                        }
                    }
                }
                else
                {
                    // Transport failures such as DNS or connection errors leave no response, so
                    // "000" and a return of 0 mark them.
                    mResponse = "000";
                    mDetails = e.Message;
                }
                Logger.Log("Status: " + mResponse + " Details: " + mDetails);

                return out_StatusCode;
            }
            catch (Exception e)
            {
                // Any other failure inside the try is reported the same way as a transport
                // failure.
                mResponse = "000";
                mDetails = e.Message;
                return 0;
            }
        }

        /// <summary>
        /// Builds a JSON-like fragment in which the title is inserted as given. String keys are
        /// quoted, values are written with their default string conversion and no quotes, and bools
        /// are lowercased. For example, title "x" with {"a":true,"b":2} gives x:{"a":true,"b":2},
        /// and an empty dictionary gives x:{}.
        /// </summary>
        public static string JsonDictionary<T,U>(string i_title, Dictionary<T, U> i_dic)
        {
            int counter = 0;
            string output_dic = i_title + ":{";
            foreach (KeyValuePair<T, U> pair in i_dic)
            {
                if (pair.Key is string)
                    output_dic = output_dic + "\"";

                output_dic = output_dic + pair.Key;

                if (pair.Key is string)
                    output_dic = output_dic + "\"";

                if (pair.Value is bool)
                {
                    output_dic = output_dic + ":" + pair.Value.ToString().ToLower();
                }
                else
                {
                    output_dic = output_dic + ":" + pair.Value;
                }
                // Compares the running index with Count - 1, so a comma follows every pair except
                // the last.
                if (counter != (i_dic.Count - 1))
                {
                    output_dic = output_dic + ",";
                }

                counter++;
            }

            output_dic = output_dic + "}";
            
            return output_dic;
        }

        /// <summary>
        /// Overwrites the status and details from outside. Aborting the tracked request makes its
        /// pending callback complete with an exception, and that handler writes these fields again.
        /// </summary>
        public void SetConnectionDetails(string i_code, string i_details)
        {
            mResponse = i_code;
            mDetails = i_details;

            //kill http request if we can. This will stop current requests from going through
            if (mRequestState != null && mRequestState.HttpRequest != null)
            {
                mRequestState.HttpRequest.Abort();
            }
        }

        //
        // Private Member Functions
        //

        private void HttpWebRequest(string i_url, string i_method, string i_contentType, string i_acceptType, eRequestType i_type, Cookie i_csrf = null, Cookie i_session = null, object i_otherData = null)
        {
            // Aborts the previous request before a new one is dispatched. The older callbacks
            // still receive their own RequestState through AsyncState.
            if (mRequestState != null && mRequestState.HttpRequest != null)
            {
                mRequestState.HttpRequest.Abort();
            }

            Logger.Log("Starting HTTP Request of Type: " + i_type, 1, LogTag.Server);
            
            HttpWebRequest request = CreateHttpWebRequest(i_url, i_method, i_contentType, i_acceptType);
            // A fresh state per request, so payload fields from an earlier request never carry
            // over.
            mRequestState = new RequestState();
            mRequestState.HttpRequest = request;
            mRequestState.Type = i_type;

            // Cases that return start the response immediately and send no body. Cases that break
            // fall through to BeginGetRequestStream and StreamToServer.
            switch (mRequestState.Type)
            {
                case eRequestType.LOGIN:
                    {
                        // An empty container makes the request collect the cookies that the login
                        // response sets.
                        request.CookieContainer = new CookieContainer();
                        mRequestState.LoginRequest = i_otherData as RequestLoginContainer;
                        // Must equal the bytes StreamToServer writes, and StreamWriter also
                        // defaults to UTF-8. For example, "username=abc" is 12 bytes. Other
                        // request types leave ContentLength unset.
                        mRequestState.HttpRequest.ContentLength = Encoding.UTF8.GetBytes(mRequestState.LoginRequest.ToJson()).Length;
                    }
                    break;

                case eRequestType.LOGOUT:
                    {
                        CookieContainer container = new CookieContainer();
                        container.Add(new Uri(sURL), i_csrf);
                        container.Add(new Uri(sURL), i_session);
                        request.CookieContainer = container;
                        // i_csrf and i_session must be non-null for this and the other
                        // cookie-bearing branches, since both are added to the container and the
                        // CSRF value is read.
                        request.Headers.Add("X-CSRFToken", i_csrf.Value);

                        mRequestState.LastOp = "ResponseCallback:" + mRequestState.Type.ToString();
                        IAsyncResult ar = request.BeginGetResponse(new AsyncCallback(HttpResponseCallback), mRequestState);
                        // One-shot wait of sTimeout ms on the response handle; TimeoutCallback
                        // ends the request if it passes.
                        ThreadPool.RegisterWaitForSingleObject(ar.AsyncWaitHandle, new WaitOrTimerCallback(TimeoutCallback), mRequestState, sTimeout, true);
                        return;
                    }

                case eRequestType.GETDATA:
                    {
                        CookieContainer container = new CookieContainer();
                        container.Add(new Uri(sURL), i_csrf);
                        container.Add(new Uri(sURL), i_session);
                        request.CookieContainer = container;
                        request.Headers.Add("X-CSRFToken", i_csrf.Value);

                        mRequestState.LastOp = "ResponseCallback:" + mRequestState.Type.ToString();
                        IAsyncResult ar = request.BeginGetResponse(new AsyncCallback(HttpResponseCallback), mRequestState);
                        ThreadPool.RegisterWaitForSingleObject(ar.AsyncWaitHandle, new WaitOrTimerCallback(TimeoutCallback), mRequestState, sTimeout, true);
                        return;
                    }

                case eRequestType.LEADERBOARD:
                    {
                        CookieContainer container = new CookieContainer();
                        container.Add(new Uri(sURL), i_csrf);
                        container.Add(new Uri(sURL), i_session);
                        request.CookieContainer = container;
                        mRequestState.LeaderBoard = i_otherData as LeaderBoardResponse;
                        request.Headers.Add("X-CSRFToken", i_csrf.Value);

                        mRequestState.LastOp = "ResponseCallback:" + mRequestState.Type.ToString();
                        IAsyncResult ar = request.BeginGetResponse(new AsyncCallback(HttpResponseCallback), mRequestState);
                        ThreadPool.RegisterWaitForSingleObject(ar.AsyncWaitHandle, new WaitOrTimerCallback(TimeoutCallback), mRequestState, sTimeout, true);
                        return;
                    }

                case eRequestType.INVENTORY:
                    {
                        CookieContainer container = new CookieContainer();
                        container.Add(new Uri(sURL), i_csrf);
                        container.Add(new Uri(sURL), i_session);
                        request.CookieContainer = container;
                        request.Headers.Add("X-CSRFToken", i_csrf.Value);

                        mRequestState.LastOp = "ResponseCallback:" + mRequestState.Type.ToString();
                        IAsyncResult ar = request.BeginGetResponse(new AsyncCallback(HttpResponseCallback), mRequestState);
                        ThreadPool.RegisterWaitForSingleObject(ar.AsyncWaitHandle, new WaitOrTimerCallback(TimeoutCallback), mRequestState, sTimeout, true);
                        return;
                    }

                case eRequestType.PUTDATA:
                    {
                        CookieContainer container = new CookieContainer();
                        container.Add(new Uri(sURL), i_csrf);
                        container.Add(new Uri(sURL), i_session);
                        request.CookieContainer = container;
                        request.Headers.Add("X-CSRFToken", i_csrf.Value);
                        mRequestState.ProfileResponseData = i_otherData as ProfileResponse;
                    }
                    break;

                case eRequestType.PURCHASE:
                    {
                        CookieContainer container = new CookieContainer();
                        container.Add(new Uri(sURL), i_csrf);
                        container.Add(new Uri(sURL), i_session);
                        request.CookieContainer = container;
                        request.Headers.Add("X-CSRFToken", i_csrf.Value);
                        mRequestState.PurchaseData = i_otherData as PurchaseRestRequest;
                    }
                    break;

                case eRequestType.APPSFLYER:
                    {
                        CookieContainer container = new CookieContainer();
                        container.Add(new Uri(sURL), i_csrf);
                        container.Add(new Uri(sURL), i_session);
                        request.CookieContainer = container;
                        request.Headers.Add("X-CSRFToken", i_csrf.Value);
                        mRequestState.AppsFlyerData = i_otherData as AppsFlyerResponse;
                    }
                    break;

                case eRequestType.MANIFEST:
                    {
                        // The manifest and upload requests carry no session cookies and no CSRF
                        // header.
                        CookieContainer container = new CookieContainer();
                        request.CookieContainer = container;
                        mRequestState.ManifestUpdateData = i_otherData as ManifestUpdateResponse;
                    }
                    break;

                case eRequestType.UPLOAD:
                    {
                        CookieContainer container = new CookieContainer();
                        request.CookieContainer = container;
                        mRequestState.FileUpload = i_otherData as string;
                    }
                    break;

                default:
                    break;
            }

            mRequestState.LastOp = "StreamToServer";
            Logger.Log("Making request to server for stream data: " + mRequestState.Type, 1, LogTag.Server);
            IAsyncResult async = request.BeginGetRequestStream(new AsyncCallback(StreamToServer), mRequestState);
            // This timer covers only getting the request stream. StreamToServer registers a second
            // timer for the response stage.
            ThreadPool.RegisterWaitForSingleObject(async.AsyncWaitHandle, new WaitOrTimerCallback(TimeoutCallback), mRequestState, sTimeout, true);
        }

        /// <summary>
        /// Chooses the payload by request type, writes it and closes the stream, then starts the
        /// response stage with its own timeout. A type without a case sends an empty body. A
        /// failure sets "000", the message, and Finished.
        /// </summary>
        private void StreamToServer(IAsyncResult i_ar)
        {
            RequestState state = (RequestState)i_ar.AsyncState;
            try
            {
                using (Stream postStream = state.HttpRequest.EndGetRequestStream(i_ar))
                {
                    string jsonPayload = string.Empty;
                    switch (mRequestState.Type)
                    {
                        case eRequestType.LOGIN:
                            jsonPayload = mRequestState.LoginRequest.ToJson();
                            break;

                        case eRequestType.PURCHASE:
                            jsonPayload = mRequestState.PurchaseData.ToJason();
                            break;

                        case eRequestType.PUTDATA:
                            jsonPayload = mRequestState.ProfileResponseData.ToJason();
                            break;

                        case eRequestType.LEADERBOARD:
                            jsonPayload = mRequestState.LeaderBoard.ToJson();
                            Logger.Log("Leaderboard json to send: " + jsonPayload, 1, LogTag.Server);
                            break;
                        case eRequestType.APPSFLYER:
                            jsonPayload = mRequestState.AppsFlyerData.ToJson();
                            break;
                        case eRequestType.UPLOAD:
                            jsonPayload = "{\"filename\":\"" + mRequestState.FileUpload + "\"}";
                            break;
                        case eRequestType.MANIFEST:
                            jsonPayload = mRequestState.ManifestUpdateData.ToJson();
                            break;
                    }

                    // Disposing the writer closes the request stream, which must happen before
                    // BeginGetResponse.
                    using (StreamWriter writer = new StreamWriter(postStream))
                    {
                        writer.Write(jsonPayload);
                    }

                    state.LastOp = "HttpRequestCallback:" + state.Type.ToString();
                    IAsyncResult ar = state.HttpRequest.BeginGetResponse(new AsyncCallback(HttpResponseCallback), state);
                    ThreadPool.RegisterWaitForSingleObject(ar.AsyncWaitHandle, new WaitOrTimerCallback(TimeoutCallback), state, sTimeout, true);
                }
            }
            catch (WebException e)
            {
                mResponse = "000";
                mDetails = e.Message;
                state.Finished = true;
            }
            catch (Exception e)
            {
                mResponse = "000";
                mDetails = e.Message;
                state.Finished = true;
            }
        }

        /// <summary>
        /// Success and HTTP error replies both leave a response, which the finally block reads into
        /// mResponse and mDetails. Failures with no response get "000" and the message instead.
        /// </summary>
        private void HttpResponseCallback(IAsyncResult i_ar)
        {
            RequestState state = (RequestState)i_ar.AsyncState; ;
            HttpWebResponse response = null;
            try
            {
                Logger.Log("[Rest]: Start GetResponse from server", 1, LogTag.Server);
                response = (HttpWebResponse)state.HttpRequest.EndGetResponse(i_ar);
            }
            catch (WebException exception)
            {
                string error = ("[Rest]: Error: " + exception.Message);
                if (exception.InnerException != null)
                {
                    error = error + " Inner: " + exception.InnerException.Message;
                }
                error = error + " Status: " + exception.Status;

                Logger.Log("Web expection: " + error + "\nFull: " + exception.ToString(), 2, LogTag.Server);

                // A WebException for a status such as 401 carries the server's reply, so its code
                // and body are kept instead of the "000" marker.
                if (exception.Response != null)
                {
                    response = (HttpWebResponse)exception.Response;
                }
                else
                {
                    mResponse = "000";
                    mDetails = exception.Message;
                }
            }
            catch (Exception exception)
            {
                Logger.Log("[Rest]: Expection: " + exception.Message, 3, LogTag.Server);
                mResponse = "000";
                mDetails = exception.Message;
            }
            finally
            {
                if (response != null)
                {
                    using (response)
                    {
                        using (Stream responseStream = response.GetResponseStream())
                        {
                            mResponse = ((int)response.StatusCode).ToString();
                            using (StreamReader reader = new StreamReader(responseStream))
                            {
                                mDetails = reader.ReadToEnd();
                            }

                            Logger.Log("StatusCode: " + mResponse + " Details: " + mDetails, 1, LogTag.Server);
                        }
                    }
                }

                // Finished is set last, in the finally block, so it becomes true on every path
                // only after the status and details have been written.
                state.Finished = true;
            }
        }

        /// <summary>
        /// Each request opens a new connection (KeepAlive off), skips any proxy, disables HTTP
        /// caching, and carries Basic authentication.
        /// </summary>
        private HttpWebRequest CreateHttpWebRequest(string i_urlAddOn, string i_method, string i_contentType, string i_acceptContent)
        {
            string url = sURL + i_urlAddOn;

            Uri targetUri = new Uri(url);
            HttpWebRequest request = (HttpWebRequest)System.Net.WebRequest.Create(targetUri);
            request.Method = i_method;
            request.ContentType = i_contentType;
            request.Accept = i_acceptContent;
            request.KeepAlive = false;
            request.Proxy = null;

            // Add network authentication
            string creds = Convert.ToBase64String(Encoding.UTF8.GetBytes(sNetworkUser + ":" + sNetworkPass));
            // Basic scheme: the header value is "Basic " followed by the Base64 of the UTF-8
            // string "user:pass".
            request.Headers[HttpRequestHeader.Authorization] = "Basic " + creds;

            request.CachePolicy = new System.Net.Cache.RequestCachePolicy(System.Net.Cache.RequestCacheLevel.NoCacheNoStore);
            request.AuthenticationLevel = System.Net.Security.AuthenticationLevel.None;
            return request;
        }
    }
}
