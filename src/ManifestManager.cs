using UnityEngine;
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;

/// <summary>
/// Keeps the manifest of the current build: which versioned file of each data type is the current one on the server.
/// Downloads it (and the A/B redirect of the player's test tag), keeps a copy in the PDP, and tells DataManager what is current.
/// </summary>
public class ManifestManager
{
	#region PRIVATE_MEMBERS

	private static ManifestManager _instance;

	// update when we need to keep up with real versions...
	private const BuildType mBuildType = BuildType.CONSUMER;

	private DownloadUtil mDownloader;
	private ManifestsData mManifests;
	private ManifestData mManifest = new ManifestData();
	private RedirectData mRedirect;
	private string mRedirectTag = string.Empty;

	//== Types saved this session against the manifest path they were saved for ==
	private Dictionary<DataType, string> mCurrent = new Dictionary<DataType, string>();

	#endregion // PRIVATE_MEMBERS

	//=================================================================//

	#region PUBLIC_MEMBERS

	public static ManifestManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new ManifestManager();
			}

			return _instance;
		}
	}

	/// <summary>
	/// The manifest in use (never null): this client's entry of the manifest file, with the redirect applied.
	/// </summary>
	public ManifestData Manifest { get { return mManifest; } }

	public DownloadUtil Downloader
	{
		get { return mDownloader; }
		set { mDownloader = value; }
	}

	public BuildType CurrentBuildType { get { return mBuildType; } }

	#endregion // PUBLIC_MEMBERS

	//=================================================================//

	#region INITIALIZE

	/// <summary>
	/// Starts from the manifest saved in the PDP, or the one in Resources.
	/// </summary>
	public bool Initialize()
	{
		mCurrent.Clear();
		mManifests = Data.Instance.LoadData<ManifestsData>(DataManager.Instance.PDP_PATH, ManifestFileName(mBuildType));
		if (mManifests != null)
		{
			mManifests.Source = DataSource.PDP;
		}
		else
		{
			mManifests = DataManager.Instance.GetFromResources<ManifestsData>(DataType.Manifests);
		}

		SelectManifest();
		return true;
	}

	/// <summary>
	/// Editor tools always work against the latest manifest on the server.
	/// </summary>
	public void InitializeForEditor()
	{
		Initialize();

		ManifestsData latest = InLineGetHottestManifests(mBuildType);
		if (latest != null)
		{
			SaveManifests(latest);
		}
	}

	#endregion // INITIALIZE

	//=================================================================//

	#region DOWNLOAD

	/// <summary>
	/// Downloads the build's manifest file (DownloadUtil saves it back here through DataManager), then the player's redirect.
	/// </summary>
	public void DownloadManifest(Action<bool> onDone)
	{
		if (mDownloader == null)
		{
			Logger.Log("[ManifestManager]: No downloader, cannot download the manifest.", DebugUtil.DebugLevel.ERROR, LogTag.Data);
			onDone(false);
			return;
		}

		mDownloader.Download<ManifestsData>(DataType.Manifests, ManifestFileName(mBuildType), delegate(bool success, DataType type)
		{
			if (!success)
			{
				onDone(false);
				return;
			}

			SaveUtils.SaveManifestDownloadTime(DateTime.UtcNow);
			DownloadRedirect(onDone);
		});
	}

	private void DownloadRedirect(Action<bool> onDone)
	{
		mRedirectTag = AccountManager.Instance.Login != null ? AccountManager.Instance.Login.Tag : string.Empty;
		if (string.IsNullOrEmpty(mRedirectTag))
		{
			mRedirect = null;
			SaveUtils.SaveRedirectDownloadTime(DateTime.UtcNow);
			SelectManifest();
			onDone(true);
			return;
		}

		global::Downloader.Instance.Download(Globals.URL + GetRedirectFolder(), "RedirectData_" + mRedirectTag + ".txt", delegate(bool success, byte[] data)
		{
			// No redirect file for the tag means the tag plays the plain manifest.
			mRedirect = success ? Data.DeserializeData<RedirectData>(data, false) : null;
			SaveUtils.SaveRedirectDownloadTime(DateTime.UtcNow);
			SelectManifest();
			onDone(true);
		}, DataManager.Instance.GetTimeOutForType(DataType.Redirect));
	}

	/// <summary>
	/// Downloads the manifest file of any build and hands back this client's manifest from it.
	/// </summary>
	public void GetHottestAsync(BuildType type, HotManifestDelegate callback)
	{
		global::Downloader.Instance.Download(BuildURL(type), ManifestFileName(type), delegate(bool success, byte[] data)
		{
			ManifestData manifest = success ? GetClientManifest(Data.DeserializeData<ManifestsData>(data, false)) : null;
			if (manifest != null)
			{
				manifest.Source = DataSource.Hottest;
			}

			callback(manifest != null, manifest);
		}, DataManager.Instance.GetTimeOutForType(DataType.Manifests));
	}

	/// <summary>
	/// Downloads the manifest file of a build, blocking until done. Null on failure.
	/// </summary>
	public ManifestsData InLineGetHottestManifests(BuildType type)
	{
		string url = BuildURL(type) + ManifestFileName(type);
		try
		{
			using (WebClient client = new WebClient())
			{
				ManifestsData manifests = Data.DeserializeData<ManifestsData>(client.DownloadData(url), false);
				if (manifests != null)
				{
					manifests.Source = DataSource.Hottest;
				}
				return manifests;
			}
		}
		catch (Exception e)
		{
			Logger.Log("[ManifestManager]: Unable to get manifests at " + url + ": " + e.Message, DebugUtil.DebugLevel.ERROR, LogTag.Data);
			return null;
		}
	}

	#endregion // DOWNLOAD

	//=================================================================//

	#region SAVE

	/// <summary>
	/// Keeps a downloaded manifest file: written to the PDP and put in use.
	/// </summary>
	public void SaveManifests(DataFile data)
	{
		ManifestsData manifests = data as ManifestsData;
		if (manifests == null)
		{
			Logger.Log("[ManifestManager]: Cannot save manifests, the data is not a ManifestsData.", DebugUtil.DebugLevel.ERROR, LogTag.Data);
			return;
		}

		Data.Instance.WriteData<ManifestsData>(manifests, DataManager.Instance.PDP_PATH, ManifestFileName(mBuildType));
		mManifests = manifests;
		SelectManifest();
	}

	/// <summary>
	/// Writes a proposed manifest file for a build to the PDP and pushes it to that build's bucket.
	/// </summary>
	public void WriteAndPushManifests(BuildType type, ManifestsData proposal, Action onSuccess, Action onFail, bool hotfix)
	{
		if (proposal == null)
		{
			Logger.Log("[ManifestManager]: No " + type + " manifest to push.", DebugUtil.DebugLevel.ERROR, LogTag.Amazon);
			if (onFail != null) { onFail(); }
			return;
		}

		Data.Instance.WriteData<ManifestsData>(proposal, DataManager.Instance.PDP_PATH, ManifestFileName(type));
		if (!AmazonManager.Instance.PushManifest(type, onSuccess, onFail, hotfix) && onFail != null)
		{
			onFail();
		}
	}

	#endregion // SAVE

	//=================================================================//

	#region CURRENT

	/// <summary>
	/// Is the PDP copy of the type the file the manifest names?
	/// </summary>
	public bool IsCurrent(DataType type)
	{
		string key = type.ToString();
		if (!mManifest.DataPaths.ContainsKey(key)) { return false; }

		string path = mManifest.DataPaths[key];
		if (mCurrent.ContainsKey(type) && mCurrent[type] == path) { return true; }

		return SaveUtils.GetLocalVersionName(type) == path;
	}

	public void SetCurrent(DataType type)
	{
		string key = type.ToString();
		if (!mManifest.DataPaths.ContainsKey(key)) { return; }

		mCurrent[type] = mManifest.DataPaths[key];
	}

	/// <summary>
	/// Splits the manifest's file name for the type ("LevelsData_[special].[branch].[version].bytes"; a branch label may carry a build letter, "T3").
	/// </summary>
	public void DeconstructFileNameForType(DataType type, out string special, out int branch, out int version)
	{
		special = "1";
		branch = 1;
		version = 1;

		string key = type.ToString();
		if (!mManifest.DataPaths.ContainsKey(key)) { return; }

		string name = mManifest.DataPaths[key];
		int start = name.IndexOf('_');
		string[] parts = name.Substring(start + 1).Split('.');

		if (parts.Length >= 1 && parts[0].Length > 0)
		{
			special = parts[0];
		}

		if (parts.Length >= 2)
		{
			branch = Utils.StringToInt(parts[1].TrimStart('D', 'T', 'S', 'P', 'C', 'N'), 1);
		}

		if (parts.Length >= 3)
		{
			version = Utils.StringToInt(parts[2], 1);
		}
	}

	#endregion // CURRENT

	//=================================================================//

	#region UTIL

	public string GetRedirectFolder()
	{
		return "Redirects/";
	}

	/// <summary>
	/// Builds below PRODUCTION carry their name in the manifest file name.
	/// </summary>
	private string ManifestFileName(BuildType type)
	{
		return ((type < BuildType.PRODUCTION) ? type.ToString() + "_" : string.Empty) + "ManifestData.txt";
	}

	/// <summary>
	/// Staging and up live on the production host, the rest on the development host.
	/// </summary>
	private string BuildURL(BuildType type)
	{
		return type >= BuildType.STAGING ? Globals.URL : Globals.DEV_URL;
	}

	private ManifestData GetClientManifest(ManifestsData manifests)
	{
		if (manifests == null || manifests.Manifests == null || !manifests.Manifests.ContainsKey(Globals.DataKey))
		{
			return null;
		}

		return manifests.Manifests[Globals.DataKey];
	}

	/// <summary>
	/// Puts this client's manifest in use, with the redirect's paths over it.
	/// </summary>
	private void SelectManifest()
	{
		ManifestData manifest = new ManifestData();
		manifest.Source = mManifests != null ? mManifests.Source : DataSource.None;

		ManifestData source = GetClientManifest(mManifests);
		if (source != null && source.DataPaths != null)
		{
			manifest.Version = source.Version;
			manifest.DataPaths = new Dictionary<string, string>(source.DataPaths);
		}

		if (mRedirect != null && mRedirect.DataPaths != null)
		{
			foreach (KeyValuePair<string, string> kvp in mRedirect.DataPaths)
			{
				manifest.DataPaths[kvp.Key] = kvp.Value;
			}
		}

		mManifest = manifest;
	}

	public void PrintManifestData()
	{
		Logger.Log(ToString(), DebugUtil.DebugLevel.INFO, LogTag.Data);
	}

	public override string ToString()
	{
		StringBuilder sb = new StringBuilder();
		sb.AppendLine("MANIFEST: " + mBuildType + " Build - Key: " + Globals.DataKey + " - Source: " + mManifest.Source);
		if (mRedirect != null)
		{
			sb.AppendLine("Redirect: " + mRedirectTag);
		}

		foreach (KeyValuePair<string, string> kvp in mManifest.DataPaths)
		{
			sb.AppendLine("    " + kvp.Key + ": " + kvp.Value);
		}

		return sb.ToString();
	}

	#endregion // UTIL
}
