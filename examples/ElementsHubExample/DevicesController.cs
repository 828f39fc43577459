/*
 * Gives one action for each kind of answer the business layer shapes: a Device mapped to
 * DeviceV1Dto, error results coded by an enum or a plain string, posted bytes sent back for an
 * image formatter, and exceptions left to the global exception handler.
 */
using AutoMapper;
using Microsoft.AspNetCore.Mvc;

using Jalsavo.ElementsHub.Business.Entities;
using Jalsavo.ElementsHub.Business.Errors;
using Jalsavo.Sdk.Devices.Business.Entities;
using Jalsavo.Sdk.Devices.Business.Errors;

namespace ElementsHubExample;

[ApiController]
[Route("devices")]
public class DevicesController(IMapper mapper) : ControllerBase
{
	[HttpPost]
	public DeviceV1Dto Map(Device device) => mapper.Map<DeviceV1Dto>(device);

	[HttpGet("invalid")]
	public IActionResult Invalid() => new ApiBadRequest(ErrorCodes.E30EmptyErrorCode, "The request is not valid.");

	[HttpGet("{serialNumber}")]
	public IActionResult Find(string serialNumber) => new ApiNotFound("DeviceNotFound", $"No device {serialNumber} is known.");

	/// <summary>
	/// Sends the posted bytes back as an image.
	/// </summary>
	[HttpPost("image")]
	public async Task<byte[]> Image()
	{
		using var body = new MemoryStream();
		await Request.Body.CopyToAsync(body);
		return body.ToArray();
	}

	/// <summary>
	/// The tests expect 404 with code E30, and the message without its "E30: " start.
	/// </summary>
	[HttpGet("lost")]
	public IActionResult Lost() =>
		throw new DeviceException(ErrorCodes.E30EmptyErrorCode, "E30: The device is no longer connected.", ExceptionCategory.NotFound);

	[HttpGet("failure")]
	public IActionResult Failure() => throw new InvalidOperationException("Something failed.");
}
