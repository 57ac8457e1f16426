/*
 * Wraps Firebase Messaging behind a status check. Initilize starts the asynchronous dependency
 * check and stores its result. Topic subscribe and unsubscribe calls do nothing until that status
 * is Available. Message handlers are attached to or removed from the FirebaseMessaging event
 * directly, with no status check.
 */
using System;
using Firebase.Messaging;

/// <summary>
/// Firebase push messaging: the dependency check, topic subscriptions and message callbacks (wrapped by NotificationManager).
/// </summary>
public static class FirebaseManager
{
    /// <summary>
    /// Starts as unavailable, so topic calls made before the check finishes are ignored.
    /// </summary>
    private static Firebase.DependencyStatus mStatus = Firebase.DependencyStatus.UnavailableOther;

    public static Firebase.DependencyStatus Status
    {
        get { return mStatus; }
    }

    public static void Initilize()
    {
        Firebase.FirebaseApp.CheckAndFixDependenciesAsync().ContinueWith(task =>
        {
            // A faulted check is recorded as UnavailableOther without reading task.Result, which
            // would throw on a faulted task.
            mStatus = task.IsFaulted ? Firebase.DependencyStatus.UnavailableOther : task.Result;
            Logger.Log("[Firebase]: Dependency status " + mStatus, 1, LogTag.Init);
        });
    }

    public static void MessageReceivedCallback(EventHandler<MessageReceivedEventArgs> handler)
    {
        FirebaseMessaging.MessageReceived += handler;
    }

    public static void RemoveMessageReceivedCallback(EventHandler<MessageReceivedEventArgs> handler)
    {
        FirebaseMessaging.MessageReceived -= handler;
    }

    public static void SubscribeToTopic(string topic)
    {
        if (mStatus == Firebase.DependencyStatus.Available)
        {
            FirebaseMessaging.SubscribeAsync(topic);
        }
    }

    public static void UnSubscribeToTopic(string topic)
    {
        if (mStatus == Firebase.DependencyStatus.Available)
        {
            FirebaseMessaging.UnsubscribeAsync(topic);
        }
    }
}
