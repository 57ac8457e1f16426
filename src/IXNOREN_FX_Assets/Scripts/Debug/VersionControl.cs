/*
 * The version table is read from disk on first use and then kept in memory. Each update changes
 * one entry, raises the overall counter and rewrites the whole file. Files are keyed by their name
 * without folder or extension.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

// The versions of the tool-managed data files, kept in VersionControl.json; Version goes up with every change.
public static class VersionControl
{
    const string kVersionKey = "version";

    static Dictionary<string, int> sFiles;

    static string FilePath { get { return Application.persistentDataPath + "/GameData/Files/JSON/VersionControl.json"; } }

    static Dictionary<string, int> Files
    {
        get
        {
            if (sFiles == null)
            {
                sFiles = File.Exists(FilePath)
                    ? JsonFx.Json.JsonReader.Deserialize<Dictionary<string, int>>(File.ReadAllText(FilePath))
                    : new Dictionary<string, int>();
                if (!sFiles.ContainsKey(kVersionKey))
                {
                    // A table without the counter starts it at 0.
                    sFiles[kVersionKey] = 0;
                }
            }
            return sFiles;
        }
    }

    public static int Version { get { return Files[kVersionKey]; } }

    public static bool ContainsFile(string name)
    {
        return Files.ContainsKey(Key(name));
    }

    public static int FileVersion(string name)
    {
        int version;
        // -1 marks a file that the table does not hold.
        return Files.TryGetValue(Key(name), out version) ? version : -1;
    }

    public static void AddFileToVerionControl(string name, int version)
    {
        // Adding is the same as updating, so adding a file also raises the counter.
        UpdateFile(name, version);
    }

    public static void UpdateFile(string name, int version)
    {
        Files[Key(name)] = version;
        // For example, {version: 4, LevelsData: 2} after UpdateFile("LevelsData.bytes", 3) becomes
        // {version: 5, LevelsData: 3}.
        Files[kVersionKey] = Files[kVersionKey] + 1;
        Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
        File.WriteAllText(FilePath, JsonFx.Json.JsonWriter.Serialize(Files));
    }

    static string Key(string name)
    {
        return Path.GetFileNameWithoutExtension(name);
    }
}
