// Stands in for the AWS SDK for Unity S3 client (Amazon.S3): each bucket is a folder under AWS_S3_ROOT (default <persistentDataPath>/S3).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using Amazon.Runtime;
using Amazon.S3.Model;
using UnityEngine;

namespace Amazon.S3
{
	public interface IAmazonS3
	{
		void ListObjectsAsync(ListObjectsRequest request, AmazonServiceCallback<ListObjectsRequest, ListObjectsResponse> callback);
		void CopyObjectAsync(CopyObjectRequest request, AmazonServiceCallback<CopyObjectRequest, CopyObjectResponse> callback);
		void PostObjectAsync(PostObjectRequest request, AmazonServiceCallback<PostObjectRequest, PostObjectResponse> callback);
		void GetObjectAsync(string bucketName, string key, AmazonServiceCallback<GetObjectRequest, GetObjectResponse> callback);
		void GetObjectAsync(GetObjectRequest request, AmazonServiceCallback<GetObjectRequest, GetObjectResponse> callback);
	}

	public class S3CannedACL
	{
		public static readonly S3CannedACL Private = new S3CannedACL("private");
		public static readonly S3CannedACL PublicRead = new S3CannedACL("public-read");

		public string Value { get; private set; }

		public S3CannedACL(string value)
		{
			Value = value;
		}

		public override string ToString()
		{
			return Value;
		}
	}

	public class AmazonS3Exception : AmazonServiceException
	{
		public AmazonS3Exception(string message, string errorCode, HttpStatusCode statusCode, Exception inner = null)
			: base(message, errorCode, statusCode, inner)
		{
		}
	}

	public class AmazonS3Client : IAmazonS3
	{
		readonly string mAccessKey;
		readonly RegionEndpoint mRegion;

		/// <summary>
		/// The secret key is ignored, and the region appears only in warnings. The SDK's client
		/// signs each request with the key pair and sends it to that region's endpoint.
		/// </summary>
		public AmazonS3Client(string awsAccessKeyId, string awsSecretAccessKey, RegionEndpoint region)
		{
			mAccessKey = awsAccessKeyId;
			mRegion = region;
		}

		public static string Root
		{
			get
			{
				string root = Environment.GetEnvironmentVariable("AWS_S3_ROOT");
				return string.IsNullOrEmpty(root) ? Path.Combine(Application.persistentDataPath, "S3") : root;
			}
		}

		public void ListObjectsAsync(ListObjectsRequest request, AmazonServiceCallback<ListObjectsRequest, ListObjectsResponse> callback)
		{
			Run(request, callback, delegate(ListObjectsResponse response)
			{
				string bucket = BucketFolder(request.BucketName);
				List<string> keys = new List<string>();
				foreach (string file in Directory.EnumerateFiles(bucket, "*", SearchOption.AllDirectories))
				{
					string key = Path.GetRelativePath(bucket, file).Replace(Path.DirectorySeparatorChar, '/');
					if ((string.IsNullOrEmpty(request.Prefix) || key.StartsWith(request.Prefix, StringComparison.Ordinal))
						&& (string.IsNullOrEmpty(request.Marker) || string.CompareOrdinal(key, request.Marker) > 0))
						keys.Add(key);
				}
				keys.Sort(string.CompareOrdinal);
				int max = request.MaxKeys > 0 ? Math.Min(request.MaxKeys, 1000) : 1000;
				for (int i = 0; i < keys.Count && i < max; i++)
				{
					FileInfo info = new FileInfo(Path.Combine(bucket, keys[i]));
					response.S3Objects.Add(new S3Object { BucketName = request.BucketName, Key = keys[i], Size = info.Length, LastModified = info.LastWriteTimeUtc });
				}
				response.Name = request.BucketName;
				response.Prefix = request.Prefix;
				response.IsTruncated = keys.Count > max;
				response.NextMarker = response.IsTruncated ? keys[max - 1] : null;
			});
		}

		public void CopyObjectAsync(CopyObjectRequest request, AmazonServiceCallback<CopyObjectRequest, CopyObjectResponse> callback)
		{
			Run(request, callback, delegate(CopyObjectResponse response)
			{
				string source = ExistingObject(request.SourceBucket, request.SourceKey);
				string destination = ObjectPath(request.DestinationBucket, request.DestinationKey);
				Directory.CreateDirectory(Path.GetDirectoryName(destination));
				File.Copy(source, destination, true);
				response.LastModified = File.GetLastWriteTimeUtc(destination).ToString("o");
				Debug.Log("[S3] copied " + request.SourceBucket + "/" + request.SourceKey + " to " + request.DestinationBucket + "/" + request.DestinationKey);
			});
		}

