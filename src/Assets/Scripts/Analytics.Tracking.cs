/*
 * Keeps a persistent store of tracking records, one TrackerReport per key, behind static methods
 * that create a single instance lazily on first use. That instance loads GameSave/Report.json
 * under Application.persistentDataPath when it is created. Every call that changes a record then
 * rewrites the whole file; reads touch the disk only when they are the call that creates the
 * instance. Report adds or overwrites string parameters, and Increment adds one to a numeric
 * parameter. The typed getters check the key and parameter before handing off to TrackerReport's
 * parser. A key can be recorded with no data, in which case its entry holds null until a parameter
 * is reported.
 */
namespace Analytics {
    using System;
    using System.IO;
    using System.Text;
    using System.Threading.Tasks;
    using System.Collections.Generic;
    using Pathfinding.Serialization.JsonFx;
    using UnityEngine;
    // usage: public void Awake(){Tracking.Initilize();}
    // usage: /Tracking.Report("my_annoying_key", "annoying_param", new string[]{"value"});
    // usage: bool whatIWant = Tracking.Bool("my_annoying_key", "annoying_param");
    // usage: if (Tracking.Bool("my_annoying_key", "annoying_param"))
    // Get any time
    public class Tracking {
        private const string FILE_NAME = "Report.json";

        /// <summary>
        /// Created by Instance on the first static call and kept from then on; every public method
        /// reaches the data through it.
        /// </summary>
        private static Tracking _instance;

        // dictionary<key,parameters>
        private Dictionary<string, TrackerReport> _reports;
        // directory of json file
        private string _directory;

        /// <summary>
        /// The constructor is private so that the only instance is the one Instance creates;
        /// loading here puts stored records in place before the first read or write.
        /// </summary>
        private Tracking() {
            _directory = Application.persistentDataPath + "/GameSave";
            _reports = new Dictionary<string, TrackerReport>();
            LoadTrackingFile();
        }

        public static void Initilize() {
            // Only forces creation, so the file can be read at a chosen moment instead of on the
            // first tracking call.
            Instance();
        }
        // Is there a report parameter for this key?
        public static bool Contains(string key) {
            Instance();

            // Also true for keys reported with no parameters, whose report is null.
            return _instance._reports.ContainsKey(key);
        }

        // Report a key with no value
        public static void Report(string key) {
            // Does nothing if the key already exists, so it never clears parameters stored
            // earlier.
            Instance();
            _instance.InternalReport(key);
        }
        // Report a key with {1} parameter {2} value
        public static void Report(string key, string parameter, string value) {
            Instance();

            _instance.InternalReport(key, parameter, value);
        }
        // Report a key with {1} parameters {2} values where <paramters:values> and assumes both arrays have the same length
        public static void Report(string key, string[] parameters, string[] values) {
            Instance();

            _instance.InternalReport(key, parameters, values);
        }

        // Increment a key to a parameter value by 1
        public static void Increment(string key, string parameter) {
            Instance();

            _instance.InternalIncrement(key, parameter);
        }

        // Get the reporter that we wrote too
        public static TrackerReport TrackReport(string key) {
            Instance();

            if (!_instance._reports.ContainsKey(key)) {
                Debug.LogWarning("[TrackerManager]: Does not contain record: " + key);
                return null;
            }
            // Returns the live object, so changes made to it reach the file only when a later
            // Tracking call that modifies data saves.
            return (_instance._reports[key]);
        }

