using System;
using System.Net;
using System.Threading;
using UnityEngine;

/// <summary>
/// Can we reach the game's server? Answers right away (ConnectionTest, blocking for at most the timeout) or in the background.
/// A failed normal test is remembered for a while so downloads can skip the network (NormalFailedRecently).
/// </summary>
public static class NetworkTest
{
    private const float kFailMemory = 60.0f;

    private static bool sFailed = false;
    private static float sFailTime = 0.0f;

    public static bool NormalFailedRecently
    {
        get { return sFailed && Time.realtimeSinceStartup - sFailTime < kFailMemory; }
    }

    /// <summary>
    /// Records that the server could not be reached.
    /// </summary>
    public static void FailedConnection()
    {
        sFailed = true;
        sFailTime = Time.realtimeSinceStartup;
        Logger.Log("[NetworkTest]: Connection to the server failed.", 2, LogTag.Server);
    }

    /// <summary>
    /// Tests the connection now; runs onSuccess or onFail and returns the result.
    /// </summary>
    public static bool ConnectionTest(Action onSuccess = null, Action onFail = null)
    {
        bool connected = Application.internetReachability != NetworkReachability.NotReachable && ReachServer(PriorityType.Normal);
        Record(connected);

        if (connected && onSuccess != null)
        {
            onSuccess();
        }
        else if (!connected && onFail != null)
        {
            onFail();
        }

        return connected;
    }

    /// <summary>
    /// Tests the connection on a worker thread; the answer comes back on the main thread.
    /// </summary>
    public static void TestConnectionInBackground(PriorityType priority, Action<bool> onDone)
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            Finish(priority, false, onDone);
            return;
        }

        ThreadPool.QueueUserWorkItem(delegate(object state)
        {
            bool connected = ReachServer(priority);
            JobQueue.Instance.AddMainThreadJob(new DelegateJob(() => { Finish(priority, connected, onDone); }), false);
        });
    }

    private static void Finish(PriorityType priority, bool connected, Action<bool> onDone)
    {
        if (priority == PriorityType.Normal)
        {
            Record(connected);
        }

        if (onDone != null)
        {
            onDone(connected);
        }
    }

    private static void Record(bool connected)
    {
        if (connected)
        {
            sFailed = false;
        }
        else
        {
            FailedConnection();
        }
    }

    /// <summary>
    /// Any HTTP answer from the server (even an error status) means it is reachable.
    /// </summary>
    private static bool ReachServer(PriorityType priority)
    {
        try
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(Globals.URL);
            request.Method = "HEAD";
            request.Timeout = priority == PriorityType.High ? 4000 : (priority == PriorityType.Normal ? 2000 : 1000);
            using (request.GetResponse())
            {
                return true;
            }
        }
        catch (WebException e)
        {
            if (e.Response != null)
            {
                e.Response.Close();
                return true;
            }

            return false;
        }
        catch (Exception)
        {
            return false;
        }
    }
}
