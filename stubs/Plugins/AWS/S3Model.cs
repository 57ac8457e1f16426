// Stands in for the AWS SDK for Unity S3 model (Amazon.S3.Model): the request and response types of list, copy, post and get.
using System;
using System.Collections.Generic;
using System.IO;
using Amazon.Runtime;

namespace Amazon.S3.Model
{
	public class S3Object
	{
		public string BucketName { get; set; }
		public string Key { get; set; }
		public long Size { get; set; }
		public DateTime LastModified { get; set; }
	}

	public class ListObjectsRequest : AmazonWebServiceRequest
	{
		public string BucketName { get; set; }
		public string Prefix { get; set; }
		public string Marker { get; set; }
		public int MaxKeys { get; set; }

		public ListObjectsRequest()
		{
			MaxKeys = 1000;
		}
	}

	public class ListObjectsResponse : AmazonWebServiceResponse
	{
		public string Name { get; set; }
		public string Prefix { get; set; }
		public bool IsTruncated { get; set; }
		public string NextMarker { get; set; }
		public List<S3Object> S3Objects { get; set; }

		public ListObjectsResponse()
		{
			S3Objects = new List<S3Object>();
		}
	}

	public class CopyObjectRequest : AmazonWebServiceRequest
	{
		public string SourceBucket { get; set; }
		public string SourceKey { get; set; }
		public string DestinationBucket { get; set; }
		public string DestinationKey { get; set; }
	}

	public class CopyObjectResponse : AmazonWebServiceResponse
	{
		public string LastModified { get; set; }
	}

	public class GetObjectRequest : AmazonWebServiceRequest
	{
		public string BucketName { get; set; }
		public string Key { get; set; }
	}

	public class GetObjectResponse : AmazonWebServiceResponse
	{
		public string BucketName { get; set; }
		public string Key { get; set; }
		public DateTime LastModified { get; set; }
		public Stream ResponseStream { get; set; }
	}

	public class PostObjectRequest : AmazonWebServiceRequest
	{
		public string Bucket { get; set; }
		public string Key { get; set; }
		public Stream InputStream { get; set; }
		public S3CannedACL CannedACL { get; set; }
	}

	public class PostObjectResponse : AmazonWebServiceResponse
	{
	}
}