        // Get bool values
        public static bool Bool(string key, string parameter) {
            Instance();

            if (!_instance._reports.ContainsKey(key)) {
                Debug.LogWarning("[Tracking]: Does not contain key: " + key);
                return false;
            }

            // A null report and an absent parameter both give the fallback here, so
            // TrackerReport's own lookup only ever sees a parameter that is present.
            if (_instance._reports[key] == null || !_instance._reports[key].RawData.ContainsKey(parameter)) {
                Debug.LogWarning("[Tracking]: Report does not contain parameter: " + parameter);
                return false;
            }

            return _instance._reports[key].Bool(parameter);
        }
        // Get int value
        public static int Int(string key, string parameter) {
            Instance();

            if (!_instance._reports.ContainsKey(key)) {
                Debug.LogWarning("[Tracking]: Does not contain key: " + key);
                return 0;
            }

            if (_instance._reports[key] == null || !_instance._reports[key].RawData.ContainsKey(parameter)) {
                Debug.LogWarning("[Tracking]: Report does not contain parameter: " + parameter);
                return 0;
            }

            return _instance._reports[key].Int(parameter);
        }
        // Get float value
        public static float Float(string key, string parameter){
            Instance();

            if (!_instance._reports.ContainsKey(key)) {
                Debug.LogWarning("[Tracking]: Does not contain key: " + key);
                return 0;
            }

            if (_instance._reports[key] == null || !_instance._reports[key].RawData.ContainsKey(parameter)) {
                Debug.LogWarning("[Tracking]: Report does not contain parameter: " + parameter);
                return 0;
            }

            return _instance._reports[key].Float(parameter);
        }
        // Get long value
        public static long Long(string key, string parameter) {
            Instance();

            if (!_instance._reports.ContainsKey(key)) {
                Debug.LogWarning("[Tracking]: Does not contain key: " + key);
                return 0;
            }

            if (_instance._reports[key] == null || !_instance._reports[key].RawData.ContainsKey(parameter)) {
                Debug.LogWarning("[Tracking]: Report does not contain parameter: " + parameter);
                return 0;
            }

            return _instance._reports[key].Long(parameter);
        }
        // Get string value
        public static string String(string key, string parameter) {
            Instance();

            if (!_instance._reports.ContainsKey(key)) {
                Debug.LogWarning("[Tracking]: Does not contain key: " + key);
                return null;
            }

            if (_instance._reports[key] == null || !_instance._reports[key].RawData.ContainsKey(parameter)) {
                Debug.LogWarning("[Tracking]: Report does not contain parameter: " + parameter);
                return null;
            }

            return _instance._reports[key].String(parameter);
        }
        // Get DateTime value
        public static DateTime DataTime(string key, string parameter) {
            Instance();

            if (!_instance._reports.ContainsKey(key)) {
                Debug.LogWarning("[Tracking]: Does not contain key: " + key);
                return default(DateTime);
            }

            if (_instance._reports[key] == null || !_instance._reports[key].RawData.ContainsKey(parameter)) {
                Debug.LogWarning("[Tracking]: Report does not contain parameter: " + parameter);
                return default(DateTime);
            }

            // The stored text is parsed with DateTime.TryParse in TrackerReport, so it must be in
            // a format the current culture accepts.
            return _instance._reports[key].DateTime(parameter);
        }

        // Get instance
        private static void Instance() {
            // Lazy creation: the constructor, and with it the file load, runs on whichever static
            // call comes first.
            if (_instance != null) {
                return;
            }

            _instance = new Tracking();

        }

        // Manager methods

        private void InternalReport(string key) {
            // An existing key is left untouched, including any report it already has.
            if (_reports.ContainsKey(key)) {
                return;
            }

            // Null marks a key with no parameters; ToJson writes it out with an empty Data array.
            _reports.Add(key, null);
            SaveTrackingFile();
        }
        private void InternalReport(string key, string parameter, string value) {
            // Four cases: a new key, a key with a null report, a report lacking the parameter, and
            // an existing parameter, which is overwritten. All four end in one save.
            if (!_reports.ContainsKey(key)) {
                TrackerReport report = new TrackerReport();
                report.Key = key;
                report.RawData.Add(parameter, value);
                _reports.Add(key, report);

            } else if (_reports[key] == null) { // if key exist, but report does not
                TrackerReport report = new TrackerReport();
                report.Key = key;
                report.RawData.Add(parameter, value);
                _reports[key] = report;
            } else if (!_reports[key].RawData.ContainsKey(parameter)){ // if key and report exists, but not parameter
                _reports[key].RawData.Add(parameter, value);
            } else { // if key, report, and parameter exist
                _reports[key].RawData[parameter] = value;
            }

            SaveTrackingFile();
        }
        private void InternalReport(string key, string[] parameters, string[] values) {
            // Mismatched lengths are rejected with a warning, and nothing is stored or saved.
            if (parameters.Length != values.Length) {
                Debug.LogWarning("[TrackerManager]: Parameters and values do not match");
                return;
            }

            if (!_reports.ContainsKey(key)) { // create new record
                TrackerReport report = new TrackerReport();
                report.Key = key;
                for (int i = 0; i < parameters.Length; i++) {
                    report.RawData.Add(parameters[i], values[i]);
                }
                _reports.Add(key, report);

            } else if (_reports[key] == null) { // report does not exist, create and insert report
                TrackerReport report = new TrackerReport();
                report.Key = key;
                for (int i = 0; i < parameters.Length; i++) {
                    report.RawData.Add(parameters[i], values[i]);
                }
                _reports[key] = report;

            } else { // if report and key exists
                // Merges into the existing report: parameters not listed keep their values, listed
                // ones are added or overwritten, and for a parameter repeated in the array the
                // last value wins.
                for (int i = 0; i < parameters.Length; i++) {
                    if (!_reports[key].RawData.ContainsKey(parameters[i])) { // parameter does not exist, add
                        _reports[key].RawData.Add(parameters[i], values[i]);
                    } else { // parameter exists, overwrite
                        _reports[key].RawData[parameters[i]] = values[i];
                    }
                }
            }

            // One save after all pairs, not one per pair.
            SaveTrackingFile();
        }

