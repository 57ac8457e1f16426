// Stands in for Firebase Cloud Messaging for Unity (Firebase.Messaging) on a device with no account and no push service: topics are logged, nothing arrives.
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

		// No push service reaches this device, so neither event is ever raised.
		public static event EventHandler<MessageReceivedEventArgs> MessageReceived;
		public static event EventHandler<TokenReceivedEventArgs> TokenReceived;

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
