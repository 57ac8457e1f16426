using System;
using System.Collections.Generic;

/// <summary>
/// The pending S3 upload schedule (DataType.AmazonUpload), kept in the PDP until every entry is done.
/// </summary>
[Serializable]
public class AmazonUploadData : DataFile
{
	public List<string> ManifestsToPush;        // "[BuildType]_[name]"
	public List<string> RedirectsToPush;        // redirect tags
	public Dictionary<string, string> DataToUpload;   // PDP file name -> server folder
	public List<string> ObjectsToCopy;          // dev keys to copy to prod
	public List<string> AssetBundlesToUpload;   // bundle file paths

	public AmazonUploadData()
	{
		ManifestsToPush = new List<string>();
		RedirectsToPush = new List<string>();
		DataToUpload = new Dictionary<string, string>();
		ObjectsToCopy = new List<string>();
		AssetBundlesToUpload = new List<string>();
	}
}
