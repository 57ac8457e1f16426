/*
 * A MonoBehaviour that fetches remote files. Text files use WWW coroutines and report the file,
 * its text or an error message, and a success flag. Typed data files use WebClient.OpenReadAsync.
 * Requests are kept in ActiveDownloads by file name, so a repeated request joins the running one,
 * and Update times them out. On completion DataManager deserializes the data, a main-thread job
 * saves it, and RunCallbacks reports the result. CancelAll refuses new downloads and turns late
 * completions into failures.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

public class DownloadUtil : MonoBehaviour
{
    /// <summary>
    /// Seconds, measured with unscaled time in Update, so a timeScale of zero doesn't stop the
    /// timeout.
    /// </summary>
    private const float kTimeOutTime = 8f;

    private bool CancelAll;
    private Dictionary<string, DownloadRequest> ActiveDownloads = new Dictionary<string, DownloadRequest>();
    /// <summary>
    /// Keys picked up while Update walks the dictionary; they are removed after the walk, because
    /// the dictionary can't change while it is being enumerated.
    /// </summary>
    private List<string> RemoveDownloads = new List<string>();

    public bool CancelAllValue
    {
        set
        {
            this.CancelAll = value;
        }
    }

    public void DownloadTextFiles(string url, string[] files, Action<string, string, bool> callback)
    {
        for(int i = 0; i < files.Length; ++i)
        {
            this.DownloadTextFile(url, files[i], callback);
        }
    }

    public void DownloadTextFile(string url, string file, Action<string, string, bool> callback)
    {
        this.StartCoroutine( WWWDownloadTextFile(url, file, callback) );
    }

    /// <summary>
    /// Empty text is checked before the error, so a failure with an empty body reports the
    /// empty-text message rather than the error.
    /// </summary>
    private IEnumerator WWWDownloadTextFile(string url, string file, Action<string, string, bool> callback)
    {
        WWW www = new WWW( url + file );
        yield return www;

        if( string.IsNullOrEmpty(www.text) )
        {
            if( callback != null )
                callback(file, "Download failed @" + url + " return empty text", false);
            yield break;
        }

        if( !string.IsNullOrEmpty(www.error) )
        {
            if( callback != null )
                callback(file, "Download failed @" + url + " return error\n" + www.error, false);
            yield break;
        }

        if( callback != null )
            callback(file, www.text, true);
    }

    /// <summary>
    /// Once cancelled, the callback runs at once with false. A name that is already downloading
    /// adds its callback to the existing request instead of starting a second one.
    /// </summary>
    public void Download<T>(DataType type, string name, DownloadRequestCallback callback, bool urlIncluded = false, bool hottest = false) where T : DataFile
    {
        if(this.CancelAll)
        {
            Logger.Log("Downloads have been canceled. cannot download: " + name, 2, LogTag.Data);
            callback(false, type);
            return;
        }

        lock (this.ActiveDownloads)   // downloads start on job threads and end on the thread pool
        if(this.ActiveDownloads.ContainsKey(name))
        {
            Logger.Log("Already downloading this file.",2, LogTag.Default);
            this.ActiveDownloads[name].Callbacks.Add(callback);
            return;
        }

        // Always passes true, so the network-failure branch is not reached from here.
        this.NetworkConnectionTestCallback<T>(true, type, name, callback, urlIncluded, hottest);
    }

    /// <summary>
    /// Only cancels the clients that are running; their entries leave the dictionary later through
    /// the completion or timeout paths.
    /// </summary>
    public void CancelAllDownloads()
    {
        this.CancelAll = true;

        lock (this.ActiveDownloads)   // downloads start on job threads and end on the thread pool
        foreach(KeyValuePair<string, DownloadRequest> kvp in this.ActiveDownloads)
        {
            if(kvp.Value.Client != null)
                kvp.Value.Client.CancelAsync();
        }
    }

    private void Update()
    {
        if(this.ActiveDownloads == null || this.ActiveDownloads.Count == 0)
            return;

        if(this.RemoveDownloads.Count > 0)
            this.RemoveDownloads.Clear();

        lock (this.ActiveDownloads)   // downloads start on job threads and end on the thread pool
        foreach(KeyValuePair<string, DownloadRequest> kvp in this.ActiveDownloads)
        {
            DownloadRequest request = kvp.Value;

            if (request == null)
            {
                Debug.LogWarning("[DownloadUtil]: The active download is null for key " + kvp.Key);
                this.RemoveDownloads.Add(kvp.Key);
                continue;
            }

            request.Time += Time.unscaledDeltaTime;
            // After 8 seconds the request is marked TimeOut and reported as failed. If the
            // completion event arrives later, TimeOut sends it down the failure path.
            if (request.Time > kTimeOutTime)
            {
                Logger.Log("Download Timed Out: " + request.FileName, 3, LogTag.Default);
                request.TimeOut = true;

                if (request.Client != null)
                    request.Client.CancelAsync();

                this.RemoveDownloads.Add(kvp.Key);
                request.RunCallbacks(false, request.Type);
            }
        }

        lock (this.ActiveDownloads)   // downloads start on job threads and end on the thread pool
        for(int i = 0; i < this.RemoveDownloads.Count; ++i)
        {
            this.ActiveDownloads.Remove(this.RemoveDownloads[i]);
        }
    }

    private void NetworkConnectionTestCallback<T>(bool success, DataType type, string name, DownloadRequestCallback callback, bool urlIncluded = false, bool hottest = false ) where T : DataFile
    {
        if (!success)
        {
            Logger.Log("Network failed while pulling: " + name, 3, LogTag.Data);
            callback(false, type);
            return;
        }

        DownloadRequest request = new DownloadRequest(type, name, callback);
        request.Hot = hottest;

        this.DownloadAsync<T>(request, urlIncluded);
    }

    private void DownloadAsync<T>(DownloadRequest request, bool urlIncluded) where T : DataFile
    {
        Logger.Log("Begin Download Async", 1, LogTag.Data);
        // Registered before the client starts, so Update can time it out and repeat requests can
        // attach their callbacks.
        lock (this.ActiveDownloads) this.ActiveDownloads.Add(request.FileName, request);

        WebClient client = new WebClient();
        string url = request.FileName;
        // Unless urlIncluded is set, the name is a path relative to Globals.URL.
        if (urlIncluded == false)
            url = Globals.URL + request.FileName;

        Logger.Log("Downloading File at: " + url, 1, LogTag.Data);
        request.Client = client;
        // The completion handler disposes and clears the client first, so the cancel and timeout
        // paths skip it afterwards.
        client.OpenReadCompleted += delegate(object s, OpenReadCompletedEventArgs e)
            {
                if (request.Client != null)
                {
                    request.Client.Dispose();
                    request.Client = null;
                }

                Logger.Log("Web Client Download Complete Event.", 1, LogTag.Data);

                this.OpenReadCallback<T>(e, request); 
            };

        using (client)
        {
            try
            {
                client.OpenReadAsync(new Uri(url));
            }
            catch (Exception ex)
            {
                Logger.Log("Warning: Error downlaoding [" + request.FileName + "] exception: " + ex.Message + "\n" + ex.ToString(), 3, LogTag.Data);
                request.RunCallbacks(false, request.Type);
                return;
            }
        }
    }

    /// <summary>
    /// The entry is removed first, so later requests for the same name start a new download.
    /// Deserialization is skipped once an error or a cancel is known.
    /// </summary>
    private void OpenReadCallback<T>(OpenReadCompletedEventArgs e, DownloadRequest request) where T : DataFile
    {
        Logger.Log("Open Read Callback for: " + request.FileName, 1, LogTag.Default);
        lock (this.ActiveDownloads)   // downloads start on job threads and end on the thread pool
        if (this.ActiveDownloads.ContainsKey(request.FileName))
        {
            this.ActiveDownloads.Remove(request.FileName);
        }

        bool error = false;
        if (e.Cancelled || request.TimeOut || e.Error != null )
            error = true;

        T data = null;
        if(error == false && CancelAll == false && !DataManager.Instance.Deserialize<T>(request.FileName, e.Result, out data))
            error = true;

        if (error || this.CancelAll)
        {
            Logger.Log("Main Thread on Fail or Cancel...", 1, LogTag.Default);
            this.HandleDownloadFail(e, request);
        }
        else
        {
            if (request.Hot)
                data.Source = DataSource.Hottest;
            else
                data.Source = DataSource.Internet;

            // Saving and the success callbacks run as a main-thread job. The file is saved under
            // the last path segment, so "levels/pack1.json" becomes "pack1.json".
            JobQueue.Instance.AddMainThreadJob(new DelegateJob(()=>
                { 
                    string[] names = request.FileName.Split('/');
                    string FileName = names[names.Length-1];

                    DataManager.Instance.SaveDownloadedFileToPDP<T>(request.Type, data, FileName);

                    this.HandleDownloadSuccess(e, request);
                }), true);
        }
    }

    private void HandleDownloadSuccess(OpenReadCompletedEventArgs e, DownloadRequest request)
    {
        Logger.Log("Download " + request.Type.ToString() + " was successful. - " + Time.time, 1, LogTag.Data);
        e.Result.Close();
        request.RunCallbacks(true, request.Type);
    }

    /// <summary>
    /// Reasons are reported in order: timeout, then cancel, then error, then unknown. The finally
    /// block makes sure the callbacks still run if logging or closing the stream throws.
    /// </summary>
    private void HandleDownloadFail(OpenReadCompletedEventArgs e, DownloadRequest request)
    {
        try
        {
            StringBuilder str = new StringBuilder();
            str.Append("Handle Download " + request.Type.ToString() + " failed.\nRequest: " + request.FileName + "\n");

            if (request.TimeOut )
                str.Append("The download request Timed out at: " + request.Time.ToString());
            else if (e.Cancelled)
                str.Append("The download request was canceled.");
            else if (e.Error != null)
                str.Append("Error: " + e.Error.Message);
            else
                str.Append("Fail Reason is Unknown");

            Logger.Log(str.ToString(), 3, LogTag.Data);

            if (e != null && e.Result != null)
                e.Result.Close();

            lock (this.ActiveDownloads)   // downloads start on job threads and end on the thread pool
            if (this.ActiveDownloads.ContainsKey(request.FileName))
            {
                this.ActiveDownloads.Remove(request.FileName);
            }
        }
        catch (Exception ex)
        {
            Logger.Log("Exception caught " + ex.ToString(),3, LogTag.Default);
        }
        finally
        {
            request.RunCallbacks(false, request.Type);
        }
    }
}

/// <summary>
/// One request per file name, gathering the callbacks of every caller that asked for it while it
/// was running.
/// </summary>
public class DownloadRequest
{
    public bool Complete;
    public string FileName;
    public DataType Type;
    public float Time;
    public List<DownloadRequestCallback> Callbacks = new List<DownloadRequestCallback>();
    public WebClient Client;
    public bool Hot;
    public bool TimeOut;

    public DownloadRequest(DataType type, string name, DownloadRequestCallback callback)
    {
        this.Type = type;
        this.FileName = name;
        this.Callbacks.Add(callback);
        this.Complete = false;
        this.Time = 0;
    }

    /// <summary>
    /// Queues a main-thread job that invokes each non-null callback in order and then clears the
    /// list, so a run that executes after it finds no callbacks left.
    /// </summary>
    public void RunCallbacks(bool success, DataType type)
    {
        JobQueue.Instance.AddMainThreadJob(new DelegateJob(()=>
            {
                for(int i = 0; i < this.Callbacks.Count; ++i)
                {
                    if(this.Callbacks[i] != null)
                    {
                        Logger.Log("Running Download Request callback: " + i.ToString(), 1, LogTag.Default);
                        this.Callbacks[i].Invoke(success, type);
                    }
                }

                this.Callbacks.Clear();
            }), true);
    }
}
