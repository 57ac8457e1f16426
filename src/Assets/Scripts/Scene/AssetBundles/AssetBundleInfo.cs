/*
 * Holds a version number for each named asset bundle, plus an overall version kept under the
 * reserved key "version" in the same dictionary, and converts that map to and from JSON. Names are
 * lower-cased on every lookup and write made through the public methods. Parse reads the overall
 * version and an Assets object whose values are integer strings. ToJson writes them back in that
 * shape, with the numbers quoted as strings so that Parse can read them again.
 */
using System.Text;
using System.Collections.Generic;
using UnityEngine;

public class AssetBundleInfo {
    private Dictionary<string, int> _assetVersions;

    public AssetBundleInfo() {
        // The "version" entry exists from construction, so Version and ToJson can index it
        // directly.
        _assetVersions = new Dictionary<string, int>();
        _assetVersions.Add("version", 0);
    }

    public int Version {
        get {
            return _assetVersions["version"];
        }
    }

    public int AssetCount {
        get {
            // Counts the "version" entry too, so it is one more than the number of bundles.
            return _assetVersions.Count;
        }
    }

    public string[] AssetNames {
        get {
            // The returned names also include "version".
            return new List<string>(_assetVersions.Keys).ToArray();
        }
    }

    public static AssetBundleInfo Parse(string json) {
        AssetBundleInfo abInfo = new AssetBundleInfo();

        Dictionary<string, object> dict = JsonUtil.ParseJson(json);

        if (dict.ContainsKey("Version")) {
            int v = 0;
            // A value that is not an integer string leaves v at 0, which TryParse assigns on
            // failure, and that 0 is still stored.
            if (!int.TryParse(dict["Version"] as string, out v)) {
                Debug.LogWarning("[AssetBundleInfo]: Unable to get assetbundle version: " + (dict["Version"] as string));
            }
            abInfo.AddAsset("version", v);
        }

        if (dict.ContainsKey("Assets")) {
            ParseAssets(abInfo._assetVersions, dict["Assets"]);
        }

        return abInfo;
    }

    public bool ContainsAsset(string asset) {
		return _assetVersions.ContainsKey(asset.ToLower());
	}

    public int AssetVersion(string asset) {
        if (!ContainsAsset(asset)) {
            Debug.LogWarning("[AssetBundleInfo]: Cannot find assetBundle: " + asset + " returning version:-1");
            return -1;
        }
        return _assetVersions[asset.ToLower()];
    }

    public string AssetKey(int index) {
        // Walks the keys in the dictionary's enumeration order, the same order AssetNames returns,
        // with "version" counted; an index past the end gives null.
        int i = 0;
        foreach (string key in _assetVersions.Keys) {
            if (i == index) {
                return key;
            }
            i++;
        }

        return null;
    }

    /// <summary>
    /// Adds a new name or overwrites an existing one, unlike SetAssetVersion, which ignores unknown
    /// names.
    /// </summary>
    public void AddAsset(string asset, int version) {
        if (ContainsAsset(asset)) {
            _assetVersions[asset.ToLower()] = version;
            return;
        }

        _assetVersions.Add(asset.ToLower(), version);
    }

    public void RemoveAsset(string asset) {
        if (ContainsAsset(asset)) {
            _assetVersions.Remove(asset.ToLower());
        }
    }

    public void SetAssetVersion(string key, int value) {
        if (!ContainsAsset(key))
            return;

        _assetVersions[key.ToLower()] = value;
    }

    public string ToJson() {
        StringBuilder sb = new StringBuilder();
        sb.Append("{\n");
        sb.Append("\"Version\":\"" + _assetVersions["version"] + "\",\n");
        sb.Append("\"Assets\":{\n");
        int i = 0;
        foreach (string key in _assetVersions.Keys) {
            if (key == "version")
                continue;
            sb.Append("\t");
            // Count includes "version", so the last bundle reaches i equal to Count - 2 and gets
            // no trailing comma. For example, with three bundles, i 0 and 1 get commas and i 2
            // does not.
            if (i < _assetVersions.Count - 2) {
                sb.Append("\"" + key + "\":\"" + _assetVersions[key] + "\",\n");
            } else {
                sb.Append("\"" + key + "\":\"" + _assetVersions[key] + "\"\n");
            }
            i++;
        }
        sb.Append("\t}\n");
        sb.Append("}");

        return sb.ToString();
    }

    private static void ParseAssets(Dictionary<string, int> dictionary, object jsonObject) {
        Dictionary<string, object> jDict = jsonObject as Dictionary<string, object>;
        foreach (string key in jDict.Keys) {
            int v = 0;
            // Values that are not strings holding an integer are skipped with a warning; names are
            // added exactly as written, without lower-casing.
            if (!int.TryParse(jDict[key] as string, out v)) {
                Debug.LogWarning("[AssetBundleInfo]: Unable to get asset's version: " + (jDict[key] as string));
                continue;
            }

            dictionary.Add(key, v);
        }
    }
}
