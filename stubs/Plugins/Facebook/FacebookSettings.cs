// Stands in for the Facebook SDK for Unity settings asset (Facebook.Unity.Settings): the app ids of an unconfigured project.
using System.Collections.Generic;

namespace Facebook.Unity.Settings
{
	public class FacebookSettings
	{
		static readonly List<string> sAppIds = new List<string> { "0" };

		public static List<string> AppIds
		{
			// A fixed list; the real AppIds come from the project's settings asset.
			get { return sAppIds; }
		}

		public static int SelectedAppIndex { get; set; }
	}
}
