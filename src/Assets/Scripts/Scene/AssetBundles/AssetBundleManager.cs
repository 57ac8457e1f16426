/*
 * Resolves asset names to bundle names through the AssetsData catalogue. PreloadAssetBundle loads
 * a bundle from the device folder when its saved version is at least the catalogue's, and
 * otherwise downloads it. StartUp must run first: it sets the folder, reads the saved versions and
 * builds the asset map. A download's callback only marks its request done; Update, called each
 * frame, then saves the bytes, records the version, loads the bundle and runs every callback
 * queued for it. Loaded bundles are cached in mLoaded, and one request serves every caller waiting
 * on the same bundle.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// Finds, downloads and loads the asset bundles listed in AssetsData. Bundles are kept on the device under
/// persistentDataPath/StreamingAssets with the version they were downloaded at; downloads finish on the frame tick (Update).
/// </summary>
public class AssetBundleManager
{
    #region PRIVATE_MEMBERS

    private const string kServerFolder = "AssetBundles/";
    private const string kVersionsFile = "AssetBundleVersions.txt";
    private const float kTimeOut = 20f;

    private static AssetBundleManager _instance;

    /// <summary>
    /// One pending download; callbacks pile up from every caller that asks for the bundle before
    /// the download finishes.
    /// </summary>
    private class BundleRequest
    {
        public List<Action> OnSuccess = new List<Action>();
        public List<Action> OnFail = new List<Action>();
        public bool Done;
        public byte[] Data;
    }

    private bool mInitialized;
    private string mLocalFolder;
    private AssetsData mData;
    /// <summary>
    /// Asset name to bundle name, matched ignoring case.
    /// </summary>
    private Dictionary<string, string> mAssetToBundle = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
    /// <summary>
    /// The catalogue version each bundle file had when it was saved, persisted to the versions
    /// file.
    /// </summary>
    private Dictionary<string, int> mLocalVersions = new Dictionary<string, int>();
    private Dictionary<string, AssetBundle> mLoaded = new Dictionary<string, AssetBundle>();
    private Dictionary<string, BundleRequest> mRequests = new Dictionary<string, BundleRequest>();
    /// <summary>
    /// Reused by Update each tick. Finished names are collected here first because mRequests cannot
    /// change while it is being enumerated.
    /// </summary>
    private List<string> mFinished = new List<string>();

    #endregion // PRIVATE_MEMBERS

    #region PUBLIC_MEMBERS

    public static AssetBundleManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new AssetBundleManager();
            }

            return _instance;
        }
    }

    /// <summary>
    /// True once the bundle catalogue (AssetsData) is known.
    /// </summary>
    public bool Initialized { get { return mInitialized; } }

    #endregion // PUBLIC_MEMBERS

    #region STARTUP

    public bool StartUp()
    {
        mLocalFolder = Application.persistentDataPath + "/StreamingAssets/";
        if (!Directory.Exists(mLocalFolder))
        {
            Directory.CreateDirectory(mLocalFolder);
        }

        // A null result means no saved versions, so every bundle on disk counts as version 0.
        mLocalVersions = Data.Instance.LoadData<Dictionary<string, int>>(mLocalFolder, kVersionsFile);
        if (mLocalVersions == null)
        {
            mLocalVersions = new Dictionary<string, int>();
        }

        mAssetToBundle.Clear();
        mData = DataManager.Instance.GetData<AssetsData>(DataType.Assets, AccessLevel.StartAtLocal);
        if (mData != null && mData.Assets != null)
        {
            foreach (KeyValuePair<string, string> kvp in mData.Assets)
            {
                mAssetToBundle[kvp.Key] = kvp.Value;
            }
        }

        // Without AssetsData the asset map stays empty and every lookup fails, but the folder and
        // the versions are still set up.
        mInitialized = mData != null;
        Logger.Log("[AssetBundleManager]: Started with " + mAssetToBundle.Count + " assets.", 1, LogTag.AssetBundles);
        return mInitialized;
    }

    /// <summary>
    /// Drops the loaded bundles and starts again from the current AssetsData.
    /// </summary>
    public void ReStartUp()
    {
        foreach (AssetBundle bundle in mLoaded.Values)
        {
            if (bundle != null)
            {
                // Unload(false) frees the bundle but keeps assets already loaded from it alive.
                bundle.Unload(false);
            }
        }
        mLoaded.Clear();

        StartUp();
    }

    #endregion // STARTUP

    #region TICK

    /// <summary>
    /// Finishes the downloads that came back: saves the bundle, loads it and runs the waiting callbacks.
    /// </summary>
    public void Update()
    {
        if (mRequests.Count == 0) { return; }

        mFinished.Clear();
        foreach (KeyValuePair<string, BundleRequest> kvp in mRequests)
        {
            if (kvp.Value.Done)
            {
                mFinished.Add(kvp.Key);
            }
        }

        for (int i = 0; i < mFinished.Count; i++)
        {
            string name = mFinished[i];
            BundleRequest request = mRequests[name];
            mRequests.Remove(name);

            // The request is removed before its callbacks run. Success needs downloaded bytes, a
            // successful save and a load; any failure runs only the OnFail list.
            bool success = request.Data != null && SaveBundle(name, request.Data) && LoadBundle(name) != null;
            RunCallbacks(success ? request.OnSuccess : request.OnFail);
        }
    }

    #endregion // TICK

    #region ASSETS

    public T GetAsset<T>(string assetName) where T : UnityEngine.Object
    {
        string bundleName = BundleOfAsset(assetName);
        if (bundleName == null)
        {
            Logger.Log("[AssetBundleManager]: No bundle holds " + assetName, 2, LogTag.AssetBundles);
            return null;
        }

        // Loads whatever file is on the device with no version check, so a stale bundle still
        // serves assets here.
        AssetBundle bundle = GetLocalAssetBundle(bundleName);
        if (bundle == null)
        {
            Logger.Log("[AssetBundleManager]: Bundle " + bundleName + " for " + assetName + " is not on the device.", 2, LogTag.AssetBundles);
            return null;
        }

        return bundle.LoadAsset<T>(assetName);
    }

    public void PreloadAsset(string assetName, Action onSuccess, Action onFail)
    {
        string bundleName = BundleOfAsset(assetName);
        if (bundleName == null)
        {
            Logger.Log("[AssetBundleManager]: Cannot preload " + assetName + ", no bundle holds it.", 2, LogTag.AssetBundles);
            if (onFail != null) { onFail(); }
            return;
        }

        PreloadAssetBundle(bundleName, onSuccess, onFail);
    }

    /// <summary>
    /// Makes the bundle loaded: from the device when its copy is current, else downloaded from the server first.
    /// </summary>
    public void PreloadAssetBundle(string bundleName, Action onSuccess, Action onFail)
    {
        // A current file is loaded if it is not already. A stale or missing file, or one that
        // fails to load, is downloaded. E.g. saved version 3 against catalogue version 4 downloads
        // again.
        if (IsLocalCurrent(bundleName) && (mLoaded.ContainsKey(bundleName) || LoadBundle(bundleName) != null))
        {
            if (onSuccess != null) { onSuccess(); }
            return;
        }

        BundleRequest request;
        // Only the first caller starts a download; later callers just add their callbacks to the
        // pending request.
        if (!mRequests.TryGetValue(bundleName, out request))
        {
            request = new BundleRequest();
            mRequests.Add(bundleName, request);

            Logger.Log("[AssetBundleManager]: Downloading bundle " + bundleName, 1, LogTag.AssetBundles);
            Downloader.Instance.Download(Globals.URL + kServerFolder, bundleName, delegate(bool success, byte[] data)
            {
                request.Data = success ? data : null;
                request.Done = true;
            }, kTimeOut);
        }

        if (onSuccess != null) { request.OnSuccess.Add(onSuccess); }
        if (onFail != null) { request.OnFail.Add(onFail); }
    }

    /// <summary>
    /// The bundles that hold the given assets, each once; assets no bundle holds are skipped.
    /// </summary>
    public string[] AssetBundlesForAssets(List<string> assetNames)
    {
        List<string> bundles = new List<string>();
        for (int i = 0; i < assetNames.Count; i++)
        {
            string bundleName = BundleOfAsset(assetNames[i]);
            if (bundleName != null && !bundles.Contains(bundleName))
            {
                bundles.Add(bundleName);
            }
        }

        return bundles.ToArray();
    }

    /// <summary>
    /// Is the bundle on the device, at its current version?
    /// </summary>
    public bool Contains(string bundleName)
    {
        // A loaded bundle counts even if the catalogue has since moved to a newer version.
        return mLoaded.ContainsKey(bundleName) || IsLocalCurrent(bundleName);
    }

    public AssetBundle GetLocalAssetBundle(string bundleName)
    {
        AssetBundle bundle;
        if (mLoaded.TryGetValue(bundleName, out bundle))
        {
            return bundle;
        }

        if (mLocalFolder == null || !File.Exists(mLocalFolder + bundleName))
        {
            return null;
        }

        return LoadBundle(bundleName);
    }

    #endregion // ASSETS

    #region CHAPTER_OFFERS

    public bool IsChapterOfferLoaded(int chapter)
    {
        string[] bundles = ChapterOfferBundles(chapter);
        for (int i = 0; i < bundles.Length; i++)
        {
            // Each bundle must be both current on disk and loaded; an offer with no bundles counts
            // as loaded.
            if (!IsLocalCurrent(bundles[i]) || !mLoaded.ContainsKey(bundles[i]))
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Loads every bundle the chapter's offer shows images from; onSuccess once all are in, onFail at the first failure.
    /// </summary>
    public void PreloadChapterOffer(int chapter, Action onSuccess, Action onFail)
    {
        string[] bundles = ChapterOfferBundles(chapter);
        // remaining and failed are shared by the callbacks. onSuccess runs when the last bundle
        // succeeds with no failure, and onFail runs once, at the first failure. With three bundles
        // where one fails, remaining never reaches 0, so onSuccess never runs. Bundles already
        // current succeed during the loop itself.
        int remaining = bundles.Length;
        bool failed = false;

        if (remaining == 0)
        {
            if (onSuccess != null) { onSuccess(); }
            return;
        }

        for (int i = 0; i < bundles.Length; i++)
        {
            PreloadAssetBundle(bundles[i], () =>
            {
                remaining--;
                if (remaining == 0 && !failed && onSuccess != null) { onSuccess(); }
            }, () =>
            {
                if (failed) { return; }
                failed = true;
                if (onFail != null) { onFail(); }
            });
        }
    }

    private string[] ChapterOfferBundles(int chapter)
    {
        ShopData shop = StoreManager.Instance.Shop;
        if (shop != null && shop.ChapterOffers != null)
        {
            for (int i = 0; i < shop.ChapterOffers.Count; i++)
            {
                OneTimeOffer offer = shop.ChapterOffers[i];
                // Offer names match ignoring case, e.g. chapter 5 matches "c5" or "C5". The first
                // match is used; no match gives no bundles, so the offer preloads at once.
                if (offer.OfferName != null && offer.OfferName.ToLower() == "c" + chapter)
                {
                    return AssetBundlesForAssets(offer.Images);
                }
            }
        }

        return new string[0];
    }

    #endregion // CHAPTER_OFFERS

    #region LOCAL_FILES

    private string BundleOfAsset(string assetName)
    {
        string bundleName;
        // A null name gives null instead of an exception from the dictionary.
        if (assetName != null && mAssetToBundle.TryGetValue(assetName, out bundleName))
        {
            return bundleName;
        }

        return null;
    }

    private int CurrentVersion(string bundleName)
    {
        if (mData != null && mData.Bundles != null && mData.Bundles.ContainsKey(bundleName))
        {
            return mData.Bundles[bundleName];
        }

        // A bundle missing from the catalogue has version 0, so any copy on the device counts as
        // current.
        return 0;
    }

    private bool IsLocalCurrent(string bundleName)
    {
        if (mLocalFolder == null || !File.Exists(mLocalFolder + bundleName)) { return false; }

        int localVersion = mLocalVersions.ContainsKey(bundleName) ? mLocalVersions[bundleName] : 0;
        return localVersion >= CurrentVersion(bundleName);
    }

    private bool SaveBundle(string bundleName, byte[] data)
    {
        try
        {
            // The loaded copy is unloaded first so the new file can be loaded under the same
            // bundle name.
            if (mLoaded.ContainsKey(bundleName))
            {
                mLoaded[bundleName].Unload(false);
                mLoaded.Remove(bundleName);
            }

            File.WriteAllBytes(mLocalFolder + bundleName, data);
            // Records the catalogue's version at save time and rewrites the whole versions file.
            // An I/O error returns false, so Update runs the fail callbacks.
            mLocalVersions[bundleName] = CurrentVersion(bundleName);
            Data.Instance.WriteData<Dictionary<string, int>>(mLocalVersions, mLocalFolder, kVersionsFile);
            return true;
        }
        catch (Exception e)
        {
            Logger.Log("[AssetBundleManager]: Unable to save bundle " + bundleName + ": " + e.Message, 3, LogTag.AssetBundles);
            return false;
        }
    }

    private AssetBundle LoadBundle(string bundleName)
    {
        AssetBundle bundle = AssetBundle.LoadFromFile(mLocalFolder + bundleName);
        if (bundle == null)
        {
            Logger.Log("[AssetBundleManager]: Unable to load bundle " + bundleName, 3, LogTag.AssetBundles);
            return null;
        }

        // A successful load replaces any cached entry for the name.
        mLoaded[bundleName] = bundle;
        return bundle;
    }

    private void RunCallbacks(List<Action> callbacks)
    {
        // Runs the callbacks in the order they were queued; an exception in one stops the rest.
        for (int i = 0; i < callbacks.Count; i++)
        {
            callbacks[i]();
        }
    }

    #endregion // LOCAL_FILES
}
