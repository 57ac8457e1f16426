using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// Decides when the game's data must be refreshed while it runs: each login tells the server's manifest and redirect change times;
/// when they are newer than our last manifest download, DataRefresh downloads what changed and restarts the managers that read
/// it; the systems built from the data (levels, episodes, tutorials) are rebuilt at the next safe point.
/// </summary>
public class RefreshManager
{
	#region PRIVATE_MEMBERS

	private static RefreshManager _instance;

	//== Types a refresh brings up to date, in download order ==
	private static readonly DataType[] kRefreshTypes = new DataType[]
	{
		DataType.Assets, DataType.Levels, DataType.Content, DataType.Phrases, DataType.Store, DataType.Shop, DataType.Rate,
		DataType.Tutorials, DataType.Episodes, DataType.Retention, DataType.Tuning, DataType.Likes, DataType.Rewards, DataType.Notifications
	};

	private DateTime mManifestChangeTime;
	private DateTime mRedirectChangeTime;

	private bool mLevelsNeedRefresh;
	private bool mEpisodesNeedRefresh;
	private bool mTutorialsNeedRefresh;

	private bool mRefreshing;
	private int mPendingDownloads;
	private bool mDownloadsSucceeded;
	private HashSet<DataType> mRefreshed = new HashSet<DataType>();
	private Action<bool> mOnRefreshDone;

	#endregion // PRIVATE_MEMBERS

	//=================================================================//

	#region PUBLIC_MEMBERS

