using System.Collections.Generic;
using UnityEngine;
using System.IO;

//Manage CSVTranslator for all localization files
public class CSVManager
{
    /// <summary>
    /// Created on first use by CheckInstance. Every public member except HasCSVFile calls that
    /// first.
    /// </summary>
    private static CSVManager _instance;
    /// <summary>
    /// Keyed by the csv name given to Add or ResourceAdd. A key is stored at most once, and later
    /// adds for it return false.
    /// </summary>
    private Dictionary<string, CSVTranslator> _csvTranslators;
    private SystemLanguage _language;

    /// <summary>
    /// Returns the current phone's set language
    /// </summary>
    public static string Language
    {
        get
        {
            CheckInstance();
            return _instance.InternalLanguage(); }
    }

    //---Public Methods---//

    /// <summary>
    /// Initialize the localization based on the users csv file
    /// </summary>
    /// <param name="directory">The directory to search for the csv - preso/localization/</param>
    /// <param name="file">The file name to search for - db-british</param>
    /// <returns></returns>
    public static bool LoadCSV(string directory, string file)
    {
        // Order is already loaded, then the file on disk, then Resources. The key is the file name
        // alone, so the same name from another directory counts as loaded. directory is joined
        // without a separator: "preso/localization/" + "db-british" gives
        // "preso/localization/db-british.csv".
        CheckInstance();

        //file already loaded
        if (_instance._csvTranslators.ContainsKey(file))
            return true;

        //if the file exists in the path directory and initialization is successfull - return false if initialization
        //was unsucessfull for whatever reason
        if (FileExist(directory + file + ".csv") && Add(file, directory + file + ".csv"))
            return true;

        //request the resource from the Unity Resources folder and check its present
        if (!ResourceAdd(file, file))
        {
            Debug.LogError("[CSVLoad]: Unable to load csvfile: " + file + " from PDP or Resources");
            return false;
        }

        return true;
    }

    //Checks if a file exists at the passed in filePath
    public static bool FileExist(string filePath)
    {
        return File.Exists(filePath);
    }

    /// <summary>
    /// Add the csvfile to the loaded files from the unity resources folder
    /// </summary>
    /// <param name="csvKey">csvKey</param>
    /// <param name="fileName">fileName</param>
    /// <returns>True if the csv file was added to the loaded files</returns>
    public static bool ResourceAdd(string csvKey, string fileName)
    {
        CheckInstance();
        return _instance.InternalResourceAdd(csvKey, fileName);
    }

    /// <summary>
    /// Add the csv to loaded files
    /// </summary>
    /// <param name="csv">csv</param>
    /// <param name="path">path</param>
    /// <returns>True if the csv was added to the loaded files</returns>
    public static bool Add(string csv, string path)
    {
        CheckInstance();
        return _instance.InternalAdd(csv, path);
    }

    /// <summary>
    /// remove a csv from the loaded files
    /// </summary>
    /// <param name="csv">the csv to remove</param>
    public static void Remove(string csv)
    {
        CheckInstance();
        _instance.InternalRemove(csv);
    }

    /// <summary>
    /// Get the value from the loaded csv files
    /// </summary>
    /// <param name="csv">The name the csv</param>
    /// <param name="key">the key</param>
    /// <param name="field">the field</param>
    /// <returns>returns the value</returns>
    public static string Get(string csv, string key, string field = "English")
    {
        CheckInstance();
        return _instance.InternalGet(csv, key, field);
    }

    /// <summary>
    /// Get the CSVTranslator from the loaded files
    /// </summary>
    /// <param name="csv">the name of the csv</param>
    /// <returns>The CSVTranslator to get the data from</returns>
    public static CSVTranslator GetTranslator(string csv)
    {
        CheckInstance();
        return _instance.InternalGetTranslator(csv);
    }

    /// <summary>
    /// Clear will remove all key value pairs from the loaded files stored
    /// </summary>
    public static void Clear()
    {
        CheckInstance();

        // Empties the loaded translators but keeps the instance and its language.
        if (_instance._csvTranslators == null || _instance._csvTranslators.Count == 0)
            return;

        _instance._csvTranslators.Clear();
    }

