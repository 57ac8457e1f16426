using System;
using System.Collections.Generic;

/// <summary>
/// A/B test redirect ("RedirectData_[tag].txt"): data paths that replace the manifest's for players with that test tag.
/// </summary>
[Serializable]
public class RedirectData : DataFile
{
	public Dictionary<string, string> DataPaths;

	public RedirectData()
	{
		DataPaths = new Dictionary<string, string>();
	}
}
