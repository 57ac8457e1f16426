/*
 * Lazily created singleton that lists the object keys in an S3 bucket through the AWS SDK for
 * Unity. Initialize stores the credentials and both bucket names and sets up the SDK, and it must
 * run before either client is first used. GetObjectsInBucket picks the dev or production bucket.
 * GetObjectsInBucketRecursive then pages through the listing asynchronously, adds keys to the
 * caller's set, and reports success or failure once through the callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Text;
using Amazon;
using Amazon.Runtime;
using Amazon.S3;
using Amazon.S3.Model;

public class S3_Utility : MonoBehaviour
{
	/// <summary>
	/// _instance and _monoObject are static, so every caller shares one hidden "S3" GameObject.
	/// </summary>
	private static S3_Utility _instance;
	
	private string _accessKey;
	private string _secretKey;
	private string _prodBucket;
	private string _devBucket;
	
	private string S3Region = RegionEndpoint.USWest2.SystemName;
	private IAmazonS3 _s3Client;
	private IAmazonS3 _prodClient;
	
	// We use this to destroy the S3 object in the event we re-initialize
	private static GameObject _monoObject;

	public static S3_Utility Instance
	{
		get
		{
			// Unity's == null is also true for a destroyed component, so a stale holder object is
			// destroyed before a new one is built.
			if(_instance == null)
			{
				if(_monoObject != null)
				{
					GameObject.Destroy(_monoObject);
				}
				
				_monoObject = new GameObject("S3");
				_instance = _monoObject.AddComponent<S3_Utility>();
			}
			
			return _instance;
		}
	}
	
	private RegionEndpoint _S3Region
	{
		get { return RegionEndpoint.GetBySystemName(S3Region);}
	}
	
	private IAmazonS3 DevClient
	{
		get
		{
			if (_s3Client == null)
			{
				// The dev client uses us-west-2 and is created on first use from whatever keys
				// were stored.
				_s3Client = new AmazonS3Client(_accessKey, _secretKey, RegionEndpoint.USWest2);
			}
			return _s3Client;
		}
	}
	private IAmazonS3 ProdClient
	{
		get
		{
			if (_prodClient == null)
			{
				// The production client uses us-east-1 and is kept apart from the dev one.
				_prodClient = new AmazonS3Client(_accessKey, _secretKey, RegionEndpoint.USEast1);
			}
			return _prodClient;
		}
	}

	//Called on the main thread!!
	public bool Initialize(string accessKey, string secretKey, string devBuc, string prodBuc)
	{
		_accessKey = accessKey;
		_secretKey = secretKey;
		_devBucket = devBuc;
		_prodBucket = prodBuc;
		
		// Attaches the SDK's Unity initializer to this object and sets it to use UnityWebRequest
		// for HTTP.
		Amazon.UnityInitializer.AttachToGameObject(gameObject);
		AWSConfigs.HttpClient = AWSConfigs.HttpClientOption.UnityWebRequest;
		return true;
	}

	public void Terminate()
	{
	}

    public void GetObjectsInBucket(ServerType serverType, HashSet<string> objects, ServerRequestCallback callback)
    {
        // Any server type other than Production falls back to the dev bucket.
        string bucketToChooseFrom = serverType == ServerType.Production ? _prodBucket : _devBucket;

        Debug.Log("Fetching all the Objects from bucket: " + bucketToChooseFrom);

        ListObjectsRequest listObjectsRequest = new ListObjectsRequest { BucketName = bucketToChooseFrom };

        GetObjectsInBucketRecursive(serverType, listObjectsRequest, objects, callback);
    }
    
    private void GetObjectsInBucketRecursive(ServerType serverType, ListObjectsRequest request, HashSet<string> objects, ServerRequestCallback callback)
    {
        IAmazonS3 client = serverType == ServerType.Production ? ProdClient : DevClient;

        // The lambda runs when the async call completes, and it may start the next page from
        // there.
        client.ListObjectsAsync(request, responseObject =>
        {
            if (responseObject.Exception == null)
            {
                // Store all the Objects
                StringBuilder sb = new StringBuilder();
                sb.Append("Got Response - Listing all objects: ");
                responseObject.Response.S3Objects.ForEach((o) =>
                {
                    // The set skips duplicate keys if the same key arrives twice.
                    objects.Add(o.Key);
                    sb.AppendLine(o.Key);
                });

                Debug.Log(sb.ToString());

                // If the request was capped off at 1000, we loop again through the remaining objects
                if (responseObject.Response.S3Objects.Count == 1000)
                {
                    // A full page of 1000 gets another request, starting after its last key. For
                    // example, 2350 objects take pages of 1000, 1000 and 350, and the callback
                    // fires after the third. Exactly 1000 objects costs one extra, empty request.
                    request.Marker = responseObject.Response.S3Objects[999].Key;
                    GetObjectsInBucketRecursive(serverType, request, objects, callback);
                }
                else
                {
                    if (callback != null)
                    {
                        callback(true);
                    }
                }
            }
            else
            {
                // A failure on any page reports false, but keys from earlier pages stay in the
                // caller's set.
                Debug.Log("Got Exception while fetching dev: " + responseObject.Exception);

                if (callback != null)
                {
                    callback(false);
                }
            }
        });
    }
	
	
}
