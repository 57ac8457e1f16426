using System;
using System.Collections.Generic;

/// <summary>
/// The manifest file of a build ("ManifestData.txt", "TEST_ManifestData.txt"...): one manifest per client data key (Globals.DataKey).
/// </summary>
[Serializable]
public class ManifestsData : DataFile
{
	public Dictionary<string, ManifestData> Manifests;

	public ManifestsData()
	{
		// Manifests starts empty, not null, so lookups work before any manifest is added.
		Manifests = new Dictionary<string, ManifestData>();
	}
}
