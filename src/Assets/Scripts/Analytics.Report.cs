/*
 * Sends named analytics events through the Facebook SDK's app events, with optional string
 * parameters built into a dictionary by the overloads. When the SDK has not been initialized, the
 * event only goes to the game log and is not sent.
 */
namespace Analytics {
    using System.Collections.Generic;
    using Facebook.Unity;

    // usage: Report.LogEvent("out_of_moves_impression");
    // usage: Report.LogEvent("gem_purchase", new string[]{"item", "gems"}, new string[]{"Gems100", "100"});
    // Sends marketing events to the analytics service (Facebook app events).
    public static class Report {
        public static void LogEvent(string evt) {
            Send(evt, null);
        }

        public static void LogEvent(string evt, string key, string value) {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters[key] = value;
            Send(evt, parameters);
        }

        public static void LogEvent(string evt, string[] keys, string[] values) {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            // Pairs keys and values up to the shorter array, so extras on either side are dropped;
            // a repeated key keeps its last value.
            for (int i = 0; i < keys.Length && i < values.Length; i++) {
                parameters[keys[i]] = values[i];
            }
            Send(evt, parameters);
        }

        private static void Send(string evt, Dictionary<string, object> parameters) {
            if (!FB.IsInitialized) {
                Logger.Log("[Report]: " + evt + " (analytics not started)", 1, LogTag.Default);
                return;
            }
            // Sent with no value to sum, only the name and parameters.
            FB.LogAppEvent(evt, null, parameters);
        }
    }
}
