/*
 * Catches exceptions thrown further down the ASP.NET Core pipeline, logs them and turns them into
 * a JSON ErrorResponse whose status is chosen from the exception. InvokeAsync calls the next
 * delegate; on failure it logs, rethrows if the response has begun, and otherwise hands off to
 * HandleExceptionAsync. That method sets content type and status, builds the body through
 * CreateErrorResponse and the Extract helpers, and writes camel-cased, indented JSON with null
 * members left out. The host environment decides whether stack traces are included.
 */
using System.Net;
using System.Text.Json;
using System.Text.Json.Serialization;

using Jalsavo.RilNetBase.Helpers;
using Jalsavo.Sdk.Devices.Business.Errors;

namespace Jalsavo.ElementsHub.Business.Errors
{
	/// <summary>
	/// Global exception handler middleware for handling all unhandled exceptions in the application request pipeline.
	/// </summary>
	public class GlobalExceptionHandlerMiddleware
	{
		private readonly ILogger<GlobalExceptionHandlerMiddleware> _logger;
		private readonly IWebHostEnvironment _environment;
		private readonly RequestDelegate _next;

		public GlobalExceptionHandlerMiddleware(RequestDelegate next, ILogger<GlobalExceptionHandlerMiddleware> logger, IWebHostEnvironment environment)
		{
			_next = next;
			_logger = logger;
			_environment = environment;
		}

		/// <summary>
		/// Handle a request in the pipeline, catching any exceptions and returning an error response.
		/// </summary>
		/// <param name="context">The HTTP request context.</param>
		/// <returns>A task that represents the request handling operation.</returns>
		public async Task InvokeAsync(HttpContext context)
		{
			try
			{
				// Exceptions after the response has started cannot change the status or headers,
				// so they are thrown on to the server, which aborts the response.
				await _next(context);
			}
			catch (Exception exception)
			{
				_logger.LogError(
					exception,
					"An unhandled exception occurred while processing the request.");

				if (context.Response.HasStarted)
				{
					// A bare throw keeps the original stack trace.
					throw;
				}

				await HandleExceptionAsync(context, exception);
			}
		}

		private async Task HandleExceptionAsync(HttpContext context, Exception exception)
		{
			var response = context.Response;
			response.ContentType = "application/json";

			// Extract exception details
			var httpStatusCode = ExtractHttpStatusCode(exception);

			// The status must be set before the body is written, because once WriteAsync starts
			// the response it can no longer change.
			response.StatusCode = (int)httpStatusCode;

			// Create error response
			var errorResponse = CreateErrorResponse(exception, response.StatusCode);

			// Serialize and write response
			var jsonOptions = new JsonSerializerOptions
			{
				PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
				WriteIndented = true,
				DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull
			};

			var jsonResponse = JsonSerializer.Serialize(errorResponse, jsonOptions);
			await response.WriteAsync(jsonResponse);
		}

		private ErrorResponse CreateErrorResponse(Exception exception, int httpStatusCode)
		{
			// Staging counts as development here, so stack traces reach clients in Development and
			// Staging; elsewhere the field is null and omitted from the JSON.
			var isDevelopment = _environment.IsDevelopment() || _environment.IsStaging();

			// Inner exceptions recurse with status 0, so every nested ErrorResponse reports 0
			// rather than an HTTP code; the chain ends at the first exception with no
			// InnerException.
			return new ErrorResponse
			{
				HttpStatusCode = httpStatusCode,
				ErrorCode = ExtractErrorCode(exception),
				Message = ExtractMessage(exception),
				ExceptionType = exception.GetType().Name,
				StackTrace = isDevelopment ? exception.StackTrace : null,
				InnerError = exception.InnerException != null
					? CreateErrorResponse(exception.InnerException, 0)
					: null,
				Details = ExtractDetails(exception)
			};
		}

		private HttpStatusCode ExtractHttpStatusCode(Exception exception)
		{
			// Only a DeviceException chooses a status, by its Category; for example, NotFound
			// gives 404, while any other exception type or unlisted category gives 500.
			return exception switch
			{
				DeviceException deviceException => deviceException.Category switch
				{
					ExceptionCategory.FaultyRequest => HttpStatusCode.BadRequest,
					ExceptionCategory.InvalidSdkCall => HttpStatusCode.BadRequest,
					ExceptionCategory.NotFound => HttpStatusCode.NotFound,
					ExceptionCategory.PermissionDenied => HttpStatusCode.Forbidden,
					ExceptionCategory.Unauthorized => HttpStatusCode.FailedDependency,
					ExceptionCategory.InternalError => HttpStatusCode.InternalServerError,
					ExceptionCategory.Timeout => HttpStatusCode.GatewayTimeout,
					ExceptionCategory.ServiceUnavailable => HttpStatusCode.ServiceUnavailable,
					ExceptionCategory.NoCategory => HttpStatusCode.InternalServerError,
					ExceptionCategory.UnderDevelopment => HttpStatusCode.ServiceUnavailable,
					_ => HttpStatusCode.InternalServerError
				},
				_ => HttpStatusCode.InternalServerError
			};
		}

		private string ExtractErrorCode(Exception exception)
		{
			// A DeviceException supplies its own code; other exceptions may carry one under the
			// Data key "ErrorCode", and a missing or null entry falls back to the
			// E30EmptyErrorCode number.
			return exception switch
			{
				DeviceException deviceException => deviceException.ErrorCode,
				_ => exception.Data.Contains("ErrorCode") ?
					exception.Data["ErrorCode"]?.ToString() ?? ErrorHelpers.ExtractErrorNumber(ErrorCodes.E30EmptyErrorCode) :
					ErrorHelpers.ExtractErrorNumber(ErrorCodes.E30EmptyErrorCode)
			};
		}

		private string ExtractMessage(Exception exception)
		{
			if (exception is DeviceException deviceException)
			{
				var message = exception.Message;
				// A message "E12: Timed out" with ErrorCode "E12" is returned as "Timed out",
				// since the code already has its own field.
				var errorCodePrefix = $"{deviceException.ErrorCode}: ";

				return message.StartsWith(errorCodePrefix)
					? message.Substring(errorCodePrefix.Length)
					: message;
			}

			return exception.Message;
		}

		private Dictionary<string, object?>? ExtractDetails(Exception exception)
		{
			// With no Data entries, Details stays null and is left out of the JSON.
			if (exception.Data.Count <= 0)
			{
				return null;
			}

			var details = new Dictionary<string, object?>();

			foreach (var key in exception.Data.Keys)
			{
				// The ErrorCode entry is skipped because ExtractErrorCode already reports it; if
				// it was the only entry, the count check below yields null.
				if (key.ToString() != "ErrorCode")
				{
					details[key.ToString() ?? ""] = exception.Data[key];
				}
			}

			return details.Count > 0 ? details : null;
		}
	}
}
