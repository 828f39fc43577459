/*
 * Produces a 400 MVC result whose body is an ErrorResponse from ErrorResponseHelper; an ErrorCodes
 * value is first turned into its number string, while a string code passes through unchanged.
 */
using System.Net;

using Microsoft.AspNetCore.Mvc;

using Jalsavo.RilNetBase.Helpers;

namespace Jalsavo.ElementsHub.Business.Errors
{
	public class ApiBadRequest : BadRequestObjectResult
	{
		public ApiBadRequest(ErrorCodes errorCode, object value) : base(
			ErrorResponseHelper.CreateErrorResponse(HttpStatusCode.BadRequest, ErrorHelpers.ExtractErrorNumber(errorCode), value))
		{
		}

		public ApiBadRequest(string errorCode, object value) : base(
			ErrorResponseHelper.CreateErrorResponse(HttpStatusCode.BadRequest, errorCode, value))
		{
		}
	}
}
