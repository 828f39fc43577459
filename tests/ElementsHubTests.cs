/*
 * Tests the ElementsHub business layer in two ways. WebApplicationFactory<Program> runs the
 * example host in memory, shared across tests through the class fixture. The mapper registration,
 * the exception middleware, the converters that registration adds to TypeSerializationHelper, and
 * ErrorResponseHelper are called directly.
 */
using System.Drawing;
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;

using AutoMapper;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;

using Jalsavo.DataVault.Entities.Base.Helpers;
using Jalsavo.ElementsHub.Business.Entities;
using Jalsavo.ElementsHub.Business.Errors;
using Jalsavo.ElementsHub.Business.Mapper;
using Jalsavo.Sdk.Devices.Business.Entities;
using Jalsavo.Sdk.Devices.Business.Errors;

namespace Jalsavo.Tests;

/// <summary>
/// The business layer as the ElementsHub example wires it.
/// </summary>
public class ElementsHubTests(WebApplicationFactory<Program> factory) : IClassFixture<WebApplicationFactory<Program>>
{
	/// <summary>
	/// Runs the middleware once with a next step that throws the given exception, then rewinds the
	/// MemoryStream body to 0 and parses it with the web naming rules.
	/// </summary>
	private async Task<(int Status, ErrorResponse Error)> Handle(Exception exception)
	{
		var context = new DefaultHttpContext { Response = { Body = new MemoryStream() } };
		var middleware = new GlobalExceptionHandlerMiddleware(_ => throw exception,
			NullLogger<GlobalExceptionHandlerMiddleware>.Instance, factory.Services.GetRequiredService<IWebHostEnvironment>());
		await middleware.InvokeAsync(context);
		context.Response.Body.Position = 0;
		return (context.Response.StatusCode, (await JsonSerializer.DeserializeAsync<ErrorResponse>(context.Response.Body, JsonSerializerOptions.Web))!);
	}

	[Fact]
	public void RegisteredMapperMapsADeviceToItsV1Dto()
	{
		var services = new ServiceCollection();
		MapperRegistration.Register(services);
		var device = new Device
		{
			Identifier = "id-1", DeviceClass = "Aesthetix", SerialNumber = "AEX1234567", SerialNumbers = ["AEX1234567"],
			HardwareVersion = "B", FirmwareVersion = "2.1.4", SoftwareVersion = "5.0.1", ComponentVersions = new() { ["lamp"] = "3" },
		};

		// Strict equivalence: the DTO must hold every property of the device with equal values,
		// lists and dictionary included, and nothing more.
		Assert.Equivalent(device, services.BuildServiceProvider().GetRequiredService<IMapper>().Map<DeviceV1Dto>(device), strict: true);
	}

	[Theory]
	[InlineData("devices/invalid", 400, "E30", "The request is not valid.")]
	[InlineData("devices/AEX9", 404, "DeviceNotFound", "No device AEX9 is known.")]
	[InlineData("devices/lost", 404, "E30", "The device is no longer connected.")]
	[InlineData("devices/failure", 500, "E30", "Something failed.")]
	public async Task ApiResultsAndUnhandledExceptionsAnswerWithAnErrorResponse(string path, int status, string errorCode, string message)
	{
		var response = await factory.CreateClient().GetAsync(path);
		var error = await response.Content.ReadFromJsonAsync<ErrorResponse>();

		// The status is checked both on the response and inside the body. The failure case gets
		// E30 and 500 for an exception without a code.
		Assert.Equal((status, status, errorCode, message), ((int)response.StatusCode, error!.HttpStatusCode, error.ErrorCode, error.Message));
	}

	[Fact]
	public async Task ByteArrayIsSentUnchangedAsTheImageAskedFor()
	{
		byte[] image = [0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 0, 255];
		var request = new HttpRequestMessage(HttpMethod.Post, "devices/image") { Content = new ByteArrayContent(image) };
		request.Headers.Accept.ParseAdd("image/png");

		var response = await factory.CreateClient().SendAsync(request);

		// The Accept header makes the byte[] result go out as image/png, and the bytes must come
		// back exactly as sent.
		Assert.Equal("image/png", response.Content.Headers.ContentType?.MediaType);
		Assert.Equal(image, await response.Content.ReadAsByteArrayAsync());
	}

