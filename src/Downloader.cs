using UnityEngine;
using System;
using System.Net;

/// <summary>
/// Raw HTTP fetch of one file: hands the bytes to a DownloaderCallback on the main thread (through the JobQueue).
/// DownloadUtil is the typed sibling that deserializes and saves DataFiles.
/// </summary>
public class Downloader
{
	private const float kDefaultTimeOut = 8f;

	private static Downloader _instance;

	public static Downloader Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new Downloader();
			}

			return _instance;
		}
	}

	/// <summary>
	/// Downloads folder + fileName. Fails when the request errors or takes longer than timeOut seconds.
	/// </summary>
	public void Download(string folder, string fileName, DownloaderCallback callback, float timeOut = kDefaultTimeOut)
	{
		string url = folder + fileName;
		Logger.Log("Downloading File at: " + url, DebugUtil.DebugLevel.VERBOSE, LogTag.Data);

		WebClient client = new WebClient();
		System.Threading.Timer timer = null;
		client.DownloadDataCompleted += delegate(object s, DownloadDataCompletedEventArgs e)
		{
			if (timer != null) { timer.Dispose(); }

			bool success = !e.Cancelled && e.Error == null;
			if (!success)
			{
				Logger.Log("Download of [" + url + "] failed: " + (e.Cancelled ? "timed out" : e.Error.Message), DebugUtil.DebugLevel.WARNING, LogTag.Data);
			}
			byte[] data = success ? e.Result : null;
			client.Dispose();

			RunCallback(callback, success, data);
		};

		try
		{
			timer = new System.Threading.Timer(delegate(object state) { client.CancelAsync(); }, null, (int)(timeOut * 1000f), System.Threading.Timeout.Infinite);
			client.DownloadDataAsync(new Uri(url));
		}
		catch (Exception e)
		{
			Logger.Log("Warning: Error downloading [" + url + "] exception: " + e.Message, DebugUtil.DebugLevel.ERROR, LogTag.Data);
			if (timer != null) { timer.Dispose(); }
			client.Dispose();
			RunCallback(callback, false, null);
		}
	}

	private void RunCallback(DownloaderCallback callback, bool success, byte[] data)
	{
		if (callback == null) { return; }

		JobQueue.Instance.AddMainThreadJob(new DelegateJob(() =>
		{
			callback(success, data);
		}), false);
	}
}
