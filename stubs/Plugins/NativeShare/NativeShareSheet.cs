// Stands in for the device's native share sheet (Android's "Share via" chooser for a text): it logs the text the game
// shares and answers as the device does when the player is back from the sheet: the sheet was shown; which app took the
// text, or whether the player backed out, the device does not tell.
using System;
using UnityEngine;

public static class NativeShareSheet
{
	public static void ShareText(string text, Action<bool> onClosed)
	{
		Debug.Log("[ShareSheet] Share via: \"" + text + "\": sheet shown, the app chosen is not reported");
		if (onClosed != null)
			onClosed(true);
	}
}
