namespace AppsFlyerContol{
    using System.Collections.Generic;
    using UnityEngine;

    public class AppsFlyerController {

        private static bool sandbox = false;
        private static bool debug = false;
        private static string appID = string.Empty;

        public AppsFlyerController() {

        }

        public static bool StartUp() {
            try {
                AppsFlyer.setAppsFlyerKey("YOUR_APPSFLYER_DEV_KEY");
                AppsFlyer.setIsDebug(debug);
                AppsFlyer.setIsSandbox(sandbox);

                if (!SendCustomerID()) {
                    Debug.LogError("[AppsFlyer]: Could not send customer id, start up failure");
                    return false;
                }

                #if UNITY_IOS
                AppsFlyer.setAppID(appID);
                #elif UNITY_ANDROID
                AppsFlyer.setAppID("YOUR_APPSFLYER_APP_ID");
                #endif

                AppsFlyer.init("YOUR_APPSFLYER_DEV_KEY", "AppsFlyerTrackerCallbacks");

                GameObject go = new GameObject();
                go.name = "AppsFlyerTrackerCallbacks";
                go.AddComponent(typeof(AppsFlyerTrackerCallbacks));

                return true;

            } catch (System.Exception e) {
                Debug.LogError("[AppsFlyer]: Error while Starting Up AppsFlyerController\n" + e.ToString());
                return false;
            }

        }
        // can only call after playerinfo has been loaded
        public static void PurchaseEvent(decimal price, string currency, int quantity, string contentType, string contentId) {
            if (!SendCustomerID())
                return;

            Dictionary<string, string> values = new Dictionary<string, string>();
            values.Add("af_currency", currency);
            values.Add("af_revenue", price.ToString(System.Globalization.CultureInfo.InvariantCulture));
            values.Add("af_quantity", quantity.ToString());
            values.Add("af_content_type", contentType);
            values.Add("af_content_id", contentId);
            AppsFlyer.trackRichEvent("af_purchase", values);
            Debug.Log("[AppsFlyer]: Sending af_purchase Event\n Event: " + quantity + "x @ " + price + " " + currency + "\n");
        }

        // After PlayerInfo has been loaded, set player ID
        public static bool SendCustomerID() {
            string id;
            if (!string.IsNullOrEmpty(AccountManager.Instance.FBID)) {
                id = AccountManager.Instance.FBID;
            } else {
                id = AccountManager.Instance.DeviceID;
            }

            if (string.IsNullOrEmpty(id))
                return false;


            AppsFlyer.setCustomerUserID(id);

            return true;
        }


    }
}
