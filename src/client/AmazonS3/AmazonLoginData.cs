using System;

/// <summary>
/// S3 credentials and buckets for the editor tools (DataType.AmazonLogin, placed in the PDP by hand; never shipped).
/// </summary>
[Serializable]
public class AmazonLoginData : DataFile
{
	public string AccessKey;
	public string SecretKey;
	public string DevBucket;
	public string ProdBucket;
}
