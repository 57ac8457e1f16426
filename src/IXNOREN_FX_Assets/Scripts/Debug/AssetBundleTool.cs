/*
 * Debug tool with three panels (main menu, asset pushing and asset version control), switched by
 * SetState, which runs the old panel's Exit method and then the new panel's Enter method. The push
 * panel lists folders under Application.dataPath/AssetBundles whose bundle subfolder holds built
 * files. It collects the user's picks in _selections and uploads their bundle files through
 * S3Util. The version panel downloads AssetBundleInfo.json into the persistent data folder and
 * shows one AssetBundleWidget per asset, whose edits write back into _assetbundleInfo. On save it
 * writes the JSON locally, updates the VersionControl entry and uploads the file to DEV or PROD.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Amazon;
using UnityEngine;
using UnityEngine.UI;

public class AssetBundleTool : MonoBehaviour
{
    /// <summary>
    /// Folder and bundle name of one asset picked on the push panel; Folder is the path relative to
    /// the AssetBundles directory and Bundle is its last segment.
    /// </summary>
    private struct AssetInfo
    {
        public string Folder;
        public string Bundle;

        public AssetInfo(string folder, string bundle)
        {
            Folder = folder;
            Bundle = bundle;
        }

        /// <summary>
        /// True when str equals either field, so a lookup by bundle name also matches an entry
        /// whose folder has that same text.
        /// </summary>
        public bool Contains(string str)
        {
            if (Bundle == str) return true;
            if (Folder == str) return true;
            return false;
        }
    }

    [Header("Prefabs")]
    [SerializeField] private AssetBundleSelection _assetPrefab = null;
    [SerializeField] private AssetBundleWidget _assetWidgetPrefab = null;

    [Header("MainMenu")]
    [SerializeField] private GameObject _mainMenu = null;
    [SerializeField] private Button _pushAssetsBtn = null;
    [SerializeField] private Button _assetVersionsBtn = null;

    [Header("PushAssets")]
    [SerializeField] private GameObject _pushAssets = null;
    [SerializeField] private RectTransform _pushContent = null;
    [SerializeField] private Button _pushBackBtn = null;
    [SerializeField] private Button _pushDEVBtn = null;
    [SerializeField] private Button _pushPRODBtn = null;

    /// <summary>
    /// _assets holds the selection buttons on the push panel; _selections holds what is currently
    /// picked, and ClearContent empties both together.
    /// </summary>
    private List<AssetBundleSelection> _assets = null;
    private List<AssetInfo> _selections = null;
    private string _assetDirectory = null;


    [Header("Version Control")]
    [SerializeField] private GameObject _assetVersions = null;
    [SerializeField] private RectTransform _assetContent = null;
    [SerializeField] private AssetBundleSelectionPanel _selectionPanel = null;
    [SerializeField] private Button _assetAddBtn = null;
    [SerializeField] private Button _assetRemoveBtn = null;
    [SerializeField] private Button _assetSaveDEVBtn = null;
    [SerializeField] private Button _assetSavePRODBtn = null;

    /// <summary>
    /// Version panel widgets, rebuilt from _assetbundleInfo after each download, add or remove.
    /// </summary>
    private List<AssetBundleWidget> _assetWidgets = null;
    private AssetBundleInfo _assetbundleInfo = null;
    private string _versionDirectory = null;
    /// <summary>
    /// Current panel: -1 before the first SetState, 0 main menu, 1 push assets, 2 version control.
    /// </summary>
    private int _state;

    private void Start()
    {
        // Attaches the AWS SDK's Unity initializer to this object before any panel can start a
        // request.
        UnityInitializer.AttachToGameObject(gameObject);

        InternalGetVersionControl();
        _versionDirectory = Application.persistentDataPath + "/GameData/Files/JSON/";

        _assetWidgets = new List<AssetBundleWidget>();
        _assetDirectory = Application.dataPath + "/AssetBundles/";
        _assets = new List<AssetBundleSelection>();
        _selections = new List<AssetInfo>();

        InitMainMenu();
        InitPushAssets();
        InitVersionControl();

        // Starting at -1 makes the first SetState(0) skip the exit switch and only enter the main
        // menu.
        _state = -1;
        SetState(0);
    }

    private void InitMainMenu()
    {
        _pushAssetsBtn.onClick.AddListener(OnPushAssetsPress);
        _assetVersionsBtn.onClick.AddListener(OnVersionsPress);
    }

    private void EnterMainMenu()
    {
        _mainMenu.SetActive(true);
    }

    private void ExitMainManu()
    {
        _mainMenu.SetActive(false);
    }

    private void OnPushAssetsPress()
    {
        SetState(1);
    }

    private void OnVersionsPress()
    {
        SetState(2);
    }

    private void InitVersionControl()
    {
        _selectionPanel.Init(_assetPrefab);
        _assetAddBtn.onClick.AddListener(OnAssetAddPress);
        _assetRemoveBtn.onClick.AddListener(OnAssetRemovePress);
        _assetSaveDEVBtn.onClick.AddListener(OnAssetsSaveDev);
        _assetSavePRODBtn.onClick.AddListener(OnAssetsSaveProd);
    }

    /// <summary>
    /// Old widgets are destroyed first; new ones are built only when the asynchronous download
    /// callback runs.
    /// </summary>
    private void EnterVersionControl()
    {
        _assetVersions.SetActive(true);
        ClearAssets();
        GetAssetBundleInfo();
    }

    private void ExitVersionControl()
    {
        _assetVersions.SetActive(false);
    }

    private void GetAssetBundleInfo()
    {
        InternalDownloadDEVAssetBundleInfo();
    }

    /// <summary>
    /// Instantiates a widget for each index of _assetbundleInfo. Only widgets whose key is
    /// non-empty are set up with the stored version and AssetValueChange as their edit callback,
    /// and only those are tracked in _assetWidgets.
    /// </summary>
    private void BuildContent()
    {
        for (int i = 0; i < _assetbundleInfo.AssetCount; ++i)
        {
            var assetWidget = Instantiate(_assetWidgetPrefab);
            assetWidget.transform.SetParent(_assetContent, false);

            var key = _assetbundleInfo.AssetKey(i);

            if (string.IsNullOrEmpty(key))
            {
                continue;
            }

            assetWidget.Setup(key, _assetbundleInfo.AssetVersion(key), AssetValueChange);
            _assetWidgets.Add(assetWidget);
        }
    }

    private void ClearAssets()
    {
        for (int i = 0; i < _assetWidgets.Count; ++i)
        {
            Destroy(_assetWidgets[i].gameObject);
        }

        _assetWidgets.Clear();
    }

    /// <summary>
    /// A widget calls this after each +/- press, so _assetbundleInfo always holds the shown value
    /// and nothing more is needed before saving.
    /// </summary>
    private void AssetValueChange(string key, int value)
    {
        _assetbundleInfo.SetAssetVersion(key, value);
    }

    /// <summary>
    /// Offers each folder under the AssetBundles directory that is not yet in _assetbundleInfo,
    /// keyed by its last path segment; for example .../AssetBundles/forest offers forest. The panel
    /// is not opened when nothing is new.
    /// </summary>
    private void OnAssetAddPress()
    {
        var toAdd = new List<string>();
        var folders = Directory.GetDirectories(_assetDirectory);

        for (int i = 0; i < folders.Length; ++i)
        {
            string name = folders[i].Replace(Application.dataPath + "/AssetBundles/", string.Empty);
            var pathSplit = folders[i].Split('/');
            string trimmedName = pathSplit[pathSplit.Length - 1];

            if (_assetbundleInfo.ContainsAsset(trimmedName))
            {
                continue;
            }

            toAdd.Add(trimmedName);
        }

        if (toAdd.Count == 0)
        {
            return;
        }

        _selectionPanel.Setup("Assets To Add", toAdd.ToArray(), AssetsToAdd);
    }

    /// <summary>
    /// Lists all current asset names; the picks go to AssetsToRemove.
    /// </summary>
    private void OnAssetRemovePress()
    {
        _selectionPanel.Setup("Assets To Remove", _assetbundleInfo.AssetNames, AssetsToRemove);
    }

    /// <summary>
    /// Save order: write the local JSON, sync the VersionControl entry to _assetbundleInfo.Version,
    /// then upload the local file to the same key the download reads. The PROD variant passes true
    /// as the last PushFile argument.
    /// </summary>
    private void OnAssetsSaveDev()
    {
        InternalSaveLocalAssetsInfoFile();
        InternalCheckVersionStatus();
        S3Util.PushFile(_versionDirectory + "AssetBundleInfo.json", "VersionControl/JSON/AssetBundleInfo.json",
            InternalServerResponse);
    }

    private void OnAssetsSaveProd()
    {
        InternalSaveLocalAssetsInfoFile();
        InternalCheckVersionStatus(true);
        S3Util.PushFile(_versionDirectory + "AssetBundleInfo.json", "VersionControl/JSON/AssetBundleInfo.json",
            InternalServerResponse, true);
    }

    private void InternalSaveLocalAssetsInfoFile()
    {
        if (!Directory.Exists(_versionDirectory))
        {
            Directory.CreateDirectory(_versionDirectory);
        }

        File.WriteAllText(_versionDirectory + "AssetBundleInfo.json", _assetbundleInfo.ToJson());
    }

    /// <summary>
    /// Adds the AssetBundleInfo entry with the current version when VersionControl lacks it;
    /// otherwise it updates the entry only when the stored version differs.
    /// </summary>
    private void InternalCheckVersionStatus(bool production = false)
    {
        if (!VersionControl.ContainsFile("AssetBundleInfo"))
        {
            VersionControl.AddFileToVerionControl("AssetBundleInfo.json", _assetbundleInfo.Version);
            return;
        }

        if (VersionControl.FileVersion("AssetBundleInfo") != _assetbundleInfo.Version)
        {
            VersionControl.UpdateFile("AssetBundleInfo", _assetbundleInfo.Version);
        }
    }

    /// <summary>
    /// Shared callback for uploads and downloads: it logs a warning on failure and a plain log on
    /// success.
    /// </summary>
    private void InternalServerResponse(bool result, string response)
    {
        if (!result)
        {
            Debug.LogWarning("[AssetBundleTool]: Server request failed: " + response);
            return;
        }

        Debug.Log("[AssetBundleTool]: Server request Success: " + response);
    }

    /// <summary>
    /// Downloads into the same local path that saving writes to, and passes no production flag.
    /// </summary>
    private void InternalDownloadDEVAssetBundleInfo()
    {
        S3Util.DownloadFile(_versionDirectory + "AssetBundleInfo.json",
            "VersionControl/JSON/AssetBundleInfo.json", InternalDownloadCompleteAssetBundleInfo);
    }

    /// <summary>
    /// On success the downloaded file is parsed; a parse exception is logged and _assetbundleInfo
    /// keeps its previous value. On a failed download an empty AssetBundleInfo is created and
    /// written locally, so a later save has a file to push. Widgets are built in either case.
    /// </summary>
    private void InternalDownloadCompleteAssetBundleInfo(bool result, string response)
    {
        InternalServerResponse(result, response);
        
        if (result)
        {
            try
            {
                _assetbundleInfo = AssetBundleInfo.Parse(File.ReadAllText(_versionDirectory + "AssetBundleInfo.json"));
            }
            catch (Exception e)
            {
                Debug.LogError("[AssetBundleTool]: Unable to read AssetBundleInfo.json\n" + e);
            }
        }
        else
        {
            _assetbundleInfo = new AssetBundleInfo();
            InternalSaveLocalAssetsInfoFile();
        }

        BuildContent();
    }

    private void InternalGetVersionControl()
    {
        Debug.Log("[AssetTool]: Current Version: " + VersionControl.Version);
    }

    /// <summary>
    /// Each new asset starts at version 1; the widget list is then rebuilt to match the info.
    /// </summary>
    private void AssetsToAdd(string[] toAdd)
    {
        for (int i = 0; i < toAdd.Length; ++i)
        {
            _assetbundleInfo.AddAsset(toAdd[i], 1);
        }

        ClearAssets();
        BuildContent();
    }

    private void AssetsToRemove(string[] toRemove)
    {
        for (int i = 0; i < toRemove.Length; ++i)
        {
            _assetbundleInfo.RemoveAsset(toRemove[i]);
        }

        ClearAssets();
        BuildContent();
    }

    private void InitPushAssets()
    {
        _pushBackBtn.onClick.AddListener(OnBackPress);
        _pushDEVBtn.onClick.AddListener(OnPushDevPress);
        _pushPRODBtn.onClick.AddListener(OnPushPRODPress);
    }

    /// <summary>
    /// Lists the buildable asset folders; ExitPushAssets destroys these buttons and drops the
    /// selection.
    /// </summary>
    private void EnterPushAssets()
    {
        _pushAssets.SetActive(true);
        BuildContent(_pushContent);
    }

    private void ExitPushAssets()
    {
        _pushAssets.SetActive(false);
        ClearContent();
    }

    private void OnPushDevPress()
    {
        InternalPushToServer(false);
    }

    private void OnPushPRODPress()
    {
        InternalPushToServer(true);
    }

    private void InternalPushToServer(bool prod)
    {
        for (int i = 0; i < _selections.Count; ++i)
        {
            var assetFolder = _assetDirectory + _selections[i].Folder + "/bundle";
            string[] bundles = Directory.GetFiles(assetFolder);

            for (int j = 0; j < bundles.Length; ++j)
            {
                if (bundles[j].Contains(".meta") || bundles[j].Contains(".manifest"))
                {
                    continue;
                }

                // The file name is the text after the last '/'.
                var pathSplit = bundles[j].Split('/');
                string trimmedName = pathSplit[pathSplit.Length - 1]; 

                Debug.Log("[Assets]: Pushing file " + trimmedName + " to server");
                S3Util.PushFile(bundles[j], "AssetBundles/2018/" + trimmedName, 
                    InternalServerResponse, prod);
            }
        }

        ClearContent();
        BuildContent(_pushContent);
    }

    /// <summary>
    /// The same value returns early, so a panel is never re-entered. Otherwise the old panel's Exit
    /// runs before the new value is stored and its Enter is called. Values other than 0 to 2 are
    /// stored without entering any panel.
    /// </summary>
    private void SetState(int value)
    {
        if (_state == value)
        {
            return;
        }

        if (_state != -1)
        {
            switch (_state)
            {
                case 0:
                    ExitMainManu();
                    break;
                case 1:
                    ExitPushAssets();
                    break;
                case 2:
                    ExitVersionControl();
                    break;
            }
        }

        _state = value;

        switch (_state)
        {
            case 0:
                EnterMainMenu();
                break;
            case 1:
                EnterPushAssets();
                break;
            case 2:
                EnterVersionControl();
                break;
        }
    }

    /// <summary>
    /// Keeps _selections in step with the toggle: true adds an entry, and false removes the first
    /// entry whose folder or bundle equals the bundle name.
    /// </summary>
    private void OnSelection(AssetBundleSelection asset, bool value)
    {
        if (value)
        {
            Debug.Log("[Assets]: Adding asset: " + asset.BundleName + " folder: " + asset.Folder);
            _selections.Add(new AssetInfo(asset.Folder, asset.BundleName));
        }
        else
        {
            for (int i = 0; i < _selections.Count; ++i)
            {
                if (_selections[i].Contains(asset.BundleName))
                {
                    Debug.Log("[Assets]: Removing asset: " + asset.BundleName + " folder: " + asset.Folder);
                    _selections.Remove(_selections[i]);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Creates one selection button per top-level folder that passes SubfoldersContainBundles. Each
    /// button stores its relative path as Folder and its last segment as BundleName, and reports
    /// toggles to OnSelection.
    /// </summary>
    private void BuildContent(RectTransform content)
    {
        Debug.Log("[Assets]: " + _assetDirectory);
        string[] folders = Directory.GetDirectories(_assetDirectory);

        for (int i = 0; i < folders.Length; ++i)
        {
            string[] subFolders = Directory.GetDirectories(folders[i]);
            
            if (!SubfoldersContainBundles(subFolders, "bundle"))
            {
                continue;                
            }
            
            string name = folders[i].Replace(Application.dataPath + "/AssetBundles/", string.Empty);
            var pathSplit = folders[i].Split('/');
            string trimmedName = pathSplit[pathSplit.Length - 1];

            var asset = Instantiate(_assetPrefab);
            asset.name = name;
            asset.transform.SetParent(content, false);
            asset.Text.text = trimmedName;
            asset.BundleName = trimmedName;
            asset.Folder = name;
            asset.OnPress = OnSelection;
            _assets.Add(asset);
        }
    }

    /// <summary>
    /// Only the first subfolder whose path contains searchFolder decides: true if it holds at least
    /// one file, false if it is empty. No match also gives false.
    /// </summary>
    private bool SubfoldersContainBundles(string[] folders, string searchFolder)
    {
        for (int i = 0; i < folders.Length; ++i)
        {
            if (folders[i].Contains(searchFolder))
            {
                if (Directory.GetFiles(folders[i]).Length > 0)
                {
                    return true;
                }

                return false; // Contains the folder but not post build artifacts, that means no asset bundle
            }
        }

        return false;
    }

    /// <summary>
    /// Destroys the selection buttons and clears _selections so that picks from destroyed buttons
    /// cannot be pushed later.
    /// </summary>
    private void ClearContent()
    {
        for (int i = 0; i < _assets.Count; ++i)
        {
            Destroy(_assets[i].gameObject);
        }

        _assets.Clear();
        _selections.Clear();
    }

    private void OnBackPress()
    {
        SetState(0);
    }
}
