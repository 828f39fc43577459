using Microsoft.AspNetCore.Builder;

namespace Jalsavo.ElementsHub.Business.Errors
{
	/// <summary>
	/// Extension methods for easier registration of the global exception handler middleware.
	/// </summary>
	public static class ExceptionHandlerExtensions
	{
		/// <summary>
		/// Add the global exception handler middleware to the ASP.NET Core request pipeline.
		/// </summary>
		public static IApplicationBuilder UseGlobalExceptionHandler(this IApplicationBuilder app) =>
			app.UseMiddleware<GlobalExceptionHandlerMiddleware>();
	}
}
