/*
 * Lets MVC write byte-array results as raw PNG, JPEG or BMP bodies when content negotiation picks
 * one of those types. The bytes are copied unchanged, so they must already be in the chosen
 * format.
 */
using System.Threading.Tasks;

using Microsoft.AspNetCore.Mvc.Formatters;
using Microsoft.Net.Http.Headers;

namespace Jalsavo.ElementsHub.Business.OutputFormatters
{
	public class ImageOutputFormatter : OutputFormatter
	{
		public ImageOutputFormatter()
		{
			SupportedMediaTypes.Add(MediaTypeHeaderValue.Parse("image/png"));
			SupportedMediaTypes.Add(MediaTypeHeaderValue.Parse("image/jpeg"));
			SupportedMediaTypes.Add(MediaTypeHeaderValue.Parse("image/bmp"));
		}

		protected override bool CanWriteType(Type type)
		{
			return typeof(byte[]).IsAssignableFrom(type);
		}

		public override async Task WriteResponseBodyAsync(OutputFormatterWriteContext context)
		{
			var response = context.HttpContext.Response;
			var imageBytes = context.Object as byte[];

			// A null result object writes no body at all.
			if (imageBytes != null)
			{
				await response.Body.WriteAsync(imageBytes, 0, imageBytes.Length);
			}
		}
	}

}
