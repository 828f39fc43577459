// Stand-in for the device SDK's entities (Jalsavo.Sdk.Devices.Business.Entities): the devices and the
// lifecycle that the SDK host hands to a device plug-in.
namespace Jalsavo.Sdk.Devices.Business.Entities;

public class Device
{
	public string? Identifier { get; set; }
	public string? DeviceClass { get; set; }
	public string? SerialNumber { get; set; }
	public List<string>? SerialNumbers { get; set; }
	public string? HardwareVersion { get; set; }
	public string? FirmwareVersion { get; set; }
	public string? SoftwareVersion { get; set; }
	public Dictionary<string, string>? ComponentVersions { get; set; }
}

public class AvailableDevice
{
	public DateTime Discovered { get; set; }
	public string DeviceClass { get; set; } = "";
	public string SerialNumber { get; set; } = "";
	public List<string> SerialNumbers { get; set; } = [];
	public string? HardwareVersion { get; set; }
	public string? FirmwareVersion { get; set; }
	public string? SoftwareVersion { get; set; }
}

/// <summary>
/// Handed in by the SDK host.
/// </summary>
public interface ILifecycle
{
	ServiceSettings ServiceSettings { get; }
}

public class ServiceSettings
{
	public required string ApplicationDirectory { get; init; }
	public required string DataDirectory { get; init; }
	public required string LogDirectory { get; init; }

	public string GetDataDirectoryForDevice(string deviceName) => Path.Combine(DataDirectory, deviceName);

	public string GetLogDirectoryForDevice(string deviceName) => Path.Combine(LogDirectory, deviceName);
}
