using UnityEngine;

// Copies text to the device clipboard.
public static class ClipboardHelper
{
	public static string clipBoard
	{
		set { GUIUtility.systemCopyBuffer = value; }
	}
}
