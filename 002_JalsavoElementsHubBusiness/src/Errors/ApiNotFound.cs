/*
 * Produces a 404 MVC result carrying an ErrorResponse; a passed ErrorResponse is used as is, and a
 * null value gets the message "Resource not found".
 */
using System.Net;

using Microsoft.AspNetCore.Mvc;

using Jalsavo.RilNetBase.Helpers;

namespace Jalsavo.ElementsHub.Business.Errors
{
	public class ApiNotFound : NotFoundObjectResult
	{
		public ApiNotFound(ErrorCodes errorCode, object value) : base(
			ErrorResponseHelper.CreateErrorResponse(HttpStatusCode.NotFound, ErrorHelpers.ExtractErrorNumber(errorCode), value))
		{
		}

		public ApiNotFound(string errorCode, object value) : base(
			ErrorResponseHelper.CreateErrorResponse(HttpStatusCode.NotFound, errorCode, value))
		{
		}
	}
}
