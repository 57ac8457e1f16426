using UnityEngine;
using System;
using System.IO;
using System.Text;
using Pathfinding.Serialization.JsonFx;

/// <summary>
/// Low level serialization and file helper under DataManager: turns bytes or JSON into objects and writes/reads single files.
/// </summary>
public class Data
{
	#region PRIVATE_MEMBERS

	private static Data _instance;

	#endregion // PRIVATE_MEMBERS

	#region PUBLIC_MEMBERS

	public static Data Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new Data();
			}

			return _instance;
		}
	}

	/// <summary>
	/// Root of the device's persistent data, ending with a separator.
	/// </summary>
	public static string PDP_PATH
	{
		get { return Application.persistentDataPath + Path.DirectorySeparatorChar; }
	}

	#endregion // PUBLIC_MEMBERS

	#region DESERIALIZE

	/// <summary>
	/// Deserializes downloaded or read bytes: compressed binary (CLZF2 + BinaryFormatter) or UTF-8 JSON text.
	/// </summary>
	public static T DeserializeData<T>(byte[] data, bool binary)
	{
		if (data == null || data.Length == 0)
		{
			return default(T);
		}

		try
		{
			if (binary)
			{
				return DataManager.Instance.DecompressObject<T>(data, typeof(T).Name);
			}

			return DeserializeJsonString<T>(Encoding.UTF8.GetString(data));
		}
		catch (Exception e)
		{
			Logger.Log("Warning: Error deserializing " + typeof(T).Name + " exception: " + e.Message, DebugUtil.DebugLevel.ERROR, LogTag.Data);
			return default(T);
		}
	}

	public static T DeserializeJsonString<T>(string json)
	{
		return JsonReader.Deserialize<T>(json);
	}

	#endregion // DESERIALIZE

	#region FILES

	/// <summary>
	/// Writes the object to path + fileName (fileName may hold sub folders), as JSON text or as compressed binary.
	/// </summary>
	public void WriteData<T>(T obj, string path, string fileName, bool binary = false)
	{
		string fullPath = path + fileName;

		try
		{
			string folder = Path.GetDirectoryName(fullPath);
			if (!string.IsNullOrEmpty(folder) && !Directory.Exists(folder))
			{
				Directory.CreateDirectory(folder);
			}

			if (binary)
			{
				File.WriteAllBytes(fullPath, DataManager.Instance.CompressObject<T>(obj));
			}
			else
			{
				File.WriteAllText(fullPath, Utils.FormatJSON(JsonWriter.Serialize(obj)));
			}
		}
		catch (Exception e)
		{
			Logger.Log("Warning: Error writing [" + fullPath + "] exception: " + e.Message, DebugUtil.DebugLevel.ERROR, LogTag.Data);
		}
	}

	/// <summary>
	/// Reads path + fileName back; ".bytes" files are compressed binary, anything else JSON. Returns default when missing or unreadable.
	/// </summary>
	public T LoadData<T>(string path, string fileName)
	{
		string fullPath = path + fileName;
		if (!File.Exists(fullPath))
		{
			Logger.Log("Warning: No file at [" + fullPath + "]", DebugUtil.DebugLevel.WARNING, LogTag.Data);
			return default(T);
		}

		return DeserializeData<T>(File.ReadAllBytes(fullPath), fileName.EndsWith(".bytes"));
	}

	#endregion // FILES
}
