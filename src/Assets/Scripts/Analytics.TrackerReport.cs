/*
 * Holds one named tracking record as a map of parameter names to string values. It converts the
 * record to and from a JSON form in which each pair is written as a single "parameter~value"
 * string inside a Data array, and it reads values back as typed results. Each typed getter looks
 * the parameter up and parses the stored string. If the parameter is absent or will not parse, the
 * getter logs a warning and falls back to false, zero, null or default(DateTime). ParseJsonObject
 * expects the shape ToJson produces, once a JSON reader has turned it into dictionaries and object
 * arrays.
 */
namespace Analytics {
    using System;
    using System.Text;
    using System.Collections.Generic;
    using UnityEngine;

    // usage: Tracking.Report("Ads");
    // usage: Tracking.Report("Ads", "RewardVideoWatched", "true");
    // usage: Tracking.Report("Ads", new string[]{"RewardVideoWatched", "Skipped"}, new string[]{"true", "false"});
    public class TrackerReport {
        // the report's name
        public string Key;
        // stores raw data as <value> string. demand() known report, parse specific value.
        public Dictionary<string, string> RawData;

        // New report
        public TrackerReport() {
            RawData = new Dictionary<string, string>();
        }
        // New report specifying Key and Data
        public TrackerReport(string key, Dictionary<string, string> value) {
            Key = key;
            // The dictionary is used as passed, so the caller and this report share the same
            // instance.
            RawData = value;
        }

        // Create a report from json object
        public static TrackerReport ParseJsonObject(object json) {
            TrackerReport result = new TrackerReport();

            // Input that is not a dictionary gives a report with a null Key and no data, logged as
            // an error instead of thrown.
            Dictionary<string, object> dict = json as Dictionary<string, object>;

            if (dict == null) {
                Debug.LogError("[TrackerReport]: Unable to parse json object");
                return result;
            }

            // The Key entry must be present; a value that is not a string becomes null.
            result.Key = dict["Key"] as string;

            if (dict.ContainsKey("Data")) {
                object[] data = dict["Data"] as object[];
                for (int i = 0; i < data.Length; i++) {
                    string value = data[i] as string;
                    // Each Data entry must be a string with a non-empty parameter and a non-empty
                    // value, e.g. "Skipped~false" splits into "Skipped" and "false".
                    string[] splitValues = value.Split(new char[] { '~' }, StringSplitOptions.RemoveEmptyEntries);
                    // A parameter name repeated in Data makes Add throw, since the dictionary
                    // cannot hold it twice.
                    result.RawData.Add(splitValues[0], splitValues[1]);
                }
            }

            return result;
        }

        // Convert report to json
        public string ToJson() {
            // Built by hand as text: e.g. Key "Ads" with RewardVideoWatched=true gives
            // {"Key":"Ads","Data":["RewardVideoWatched~true"]} spread over several lines, which
            // ParseJsonObject reads back.
            StringBuilder json = new StringBuilder();
            json.Append("{\n");
            json.Append("\"Key\":\"" + Key + "\",\n");
            json.Append("\"Data\":[\n");
            // The flag keeps a comma from being written before the first entry; an empty RawData
            // yields an empty Data array.
            bool first = true;
            foreach (string key in RawData.Keys) {
                if (first) {
                    json.Append("\"" + key + "~" + RawData[key] + "\"");
                    first = false;
                    continue;
                }
                json.Append(",\n\"" + key + "~" + RawData[key] + "\"");
            }
            json.Append("\n]");
            json.Append("\n}");
            return json.ToString();
        }

        // Tracking value
        public bool Bool(string parameter) {
            // bool.TryParse accepts "true" or "false" in any letter case; other text, or a missing
            // parameter, gives false with a warning.
            if (!RawData.ContainsKey(parameter)) {
                Debug.LogWarning("[TackerReport]: Does not contain parameter: " + parameter);
                return false;
            }

            bool result;
            if (!bool.TryParse(RawData[parameter], out result)) {
                Debug.LogWarning("[TackerReport]: Cannot convert: " + RawData[parameter] + " to bool");
                return false;
            }

            return result;
        }
        public int Int(string parameter) {
            if (!RawData.ContainsKey(parameter)) {
                Debug.LogWarning("[TackerReport]: Does not contain parameter: " + parameter);
                return 0;
            }

            int result;
            if (!int.TryParse(RawData[parameter], out result)) {
                Debug.LogWarning("[TackerReport]: Cannot convert: " + RawData[parameter] + " to int");
                return 0;
            }

            return result;
        }
        public float Float(string parameter) {
            // Parsing uses the current culture's number format, the same format Tracking uses when
            // it writes incremented values with ToString.
            if (!RawData.ContainsKey(parameter)) {
                Debug.LogWarning("[TackerReport]: Does not contain parameter: " + parameter);
                return 0;
            }

            float result;
            if (!float.TryParse(RawData[parameter], out result)) {
                Debug.LogWarning("[TackerReport]: Cannot convert: " + RawData[parameter] + " to float");
                return 0f;
            }

            return result;
        }
        public long Long(string parameter) {
            if (!RawData.ContainsKey(parameter)) {
                Debug.LogWarning("[TackerReport]: Does not contain parameter: " + parameter);
                return 0;
            }

            long result;
            if (!long.TryParse(RawData[parameter], out result)) {
                Debug.LogWarning("[TackerReport]: Cannot convert: " + RawData[parameter] + " to long");
                return 0;
            }

            return result;
        }
        public string String(string parameter) {
            // Null is returned only for a missing parameter; a stored string is returned as it is.
            if (!RawData.ContainsKey(parameter)) {
                Debug.LogWarning("[TackerReport]: Does not contain parameter: " + parameter);
                return null;
            }

            return RawData[parameter];
        }
        public DateTime DateTime(string parameter) {
            // Missing or unparsable text gives default(DateTime), equal to DateTime.MinValue, so a
            // caller subtracting it from the present gets a very large span.
            if (!RawData.ContainsKey(parameter)) {
                Debug.LogWarning("[TackerReport]: Does not contain parameter: " + parameter);
                return default(DateTime);
            }

            DateTime result;
            if (!System.DateTime.TryParse(RawData[parameter], out result)) {
                Debug.LogWarning("[TackerReport]: Cannot convert: " + RawData[parameter] + " to DateTime");
                return default(DateTime);
            }

            return result;
        }

    }
}
