using System.Net;

namespace Jalsavo.ElementsHub.Business.Errors
{
	public static class ErrorResponseHelper
	{
		public static ErrorResponse CreateErrorResponse(HttpStatusCode httpStatusCode, string errorCode, object value)
		{
			// An ErrorResponse passed in is returned as is, so its own status and code win over
			// the arguments.
			if (value is ErrorResponse errorResponse)
			{
				return errorResponse;
			}
			else
			{
				// A null value yields "Resource not found", or "Bad request" when the status is BadRequest.
				return new ErrorResponse
				{
					HttpStatusCode = (int)httpStatusCode,
					ErrorCode = errorCode,
					Message = value?.ToString() ?? (httpStatusCode == HttpStatusCode.BadRequest ? "Bad request" : "Resource not found"),
					ExceptionType = null,
					StackTrace = null,
					InnerError = null,
					Details = null
				};
			}
		}
	}
}