        // Increments a key and parameter by 1 only if [str] value can be converted to a number
        private void InternalIncrement(string key, string parameter) {
            // A missing key starts the counter at "1", the result of incrementing from zero.
            if (!_reports.ContainsKey(key)) { // Key and report does not exist
                TrackerReport report = new TrackerReport();
                report.Key = key;
                report.RawData.Add(parameter, "1");
                _reports.Add(key, report);
                SaveTrackingFile();
                return;
            }

            // A null report or a missing parameter also starts at "1", stored and saved through
            // InternalReport.
            if (_reports[key] == null || !_reports[key].RawData.ContainsKey(parameter)) { // key exists, report or parameter does not
                InternalReport(key, parameter, "1");
                return;
            }

            string str = _reports[key].RawData[parameter];

            // float is tried first, and it also accepts plain integer text. For example, "41"
            // becomes "42" and "2.5" becomes "3.5", written back with the current culture's
            // ToString.
            float flo;
            if (float.TryParse(str, out flo)) {
                flo += 1.0f;
                _reports[key].RawData[parameter] = flo.ToString();
                SaveTrackingFile();
                return;
            }
            long lng;
            if (long.TryParse(str, out lng)) {
                lng += 1;
                _reports[key].RawData[parameter] = lng.ToString();
                SaveTrackingFile();
                return;
            }
            int n;
            if (int.TryParse(str, out n)) {
                n += 1;
                _reports[key].RawData[parameter] = n.ToString();
                SaveTrackingFile();
                return;
            }


            // Text that no numeric parse accepts, e.g. "yes", is left as it is and nothing is
            // saved.
            Debug.LogError("[Tacking]: Unable to parse " + key + " pram: " + parameter + " to number value, no increment");
        }

        // Trackers FILE_NAME to Json format
        private string ToJson() {
            // Wraps each report's own ToJson output in a Reports array, the shape ParseJson
            // expects.
            StringBuilder json = new StringBuilder();
            json.Append("{\n");
            json.Append("\"Reports\":[\n");

            bool first = true;
            foreach (string key in _reports.Keys) {
                // A null report is written as an empty report with the same key, so the key
                // survives a reload.
                TrackerReport report = _reports[key] ?? new TrackerReport(key, new Dictionary<string, string>());
                if (first) {
                    json.Append(report.ToJson());
                    first = false;
                    continue;
                }

                json.Append(",\n" + report.ToJson());
            }
            json.Append("\n]");
            json.Append("\n}");
            return json.ToString();
        }

        // Parse Tracker json
        private void ParseJson(string json) {
            Dictionary<string, object> dict = JsonReader.Deserialize<Dictionary<string, object>>(json);

            // Unreadable text or a missing Reports entry logs an error and keeps the records
            // already in memory.
            if (dict == null) {
                Debug.LogError("[Tracking]: Unable to parse json: " + json);
                return;
            }

            if (!dict.ContainsKey("Reports")) {
                Debug.LogError("[Tracking]: Unable to find reports");
                return;
            }

            // The store is cleared only after the top-level checks pass, then refilled from the
            // file.
            _reports.Clear();
            object[] reports = (dict["Reports"] as object[]);

            for (int i = 0; i < reports.Length; i++) {
                TrackerReport report = TrackerReport.ParseJsonObject(reports[i]);
                // The Key read from each report becomes its dictionary key.
                _reports.Add(report.Key, report);
            }
        }

        // Load and parse FILE_NAME file
        private void LoadTrackingFile() {
            // A missing directory or file is the first-run case: the store stays empty, and
            // SaveTrackingFile creates both on the first change.
            if (!Directory.Exists(_directory)) {
                Debug.LogWarning("[Tracking]: Could not file directory @:" + _directory);
                return;
            }

            if (!File.Exists(_directory + "/" + FILE_NAME)) {
                Debug.LogWarning("[Tracking]: No file exist");
                return;
            }

            ParseJson(File.ReadAllText(_directory + "/" + FILE_NAME));
        }

        // save current tracking to file
        private void SaveTrackingFile() {
            if (!Directory.Exists(_directory)) {
                Directory.CreateDirectory(_directory);
            }
            // Rewrites the whole file synchronously on the calling thread each time.
            File.WriteAllText(_directory + "/" + FILE_NAME, ToJson());
        }
    }
}