		public void PostObjectAsync(PostObjectRequest request, AmazonServiceCallback<PostObjectRequest, PostObjectResponse> callback)
		{
			Run(request, callback, delegate(PostObjectResponse response)
			{
				string path = ObjectPath(request.Bucket, request.Key);
				Directory.CreateDirectory(Path.GetDirectoryName(path));
				using (Stream input = request.InputStream)
				using (FileStream output = File.Create(path))
					input.CopyTo(output);
				response.HttpStatusCode = HttpStatusCode.NoContent;
				// The canned ACL is only logged: nothing stores or enforces it, unlike S3, which
				// applies it to the object.
				Debug.Log("[S3] posted " + request.Bucket + "/" + request.Key + " (" + new FileInfo(path).Length + " bytes, " + request.CannedACL + ")");
			});
		}

		public void GetObjectAsync(string bucketName, string key, AmazonServiceCallback<GetObjectRequest, GetObjectResponse> callback)
		{
			GetObjectAsync(new GetObjectRequest { BucketName = bucketName, Key = key }, callback);
		}

		public void GetObjectAsync(GetObjectRequest request, AmazonServiceCallback<GetObjectRequest, GetObjectResponse> callback)
		{
			Run(request, callback, delegate(GetObjectResponse response)
			{
				string path = ExistingObject(request.BucketName, request.Key);
				byte[] bytes = File.ReadAllBytes(path);
				response.BucketName = request.BucketName;
				response.Key = request.Key;
				response.LastModified = File.GetLastWriteTimeUtc(path);
				response.ContentLength = bytes.Length;
				response.ResponseStream = new MemoryStream(bytes, false);
			});
		}

		// Does the work now and hands the result to the callback on the main thread; failures come back as the result's Exception.
		void Run<TRequest, TResponse>(TRequest request, AmazonServiceCallback<TRequest, TResponse> callback, Action<TResponse> work)
			where TRequest : AmazonWebServiceRequest
			where TResponse : AmazonWebServiceResponse, new()
		{
			TResponse response = new TResponse();
			response.HttpStatusCode = HttpStatusCode.OK;
			Exception error = null;
			try
			{
				// The work runs on the caller's thread before this method returns, and only the
				// callback goes through UnityInitializer. The SDK sends the request in the
				// background.
				work(response);
			}
			catch (AmazonS3Exception e)
			{
				error = e;
			}
			catch (Exception e)
			{
				error = new AmazonS3Exception(e.Message, "InternalError", HttpStatusCode.InternalServerError, e);
			}
			if (error != null)
			{
				response.HttpStatusCode = ((AmazonS3Exception)error).StatusCode;
				Debug.LogWarning("[S3] " + typeof(TRequest).Name + " failed for " + mAccessKey + " in " + mRegion.SystemName + ": " + error.Message);
			}
			if (callback != null)
			{
				AmazonServiceResult<TRequest, TResponse> result = new AmazonServiceResult<TRequest, TResponse>(request, response, error, null);
				UnityInitializer.RunOnMainThread(delegate { callback(result); });
			}
		}

		static string BucketFolder(string bucketName)
		{
			string folder = string.IsNullOrEmpty(bucketName) ? null : Path.Combine(Root, bucketName);
			if (folder == null || !Directory.Exists(folder))
				throw new AmazonS3Exception("The specified bucket does not exist: " + bucketName, "NoSuchBucket", HttpStatusCode.NotFound);
			return folder;
		}

		static string ObjectPath(string bucketName, string key)
		{
			string bucket = Path.GetFullPath(BucketFolder(bucketName));
			string path = string.IsNullOrEmpty(key) ? bucket : Path.GetFullPath(Path.Combine(bucket, key));
			// A key ending in '/' is refused here with InvalidArgument, though S3 accepts such
			// keys, for example as folder markers.
			if (!path.StartsWith(bucket + Path.DirectorySeparatorChar, StringComparison.Ordinal) || key.EndsWith("/"))
				throw new AmazonS3Exception("Invalid object key: " + key, "InvalidArgument", HttpStatusCode.BadRequest);
			return path;
		}

		static string ExistingObject(string bucketName, string key)
		{
			string path = ObjectPath(bucketName, key);
			if (!File.Exists(path))
				throw new AmazonS3Exception("The specified key does not exist: " + bucketName + "/" + key, "NoSuchKey", HttpStatusCode.NotFound);
			return path;
		}
	}
}
