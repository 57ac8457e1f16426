// Stands in for the AWS SDK for Unity runtime types (Amazon.Runtime): the callback result, request/response bases, service errors.
using System;
using System.Net;

namespace Amazon.Runtime
{
	public delegate void AmazonServiceCallback<TRequest, TResponse>(AmazonServiceResult<TRequest, TResponse> responseObject)
		where TRequest : AmazonWebServiceRequest
		where TResponse : AmazonWebServiceResponse;

	public class AmazonServiceResult<TRequest, TResponse>
		where TRequest : AmazonWebServiceRequest
		where TResponse : AmazonWebServiceResponse
	{
		public TRequest Request { get; internal set; }
		public TResponse Response { get; internal set; }
		public Exception Exception { get; internal set; }
		public object State { get; internal set; }

		public AmazonServiceResult(TRequest request, TResponse response, Exception exception, object state)
		{
			Request = request;
			Response = response;
			Exception = exception;
			State = state;
		}
	}

	public abstract class AmazonWebServiceRequest
	{
	}

	public class AmazonWebServiceResponse
	{
		public HttpStatusCode HttpStatusCode { get; set; }
		public long ContentLength { get; set; }
	}

	public class AmazonServiceException : Exception
	{
		public HttpStatusCode StatusCode { get; private set; }
		public string ErrorCode { get; private set; }

		public AmazonServiceException(string message, string errorCode, HttpStatusCode statusCode, Exception inner = null)
			: base(message, inner)
		{
			ErrorCode = errorCode;
			StatusCode = statusCode;
		}
	}
}
