using System.Collections.Generic;

namespace Jalsavo.ElementsHub.Business.Errors
{
	/// <summary>
	/// Serialized both by MVC results and by the exception middleware; ErrorUrl is computed from
	/// ErrorCode, so it is written out but never read back in.
	/// </summary>
	public record ErrorResponse
	{
		/// <summary>
		/// HTTP status code representing the response.
		/// </summary>
		public required int HttpStatusCode { get; init; }

		/// <summary>
		/// Short, readable and machine-interpretable error code.
		/// <br/><br/>
		/// Like 'NotFound' or 'InvalidRequestBody' 
		/// </summary>
		public required string ErrorCode { get; init; }

		/// <summary>
		/// URL for a list of human-readable help topics about this error, if available.
		/// <br/><br/>
		/// E.g. "https://id.errors.example/ResourceNotFound"
		/// </summary>
		public string? ErrorUrl =>
			string.IsNullOrEmpty(ErrorCode)
				? null
				: $"https://id.errors.example/{ErrorCode}";

		/// <summary>
		/// Readable, descriptive error message.
		/// </summary>
		public required string Message { get; init; }

		/// <summary>
		/// Type of the exception that was thrown.
		/// </summary>
		public string? ExceptionType { get; init; }

		/// <summary>
		/// Stack trace of the exception that was thrown.
		/// <br/><br/>
		/// Only available in non-production environments.
		/// </summary>
		public string? StackTrace { get; init; }

		/// <summary>
		/// Error information about what happened inside of your service while processing the request.
		/// <br/><br/>
		/// Can be specific device-related error or nested errors overall.
		/// </summary>
		public ErrorResponse? InnerError { get; init; }

		/// <summary>
		/// Additional context-specific details that may be provided with the exception.
		/// </summary>
		public Dictionary<string, object?>? Details { get; init; }
	}
}