	[Fact]
	public void StoredPointsAreReadThroughTheRegisteredConverters()
	{
		// Called only for the converters it adds to the static helper; the service collection is
		// dropped.
		MapperRegistration.Register(new ServiceCollection());
		const string list = "System.Collections.Generic.List`1[[System.Windows.Point]]";

		Assert.Equal(new Point(12, 34), TypeSerializationHelper.DeserializeByTypeName("System.Windows.Point", "\"12,34\""));
		Assert.Equal([new(1, 2), new(3, 4)], (List<Point>)TypeSerializationHelper.DeserializeByTypeName(list, """["1,2", "3,4"]"""));
		Assert.Equal([new(5, 6)], (Point[])TypeSerializationHelper.DeserializeByTypeName("System.Windows.Point[]", """["5,6"]"""));
		// A stored "null" gives an empty list or array, not null.
		Assert.Empty((List<Point>)TypeSerializationHelper.DeserializeByTypeName(list, "null"));
		Assert.Empty((Point[])TypeSerializationHelper.DeserializeByTypeName("System.Windows.Point[]", "null"));
		// Fractions are rounded to whole coordinates: "12.25,34.75" gives (12, 35), "1.5,3.5"
		// gives (2, 4), "5.75,7.0" gives (6, 7).
		Assert.Equal(new Point(12, 35), TypeSerializationHelper.DeserializeByTypeName("System.Windows.Point", "\"12.25,34.75\""));
		Assert.Equal([new(2, 4)], (List<Point>)TypeSerializationHelper.DeserializeByTypeName(list, """["1.5,3.5"]"""));
		Assert.Equal([new(6, 7)], (Point[])TypeSerializationHelper.DeserializeByTypeName("System.Windows.Point[]", """["5.75,7.0"]"""));
	}

	/// <summary>
	/// Each row pairs a category with the status the middleware answers. Usage falls to 500.
	/// </summary>
	[Theory]
	[InlineData(ExceptionCategory.FaultyRequest, 400)]
	[InlineData(ExceptionCategory.NotFound, 404)]
	[InlineData(ExceptionCategory.PermissionDenied, 403)]
	[InlineData(ExceptionCategory.Unauthorized, 424)]
	[InlineData(ExceptionCategory.Timeout, 504)]
	[InlineData(ExceptionCategory.ServiceUnavailable, 503)]
	[InlineData(ExceptionCategory.Usage, 500)]
	public async Task DeviceExceptionAnswersWithTheStatusOfItsCategoryAndItsMessageWithoutItsCode(ExceptionCategory category, int status)
	{
		var (responseStatus, error) = await Handle(new DeviceException(ErrorCodes.E30EmptyErrorCode, "E30: Lid open.", category));

		// The code E30 comes from the name E30EmptyErrorCode, and the "E30: " start is cut from
		// the message.
		Assert.Equal((status, status, "E30", "Lid open."), (responseStatus, error.HttpStatusCode, error.ErrorCode, error.Message));
	}

	[Fact]
	public async Task ExceptionDataGivesTheErrorCodeAndTheOtherKeysTheDetails()
	{
		var exception = new InvalidOperationException("Storage failed.", new IOException("Disk full."))
		{
			Data = { ["ErrorCode"] = "E77", ["Path"] = "/data" },
		};

		// Data["ErrorCode"] sets the code and the other Data keys become Details. The inner
		// exception becomes InnerError with the default E30.
		var (status, error) = await Handle(exception);

		Assert.Equal((500, "E77", "Storage failed."), (status, error.ErrorCode, error.Message));
		Assert.Equal("/data", Assert.Single(error.Details!, detail => detail.Key == "Path").Value?.ToString());
		Assert.Single(error.Details!);
		Assert.Equal(("E30", "Disk full."), (error.InnerError!.ErrorCode, error.InnerError.Message));
		// With no Data key but ErrorCode, Details is null rather than empty.
		Assert.Null((await Handle(new Exception("Failed.") { Data = { ["ErrorCode"] = "E77" } })).Error.Details);
	}

	[Theory]
	[InlineData("Development", true)]
	[InlineData("Staging", true)]
	[InlineData("Production", false)]
	public async Task StackTraceIsGivenOutsideProductionOnly(string environment, bool given)
	{
		// Each environment gets its own host, derived from the shared factory.
		var client = factory.WithWebHostBuilder(builder => builder.UseEnvironment(environment)).CreateClient();

		var error = await (await client.GetAsync("devices/failure")).Content.ReadFromJsonAsync<ErrorResponse>();

		Assert.Equal(given, error!.StackTrace is not null);
	}

	[Fact]
	public void ErrorResponseHelperKeepsAGivenErrorResponseAndNamesAMissingValue()
	{
		var given = new ErrorResponse { HttpStatusCode = 409, ErrorCode = "Conflict", Message = "Taken." };

		// A given ErrorResponse is kept as the value even when the code beside it differs. A null
		// message for 404 becomes "Resource not found".
		Assert.Same(given, new ApiBadRequest("Other", given).Value);
		Assert.Equal("Resource not found", ErrorResponseHelper.CreateErrorResponse(HttpStatusCode.NotFound, "E30", null!).Message);
	}
}
