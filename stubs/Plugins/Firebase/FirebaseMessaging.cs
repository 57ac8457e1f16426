// Stands in for Firebase Cloud Messaging for Unity (Firebase.Messaging) on a device with no account: topics are logged; a push arrives only when the host delivers one (Deliver).
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase.Messaging
{
	public sealed class FirebaseNotification
	{
		public string Title { get; internal set; }
		public string Body { get; internal set; }
	}

	public sealed class FirebaseMessage
	{
		public string From { get; internal set; }
		public string MessageId { get; internal set; }
		public string Error { get; internal set; }
		public string ErrorDescription { get; internal set; }
		public FirebaseNotification Notification { get; internal set; }
		public IDictionary<string, string> Data { get; internal set; }

		public FirebaseMessage()
		{
			Data = new Dictionary<string, string>();
		}
	}

	public sealed class MessageReceivedEventArgs : EventArgs
	{
		public FirebaseMessage Message { get; private set; }

		public MessageReceivedEventArgs(FirebaseMessage message)
		{
			Message = message;
		}
	}

	public sealed class TokenReceivedEventArgs : EventArgs
	{
		public string Token { get; private set; }

		public TokenReceivedEventArgs(string token)
		{
			Token = token;
		}
	}

	public static class FirebaseMessaging
	{
		static readonly HashSet<string> sTopics = new HashSet<string>();

		// No token is ever issued; a message is raised only by Deliver.
		public static event EventHandler<MessageReceivedEventArgs> MessageReceived;
		public static event EventHandler<TokenReceivedEventArgs> TokenReceived;

		/// <summary>A push message reaching the device: a flat JSON object or key=value pairs joined by '&amp;'; "title" and "body" make its notification, other keys its data.</summary>
		public static void Deliver(string payload)
		{
			FirebaseMessage message = new FirebaseMessage();
			message.MessageId = Guid.NewGuid().ToString("N");
			IDictionary<string, string> fields = new Dictionary<string, string>();
			if (payload.TrimStart().StartsWith("{"))
			{
				fields = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, string>>(payload);
			}
			else
			{
				foreach (string pair in payload.Split('&'))
				{
					string[] kv = pair.Split('=', 2);
					fields[kv[0].Trim()] = kv.Length > 1 ? kv[1].Trim() : "";
				}
			}
			foreach (KeyValuePair<string, string> field in fields)
			{
				if (field.Key == "title" || field.Key == "body")
				{
					if (message.Notification == null) message.Notification = new FirebaseNotification();
					if (field.Key == "title") message.Notification.Title = field.Value; else message.Notification.Body = field.Value;
				}
				else
				{
					message.Data[field.Key] = field.Value;
				}
			}
			Debug.Log("[Firebase] Message received " + message.MessageId + ": " + payload + (MessageReceived == null ? " (no handler)" : ""));
			if (MessageReceived != null) MessageReceived(null, new MessageReceivedEventArgs(message));
		}

		public static Task SubscribeAsync(string topic)
		{
			sTopics.Add(topic);
			Debug.Log("[Firebase] Subscribe " + topic + " (topics: " + string.Join(",", sTopics) + ")");
			return Task.CompletedTask;
		}

		public static Task UnsubscribeAsync(string topic)
		{
			sTopics.Remove(topic);
			Debug.Log("[Firebase] Unsubscribe " + topic + " (topics: " + string.Join(",", sTopics) + ")");
			return Task.CompletedTask;
		}
	}
}
