using System;
using System.Collections.Generic;

/// <summary>
/// One manifest: for each data type (DataType.ToString()) the versioned file name the server holds ("LevelsData_1.1.5.bytes").
/// </summary>
[Serializable]
public class ManifestData : DataFile
{
	public Dictionary<string, string> DataPaths;

	public ManifestData()
	{
		DataPaths = new Dictionary<string, string>();
	}
}
