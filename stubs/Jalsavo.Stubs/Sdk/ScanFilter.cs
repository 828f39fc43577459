// Stand-in for the device SDK's scan filter (Jalsavo.Sdk.Devices.Business.Services.Heuristics.Entities).
namespace Jalsavo.Sdk.Devices.Business.Services.Heuristics.Entities;

public class ScanFilter
{
	public string DeviceClass { get; init; } = "";
}