	public static RefreshManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new RefreshManager();
			}

			return _instance;
		}
	}

	/// <summary>
	/// The server changed its manifest or redirect after we last downloaded them.
	/// </summary>
	public bool NeedsDataRefresh
	{
		get
		{
			if (mRefreshing) { return false; }

			bool manifestChanged = mManifestChangeTime != default(DateTime) && mManifestChangeTime > SaveUtils.GetLastManifestDownloadTime();
			bool redirectChanged = mRedirectChangeTime != default(DateTime) && mRedirectChangeTime > SaveUtils.GetLastRedirectDownloadTime();
			return manifestChanged || redirectChanged;
		}
	}

	/// <summary>
	/// Refreshed data is in, but the levels or episodes built from it are not rebuilt yet.
	/// </summary>
	public bool NeedsSystemsRefresh
	{
		get { return mLevelsNeedRefresh || mEpisodesNeedRefresh; }
	}

	#endregion // PUBLIC_MEMBERS

	//=================================================================//

	public bool Init()
	{
		mManifestChangeTime = default(DateTime);
		mRedirectChangeTime = default(DateTime);
		mLevelsNeedRefresh = false;
		mEpisodesNeedRefresh = false;
		mTutorialsNeedRefresh = false;
		mRefreshing = false;
		mRefreshed.Clear();
		return true;
	}

	/// <summary>
	/// Times the server last changed the manifest and the redirect files (from the login details; default when not sent).
	/// </summary>
	public void SetManifestChangedTimes(DateTime manifestTime, DateTime redirectTime)
	{
		mManifestChangeTime = manifestTime.Kind == DateTimeKind.Local ? manifestTime.ToUniversalTime() : manifestTime;
		mRedirectChangeTime = redirectTime.Kind == DateTimeKind.Local ? redirectTime.ToUniversalTime() : redirectTime;
	}

	#region DATA_REFRESH

	/// <summary>
	/// Downloads the manifest again, then every data file it names that we don't have yet; reloads the game's core data.
	/// </summary>
	public void DataRefresh(Action<bool> onDone)
	{
		if (mRefreshing)
		{
			Logger.Log("[RefreshManager]: Data refresh already running.", DebugUtil.DebugLevel.WARNING, LogTag.Data);
			return;
		}

		mRefreshing = true;
		mOnRefreshDone = onDone;
		mRefreshed.Clear();

		ManifestManager.Instance.DownloadManifest(delegate(bool success)
		{
			if (!success)
			{
				FinishDataRefresh(false);
				return;
			}

			List<DataType> stale = new List<DataType>();
			for (int i = 0; i < kRefreshTypes.Length; i++)
			{
				if (!ManifestManager.Instance.IsCurrent(kRefreshTypes[i]))
				{
					stale.Add(kRefreshTypes[i]);
				}
			}

			Logger.Log("[RefreshManager]: " + stale.Count + " data types changed on the server.", DebugUtil.DebugLevel.INFO, LogTag.Data);
			if (stale.Count == 0)
			{
				FinishDataRefresh(true);
				return;
			}

			mPendingDownloads = stale.Count;
			mDownloadsSucceeded = true;
			for (int i = 0; i < stale.Count; i++)
			{
				StartDownload(stale[i]);
			}
		});
	}

	private void StartDownload(DataType type)
	{
		switch (type)
		{
			case DataType.Assets: DataManager.Instance.DownloadData<AssetsData>(type, FinishDownload); break;
			case DataType.Levels: DataManager.Instance.DownloadData<LevelsData>(type, FinishDownload); break;
			case DataType.Content: DataManager.Instance.DownloadData<ContentData>(type, FinishDownload); break;
			case DataType.Phrases: DataManager.Instance.DownloadData<PhrasesData>(type, FinishDownload); break;
			case DataType.Store: DataManager.Instance.DownloadData<StoreData>(type, FinishDownload); break;
			case DataType.Shop: DataManager.Instance.DownloadData<ShopData>(type, FinishDownload); break;
			case DataType.Rate: DataManager.Instance.DownloadData<RateData>(type, FinishDownload); break;
			case DataType.Tutorials: DataManager.Instance.DownloadData<TutorialsData>(type, FinishDownload); break;
			case DataType.Episodes: DataManager.Instance.DownloadData<EpisodesData>(type, FinishDownload); break;
			case DataType.Retention: DataManager.Instance.DownloadData<RetentionData>(type, FinishDownload); break;
			case DataType.Tuning: DataManager.Instance.DownloadData<TuningData>(type, FinishDownload); break;
			case DataType.Likes: DataManager.Instance.DownloadData<LikesData>(type, FinishDownload); break;
			case DataType.Rewards: DataManager.Instance.DownloadData<RewardsData>(type, FinishDownload); break;
			case DataType.Notifications: DataManager.Instance.DownloadData<NotificationsData>(type, FinishDownload); break;
		}
	}

	private void FinishDownload(bool success, DataType type)
	{
		Logger.Log("[RefreshManager]: Refresh of " + type + (success ? " done: version " + DataManager.Instance.GetDataVersion(type) + " in use." : " failed."), DebugUtil.DebugLevel.INFO, LogTag.Data);
		if (success)
		{
			mRefreshed.Add(type);
		}
		else
		{
			mDownloadsSucceeded = false;
		}

		mPendingDownloads--;
		if (mPendingDownloads <= 0)
		{
			FinishDataRefresh(mDownloadsSucceeded);
		}
	}

	private void FinishDataRefresh(bool success)
	{
		mRefreshing = false;

		if (mRefreshed.Count > 0)
		{
			Game.Instance.LoadCoreData();
			if (mRefreshed.Contains(DataType.Assets))
			{
				AssetBundleManager.Instance.ReStartUp();
			}
			// the managers that read their data only at start-up take the new files through the boot's start-up calls
			if (mRefreshed.Contains(DataType.Phrases) || mRefreshed.Contains(DataType.Likes))
			{
				QuoteManager.Instance.StartUp();
			}
			if (mRefreshed.Contains(DataType.Store) || mRefreshed.Contains(DataType.Shop))
			{
				StoreManager.Instance.StartUp();
			}
			if (mRefreshed.Contains(DataType.Retention))
			{
				DailyLoginManager.Instance.Init();
			}
			if (mRefreshed.Contains(DataType.Rate))
			{
				RateAppManager.Instance.Setup();
			}
			if (mRefreshed.Contains(DataType.Tutorials))
			{
				mTutorialsNeedRefresh = true;
				RefreshTutorials();
			}

			mLevelsNeedRefresh = true;
			mEpisodesNeedRefresh = true;
		}

		Action<bool> onDone = mOnRefreshDone;
		mOnRefreshDone = null;
		if (onDone != null)
		{
			onDone(success);
		}
	}

	#endregion // DATA_REFRESH

	#region SYSTEMS_REFRESH

	/// <summary>
	/// Rebuilds the episodes from the refreshed data.
	/// </summary>
	public void RefreshEpisodesOnly()
	{
		if (!mEpisodesNeedRefresh) { return; }

		mEpisodesNeedRefresh = false;
		if (!EpisodeManager.Instance.StartUp())
		{
			Logger.Log("[RefreshManager]: Episodes refresh failed.", DebugUtil.DebugLevel.ERROR, LogTag.Data);
		}
	}

	/// <summary>
	/// Rebuilds the level progression from the refreshed data.
	/// </summary>
	public void RefreshLevelsOnly()
	{
		if (!mLevelsNeedRefresh) { return; }

		mLevelsNeedRefresh = false;
		Game.Instance.Progress.ReloadLevels();
		RefreshTutorials();
	}

	/// <summary>
	/// Reloads the tutorials from the refreshed data once none is running (a reload cancels every tutorial chain).
	/// </summary>
	private void RefreshTutorials()
	{
		if (!mTutorialsNeedRefresh || Game.Instance.Tutorials.IsActive) { return; }

		mTutorialsNeedRefresh = false;
		Game.Instance.Tutorials.RefreshTutorials();
	}

	#endregion // SYSTEMS_REFRESH

	public void PrintRefreshTimes()
	{
		Logger.Log(ToString(), DebugUtil.DebugLevel.INFO, LogTag.Data);
	}

	public override string ToString()
	{
		StringBuilder sb = new StringBuilder();
		sb.AppendLine("REFRESH TIMES:");
		sb.AppendLine("    Manifest Changed: " + mManifestChangeTime.ToString("u") + " - Downloaded: " + SaveUtils.GetLastManifestDownloadTime().ToString("u"));
		sb.AppendLine("    Redirect Changed: " + mRedirectChangeTime.ToString("u") + " - Downloaded: " + SaveUtils.GetLastRedirectDownloadTime().ToString("u"));
		sb.AppendLine("    Needs Data Refresh: " + NeedsDataRefresh + " - Needs Systems Refresh: " + NeedsSystemsRefresh);
		return sb.ToString();
	}
}