    public static bool HasCSVFile(string key)
    {

        // Does not create the instance, so this is false before any other call.
        if (_instance == null)
            return false;

        return _instance._csvTranslators.ContainsKey(key);
    }

    //Checks if the instance of this class and if it is, creates a new instance for it.
    private static void CheckInstance()
    {
        if ((_instance != null))
            return;

        _instance = new CSVManager();
    }

    //init the varibales that store the available languages
    private CSVManager()
    {
        _csvTranslators = new Dictionary<string, CSVTranslator>();

        _language = Application.systemLanguage;
    }



    private string InternalLanguage()
    {
        // Every value of _language falls to the default. _language is read once, in the
        // constructor.
        switch (_language)
        {
            default:
                {
                    return "English";
                }

        }
    }
        

    private bool InternalResourceAdd(string csvKey, string csvFile)
    {
        if (_csvTranslators.ContainsKey(csvKey))
        {
            Debug.Log("[CSVManager]: " + csvKey + " has already been added");
            return false;
        }

        //get the CSV file from the resources folders
        TextAsset file = Resources.Load<TextAsset>(
            "CSVFiles/" + csvFile);

        // Resources paths are relative to a Resources folder and have no extension. "db-british"
        // loads CSVFiles/db-british.
        if (file == null)
        {
            Debug.LogWarning("[CSVManager]: Unable to load from Resources file: " + csvFile);
            return false;
        }

        // The translator is stored only after parsing succeeds. A parse exception is logged and
        // returned as false.
        try
        {
            var translator = new CSVTranslator();
            translator.ParseTextAsset(file);
            _csvTranslators.Add(csvKey, translator);
            return true;
        }
        catch (System.Exception exc)
        {
            Debug.LogWarning("[CSVManager:InternalResourceAdd]: " + exc);
            return false;
        }
    }

    private bool InternalAdd(string csv, string path)
    {

        if (_csvTranslators.ContainsKey(csv))
        {
            Debug.Log("[CSVManager]: " + csv + " has already been added");
            return false;
        }

        if (!File.Exists(path))
        {
            Debug.LogWarning("[CSVManager:InternalAdd]: File " + csv + " does not exist at location: " + path);
            return false;
        }

        try
        {
            var translator = new CSVTranslator();
            translator.ParseCSV(path);
            _csvTranslators.Add(csv, translator);
            return true;
        }
        catch (System.Exception exc)
        {
            Debug.LogWarning("[CSVManager:InternalAdd]: " + exc);
            return false;
        }

    }

    private void InternalRemove(string csv)
    {
        if (_csvTranslators.ContainsKey(csv))
        {
            _csvTranslators.Remove(csv);
        }
    }

    private string InternalGet(string csv, string key, string field)
    {
        CSVTranslator translator;
        if (!_csvTranslators.TryGetValue(csv, out translator))
        {
            Debug.LogWarning("[CSVManager:InternalGet]: Unable to find csv file " + csv);
            // Callers get this marker text instead of null when the csv was never loaded.
            return "#Missing CSV Key#";
        }
        // An empty translator is dropped and reloaded from Resources under the same key. If that
        // load fails, the key is absent and the recursive call returns the missing marker.
        if (translator.IsNullOrEmpty)
        {
            Debug.LogWarning("[CSVManager:InternalGet]: CSVTranslator data is null/empty for csv file "
                + csv + " trying RESOURCES");

            //attempt to reload from resources
            Remove(csv);
            ResourceAdd(csv, csv);

            //recursive call
            return InternalGet(csv, key, field);
        }
        return translator.GetValue(key, field);
    }

    private CSVTranslator InternalGetTranslator(string csvKey)
    {
        CSVTranslator translator;
        if (!_csvTranslators.TryGetValue(csvKey, out translator))
        {
            Debug.LogWarning("[CSVManager]: Unable to get translator for " + csvKey);
            // Unknown keys return null.
            return null;
        }
        return translator;
    }

}
