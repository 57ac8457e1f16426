// Stands in for Agasper's unity-android-notifications (LocalNotification): notifications are kept by id and logged when scheduled or cancelled.
using System.Collections.Generic;
using UnityEngine;

public class LocalNotification
{
	public enum NotificationExecuteMode
	{
		Inexact = 0,
		Exact = 1,
		ExactAndAllowWhileIdle = 2
	}

	static readonly Dictionary<int, string> sScheduled = new Dictionary<int, string>();

	// delay is in seconds; scheduling an id again replaces the earlier notification of that id.
	public static void SendNotification(int id, long delay, string title, string message, Color32 bgColor, bool sound = true, bool vibrate = true,
		bool lights = true, string bigIcon = "", NotificationExecuteMode executeMode = NotificationExecuteMode.Inexact)
	{
		// Nothing is posted; the real plugin shows an Android notification after the delay.
		sScheduled[id] = title + ": " + message;
		Debug.Log("[LocalNotification] scheduled #" + id + " in " + delay + "s (" + sScheduled[id] + ") sound=" + sound + " vibrate=" + vibrate
			+ " lights=" + lights + " icon=" + (bigIcon ?? "none") + " mode=" + executeMode + " color=" + bgColor);
	}

	public static void CancelNotification(int id)
	{
		string pending;
		if (sScheduled.TryGetValue(id, out pending))
		{
			sScheduled.Remove(id);
			Debug.Log("[LocalNotification] cancelled #" + id + " (" + pending + ")");
		}
		else
		{
			Debug.Log("[LocalNotification] cancelled #" + id + " (none scheduled)");
		}
	}
}
