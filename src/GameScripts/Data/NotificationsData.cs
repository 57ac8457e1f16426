using System;
using System.Collections.Generic;

/// <summary>
/// DataType.Notifications file: the local notification messages (GameText keys) for each kind of notification.
/// </summary>
[Serializable]
public class NotificationsData : DataFile
{
    [Serializable]
    public class Notification
    {
        public NotificationType Type;
        public string Message;
    }

    public List<Notification> Notifications;

    public NotificationsData()
    {
        Notifications = new List<Notification>();
    }

    /// <summary>
    /// One of the messages for the type, picked at random; the Default messages when the type has none.
    /// </summary>
    public Notification GetRandomNotification(NotificationType type)
    {
        List<Notification> matches = new List<Notification>();
        for (int i = 0; i < Notifications.Count; i++)
        {
            if (Notifications[i].Type == type)
            {
                matches.Add(Notifications[i]);
            }
        }

        if (matches.Count == 0)
        {
            if (type != NotificationType.Default)
            {
                return GetRandomNotification(NotificationType.Default);
            }

            Notification empty = new Notification();
            empty.Type = type;
            empty.Message = string.Empty;
            return empty;
        }

        return matches[UnityEngine.Random.Range(0, matches.Count)];
    }
}
