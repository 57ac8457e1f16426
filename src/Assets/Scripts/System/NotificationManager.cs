/*
 * Handles push notifications and scheduled local notifications. Topic subscriptions are kept in a
 * string list mirrored to SaveUtils and FirebaseManager, with paired topics kept mutually
 * exclusive, and can be packed into a bit mask stored through BlobUtil. Incoming push messages are
 * flattened into a key/value dictionary. That dictionary is shown as a dialog at once during a
 * level, or else held for HasNotification. ScheduleNotifications cancels and reschedules
 * lives-full, come-back and infinite-lives reminders through LocalNotification, each under a fixed
 * id.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using System.Text;
using Firebase.Messaging;

public class NotificationManager
{
    #region Singleton
    private static NotificationManager _instance;
    #endregion
    #region Properties
    /// <summary>
    /// Maps each topic to its opposite in both directions, filled by SetTopicPairs.
    /// </summary>
    private Dictionary<SubscriptionTopic, SubscriptionTopic> _topicPairs;
    private List<string> _messageList;
    private List<DateTime> _messageTimes;
    /// <summary>
    /// Topic names as strings; replaced wholesale by LoadTopicSubscriptions.
    /// </summary>
    private List<string> _subscriptions;
    /// <summary>
    /// Null until the first push message arrives, then reused and cleared for each one.
    /// </summary>
    private Dictionary<string, string> _notificationValues;

    /// <summary>
    /// Base time for the come-back reminders; holds DateTime's default until SetUnpausedTime runs.
    /// </summary>
    private DateTime _returnAlertTime;

    private string _deviceToken;

    private static UnityEngine.Color32 mBgColor = new UnityEngine.Color32(255, 68, 68, 255);
    #endregion
    #region Constructors
    private NotificationManager()
    {
        _messageList = new List<string>();
        _messageTimes = new List<DateTime>();
        _subscriptions = new List<string>();
        _topicPairs = new Dictionary<SubscriptionTopic, SubscriptionTopic>();
        _deviceToken = null;
    }
    #endregion
    public static NotificationManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new NotificationManager();
            }
            return _instance;
        }
    }
    public string[] CurrentSubscriptions { get { return _subscriptions.ToArray(); } }
    /// <summary>
    /// True only after a push message left values that ShowNotification has not yet cleared.
    /// </summary>
    public bool HasNotification { get { return _notificationValues != null && _notificationValues.Count > 0; } }

    public void OnDestroy()
    {
        FirebaseManager.RemoveMessageReceivedCallback(OnMessageReceived);
    }

    /// <summary>
    /// Does nothing until Instance has created the manager; it never creates it itself.
    /// </summary>
    public static void SetNotification(NotificationType i_type, int i_delay, string i_title, string i_message, bool i_largeIcon)
    {
        if (_instance == null)
        {
            return;
        }
        _instance.SetLocalNotification(i_type, i_delay, i_title, i_message, i_largeIcon);
    }
    public bool Initialize()
    {
        return InitializeFirebase();
    }
    /// <summary>
    /// Treats each topic value as a bit flag: a topic is listed when its bits overlap the stored
    /// int. Example: with 5 stored, a topic worth 4 is included and one worth 2 is not; a topic
    /// worth 0 never is.
    /// </summary>
    public List<SubscriptionTopic> UnpackSubscriptionsBlob()
    {
        int subscriptionsInt = BlobUtil.GetSubscriptions();
        UnityEngine.Debug.Log("Subscription int: " + subscriptionsInt);
        List<SubscriptionTopic> list = new List<SubscriptionTopic>();

        SubscriptionTopic[] subs = Utils.GetEnumArray<SubscriptionTopic>();

        for (int i = 0; i < subs.Length; i++)
        {
            int val = (int)subs[i];
            bool subscribed = (subscriptionsInt & (val)) > 0;
            if (subscribed)
            {
                list.Add(subs[i]);
            }
        }

        StringBuilder sb = new StringBuilder("Subscribed Topics:\n");
        for (int i = 0; i < list.Count; i++)
        {
            sb.AppendLine("    Topic: " + list[i]);
        }
        UnityEngine.Debug.Log(sb.ToString());
        return list;
    }

    public void SyncTopicSubscriptions()
    {
        int subs = PackSubscriptionsBlob();
        BlobUtil.SetSubscriptions(subs);
    }
    /// <summary>
    /// Adds the topic to the list, save data and Firebase, then drops its paired opposite, so of
    /// each pair only the one subscribed last stays; an already listed topic is left alone.
    /// Example: subscribing to Facebook removes NonFacebook.
    /// </summary>
    public void SubscribeToTopic(SubscriptionTopic topic)
    {
        try
        {
            string t = topic.ToString();
            if (_subscriptions.Contains(t))
            {
                return;
            }
            Logger.Log("[NotificationManager]: Subscribing to Topic: " + topic, Logger.Level.FLOW, LogTag.Notifications);
            _subscriptions.Add(t);
            SaveUtils.SubscribeToTopic(t);
            FirebaseManager.SubscribeToTopic(t);

            if (_topicPairs.ContainsKey(topic))
            {
                UnsubscribeFromTopic(_topicPairs[topic]);
            }
        }
        catch (Exception ex)
        {
            // Errors are logged and swallowed, so the steps done before the throw stay applied.
            UnityEngine.Debug.LogError("[NotificationManager]: Error Caught Subscribing to Topic\n" + ex.Message);
        }
    }
    public void ScheduleNotifications()
    {
        // Cancelling first means rescheduling replaces the earlier reminders instead of stacking
        // them.
        CancelAllNotifications();

        ScheduleLivesFullNotification();
        ScheduleComeBackNotifications();
        ScheduleInfiniteLivesExpires();
    }
    public void CancelAllNotifications()
    {
        // Cancels ids 0 to 6, then 8 to 16, the ids ScheduleComeBackNotifications uses.
        for (int i = 0; i < 7; i++)
        {
            LocalNotification.CancelNotification(i);
        }
        for (int i = 1; i < 10; i++)
        {
            LocalNotification.CancelNotification(7 + i);
        }
    }
    public void SetUnpausedTime()
    {
        // Sets the base from which the come-back reminders are spaced.
        _returnAlertTime = TimeKeeper.SafeUtcTime;
    }
    public void ShowNotification()
    {
        GenericPushNotificationDialog dialog = DialogManager.Instance.Show<GenericPushNotificationDialog>("GenericPushNotificationDialog", CanvasTarget.Main);
        dialog.Setup(_notificationValues);
        // Cleared after Setup so HasNotification turns false; a message must have arrived first,
        // since the dictionary is null before that.
        _notificationValues.Clear();
    }
    #region Internal Methods
    private bool InitializeFirebase()
    {
        try
        {
            // Pairs are filled before the availability check, so they exist even without Firebase;
            // the Clear inside keeps a repeated call from failing on duplicate keys.
            SetTopicPairs();

            // Without Firebase no callbacks are linked, subscriptions are not loaded, and false is
            // returned.
            if (FirebaseManager.Status != Firebase.DependencyStatus.Available)
            {
                UnityEngine.Debug.LogWarning("[NotificationManager]: Firebase is not available");
                return false;
            }
            LinkFirebaseActions();
            LoadTopicSubscriptions();

            return true;
        }
        catch (Exception ex)
        {
            Logger.Log("[NotificationManager]: Initialize firebase Error\n" + ex, Logger.Level.ERROR, LogTag.Notifications);
            return false;
        }
    }
    private void LinkFirebaseActions()
    {
        FirebaseManager.MessageReceivedCallback(OnMessageReceived);
        FirebaseMessaging.TokenReceived += OnTokenReceived;

        Logger.Log("[NotificationManager]: Firebase actions linked", Logger.Level.FLOW, LogTag.Notifications);
    }
    private void SetTopicPairs()
    {
        _topicPairs.Clear();
        _topicPairs.Add(SubscriptionTopic.EventPlayer, SubscriptionTopic.NonEventPlayer);
        _topicPairs.Add(SubscriptionTopic.Facebook, SubscriptionTopic.NonFacebook);
        _topicPairs.Add(SubscriptionTopic.GameFinished, SubscriptionTopic.NonGameFinished);
        _topicPairs.Add(SubscriptionTopic.QuoteShared, SubscriptionTopic.NonQuoteShared);
        _topicPairs.Add(SubscriptionTopic.Spender, SubscriptionTopic.NonSpender);

        _topicPairs.Add(SubscriptionTopic.NonEventPlayer, SubscriptionTopic.EventPlayer);
        _topicPairs.Add(SubscriptionTopic.NonFacebook, SubscriptionTopic.Facebook);
        _topicPairs.Add(SubscriptionTopic.NonGameFinished, SubscriptionTopic.GameFinished);
        _topicPairs.Add(SubscriptionTopic.NonQuoteShared, SubscriptionTopic.QuoteShared);
        _topicPairs.Add(SubscriptionTopic.NonSpender, SubscriptionTopic.Spender);
    }
    private void LoadTopicSubscriptions()
    {
        Logger.Log("Load Topic Subscriptions", Logger.Level.FLOW, LogTag.Notifications);

        // Saved topics replace the in-memory list; an empty result is taken as a new user, who is
        // subscribed to each Non topic through SubscribeToTopic so save data and Firebase match.
        _subscriptions = SaveUtils.GetSubscriptionTopics();

        if (_subscriptions.Count == 0)
        {
            Logger.Log("New User: Registering Original Topic Subscriptions", Logger.Level.FLOW, LogTag.Notifications);

            SubscribeToTopic(SubscriptionTopic.NonGameFinished);
            SubscribeToTopic(SubscriptionTopic.NonEventPlayer);
            SubscribeToTopic(SubscriptionTopic.NonQuoteShared);
            SubscribeToTopic(SubscriptionTopic.NonFacebook);
            SubscribeToTopic(SubscriptionTopic.NonSpender);
        }
    }
    public void PrintSubscriptions()
    {
        StringBuilder sb = new StringBuilder("Subscribed Topics:\n");
        for (int i = 0; i < _subscriptions.Count; i++)
        {
            sb.AppendLine("    Topic: " + _subscriptions[i]);
        }
        UnityEngine.Debug.Log(sb.ToString());
    }

    /// <summary>
    /// Adds topic values rather than OR-ing them, which equals the mask UnpackSubscriptionsBlob
    /// reads only while each listed topic has its own distinct bits and no name repeats. Example:
    /// topics worth 1 and 4 give 5.
    /// </summary>
    int PackSubscriptionsBlob()
    {
        int packedNum = 0;
        for (int i = 0; i < _subscriptions.Count; i++)
        {
            SubscriptionTopic valEnum = Utils.ParseEnum<SubscriptionTopic>(_subscriptions[i], true);
            packedNum += (int)valEnum;
        }
        UnityEngine.Debug.Log("Packed Subscriptions: " + packedNum);
        return packedNum;
    }

    private void UnsubscribeFromTopic(SubscriptionTopic topic)
    {
        string t = topic.ToString();
        // Only a topic already in the list is removed from the list, save data and Firebase.
        if (!_subscriptions.Contains(t))
        {
            return;
        }
        _subscriptions.Remove(t);
        SaveUtils.UnsubscribeFromTopic(t);
        FirebaseManager.UnSubscribeToTopic(t);
    }
    #region Scheduling
    private void SetLocalNotification(NotificationType i_type, int i_delay, string i_title, string i_message, bool i_largeIcon)
    {
        SetLocalNotificationInt((int)i_type, i_delay, i_title, i_message, i_largeIcon);
    }
    /// <summary>
    /// The two calls differ only in the large icon name; both pass the same colour, flags and
    /// inexact execution mode. The id is what CancelAllNotifications later cancels by.
    /// </summary>
    private void SetLocalNotificationInt(int i_id, int i_delay, string i_title, string i_message, bool i_largeIcon)
    {
        if (i_largeIcon)
        {
            LocalNotification.SendNotification(i_id, i_delay, i_title, i_message, mBgColor, false, false, true, "notify_icon_large", LocalNotification.NotificationExecuteMode.Inexact);
        }
        else
        {
            LocalNotification.SendNotification(i_id, i_delay, i_title, i_message, mBgColor, false, false, true, null, LocalNotification.NotificationExecuteMode.Inexact);
        }
    }
    private void SendLocalNotification(string message, DateTime dateTime, IDictionary userInfo = null)
    {
    }
    #endregion
    #region Schedule Local Notifications
    private void ScheduleLivesFullNotification()
    {
        if (Inventory.Instance.IsFull(RCRID.Life))
        {
            return;
        }
        DateTime lastEarned = SaveUtils.GetLastTimeLifeEarned();
        // Time to a full stock is the per-life minutes times the missing lives, counted from the
        // last life earned. Example: 30 minutes per life, a maximum of 5 and 2 held give 90
        // minutes.
        int min = Globals.MinutesToGainLife * (Inventory.Instance.MaxOf(RCRID.Life) - Inventory.Instance.CountOf(RCRID.Life));
        DateTime targetTime = lastEarned.AddMinutes(min);
        DateTime minTime = DateTime.UtcNow.AddMinutes(Globals.MinMinutesForGainLifeNotification);
        // A target earlier than the minimum lead time is pushed later by that minimum, not set to
        // it. Example: with a 20-minute minimum and a target 10 minutes ago, it moves to 10
        // minutes from now.
        if (targetTime < minTime)
        {
            targetTime = targetTime.AddMinutes(Globals.MinMinutesForGainLifeNotification);
        }

        if (Game.Instance.Notifications != null)
        {
            string message = CSVManager.Get("GameText", Game.Instance.Notifications.GetRandomNotification(NotificationType.LivesFull).Message, CSVManager.Language);
            // The delay is measured from DateTime.UtcNow, and the int cast truncates it to whole
            // seconds.
            long t = targetTime.Ticks - DateTime.UtcNow.Ticks;
            TimeSpan timeTillEvent = new TimeSpan(t);
            SetLocalNotification(NotificationType.LivesFull, (int)timeTillEvent.TotalSeconds, "BoldMoves", message, false);
        }
    }
    private void ScheduleInfiniteLivesExpires()
    {
        // Expiry is now plus the remaining infinite time; a negative remainder puts it in the past
        // and nothing is scheduled.
        DateTime infLivesExpire = TimeKeeper.SafeUtcTime.Add(LifeManager.Instance.InfiniteTime);

        DateTime now = TimeKeeper.SafeUtcTime;

        if (infLivesExpire < now)
        {
            return;
        }


        DateTime twoHr = infLivesExpire.AddHours(-5);
        DateTime oneHr = infLivesExpire.AddHours(-2);
        DateTime thirtyMin = infLivesExpire.AddHours(-1);
        DateTime fifteenMin = infLivesExpire.AddMinutes(-30);
        DateTime fiveMin = infLivesExpire.AddMinutes(-15);

        // Checks the marks 5 hours, 2 hours, 1 hour and 30 minutes before expiry in that order and
        // schedules only the first still in the future. Example: with 3 hours left the 5-hour mark
        // has passed, so InfLives1Hour fires in 1 hour.
        if (twoHr > now)
        {
            string message = CSVManager.Get("GameText", Game.Instance.Notifications.GetRandomNotification(NotificationType.InfLives2Hour).Message, CSVManager.Language);
            long t = twoHr.Ticks - DateTime.UtcNow.Ticks;
            TimeSpan timeTillEvent = new TimeSpan(t);
            SetLocalNotification(NotificationType.InfLives2Hour, (int)timeTillEvent.TotalSeconds, "BoldMoves", message, false);
            return;
        }
        if (oneHr > now)
        {
            string message = CSVManager.Get("GameText", Game.Instance.Notifications.GetRandomNotification(NotificationType.InfLives1Hour).Message, CSVManager.Language);
            long t = oneHr.Ticks - DateTime.UtcNow.Ticks;
            TimeSpan timeTillEvent = new TimeSpan(t);
            SetLocalNotification(NotificationType.InfLives1Hour, (int)timeTillEvent.TotalSeconds, "BoldMoves", message, false);
            return;
        }
        if (thirtyMin > now)
        {
            string message = CSVManager.Get("GameText", Game.Instance.Notifications.GetRandomNotification(NotificationType.InfLives30Min).Message, CSVManager.Language);
            long t = thirtyMin.Ticks - DateTime.UtcNow.Ticks;
            TimeSpan timeTillEvent = new TimeSpan(t);
            SetLocalNotification(NotificationType.InfLives30Min, (int)timeTillEvent.TotalSeconds, "BoldMoves", message, false);
            return;
        }
        if (fifteenMin > now)
        {
            string message = CSVManager.Get("GameText", Game.Instance.Notifications.GetRandomNotification(NotificationType.InfLives15Min).Message, CSVManager.Language);
            long t = fifteenMin.Ticks - DateTime.UtcNow.Ticks;
            TimeSpan timeTillEvent = new TimeSpan(t);
            SetLocalNotification(NotificationType.InfLives15Min, (int)timeTillEvent.TotalSeconds, "BoldMoves", message, false);
            return;
        }
    }
    //used for getting users to unpause
    private void ScheduleComeBackNotifications()
    {
        DateTime targetTime = _returnAlertTime;
        // Schedules nine reminders at one to nine intervals after the base time, under ids 8 to
        // 16, each with its own randomly picked message. Example: with a 24-hour interval, the
        // third fires 72 hours after the base.
        for (int i = 1; i < 10; i++)
        {
            targetTime = targetTime + Globals.TimeBetweenComeBackNotifications;
            string message = CSVManager.Get("GameText", Game.Instance.Notifications.GetRandomNotification(NotificationType.ComeBack).Message, CSVManager.Language);
            long t = targetTime.Ticks - DateTime.UtcNow.Ticks;
            TimeSpan timeTillEvent = new TimeSpan(t);
            SetLocalNotificationInt(7 + i, (int)timeTillEvent.TotalSeconds, "BoldMoves", message, false);
        }
    }
    private void ScheduleEarnedLifeNotification()
    {
        Logger.Log("Warning! ScheduleEarnedLifeNotification is not verified to work properly!", Logger.Level.ERROR);
        // The next life is due one refill period after the last one earned; if fewer whole minutes
        // remain than the tuned minimum, the target moves out to that minimum. Example: 5 minutes
        // left with a 20-minute minimum adds 15.
        DateTime targetTime = SaveUtils.GetLastTimeLifeEarned();
        targetTime = targetTime.AddMinutes(Globals.MinutesToGainLife);
        TimeSpan timeTillLifeStock = targetTime.Subtract(DateTime.UtcNow);
        string message = CSVManager.Get("GameText", "notifaction_life", CSVManager.Language);

        if ((int)timeTillLifeStock.TotalMinutes < Game.Instance.Tuning.Lives.MinMinutesForGainLifeNotification)
        {
            targetTime = targetTime.AddMinutes(Game.Instance.Tuning.Lives.MinMinutesForGainLifeNotification - (int)timeTillLifeStock.TotalMinutes);
        }

        long t = targetTime.Ticks - DateTime.UtcNow.Ticks;
        TimeSpan timeTillEvent = new TimeSpan(t);
        SetLocalNotification(NotificationType.NextLife, (int)timeTillEvent.TotalSeconds, "BoldMoves", message, false);
    }
    #endregion
    #endregion
    #region Callbacks
    private void RemoveIOSBadge()
    {
    }
    private void OnMessageReceived(object sender, MessageReceivedEventArgs e)
    {
        // Messages carrying an error are logged and dropped, leaving earlier values untouched.
        if (!String.IsNullOrEmpty(e.Message.Error))
        {
            UnityEngine.Debug.LogError("[Firebase]: Recieved message error\n" + e.Message.Error + "\n" + e.Message.ErrorDescription);
            return;
        }

        if (_notificationValues == null)
        {
            _notificationValues = new Dictionary<string, string>();
        }
        else
        {
            _notificationValues.Clear();
        }

        FirebaseNotification notification = e.Message.Notification;
        if (notification != null)
        {
            // Title and body come from the notification payload; data keys are lowercased, and Add
            // throws if one repeats a key already present, such as title.
            _notificationValues.Add("title", notification.Title);
            _notificationValues.Add("body", notification.Body);
        }
        if (e.Message.Data.Count > 0)
        {
            foreach (var data in e.Message.Data)
            {
                _notificationValues.Add(data.Key.ToLower(), data.Value);
            }
        }
        // Shown immediately only during a level; otherwise the values wait for a caller to check
        // HasNotification.
        if (Game.Instance.CurrentState == GameState.Level)
        {
            ShowNotification();
        }
    }
    private void OnTokenReceived(object sender, TokenReceivedEventArgs token)
    {
        // Empty tokens are ignored; a valid one is stored and passed to telemetry and Globals.
        if (string.IsNullOrEmpty(token.Token))
        {
            Logger.Log("[Firebase]: Registration Token is null or empty", Logger.Level.ERROR, LogTag.Notifications);
            return;
        }
        _deviceToken = token.Token;
        TelemetryManager.ProcessAllowNotifications(_deviceToken);
        Globals.PushNotesDeviceToken = _deviceToken;
        UnityEngine.Debug.LogWarning("[Firebase]: Registration Token received");
    }
    #endregion

}
