using Newtonsoft.Json;

namespace Jalsavo.Sdk.Devices.Aesthetix.Business;

/// <summary>
/// A device as the Aesthetix Kernel reports it: one JSON line a report.
/// </summary>
public class AesthetixDeviceSettings
{
    [JsonProperty("serial_number")]
    public string? SerialNumber;

    [JsonProperty("firmware_version")]
    public string? FirmwareVersion;

    [JsonProperty("software_version")]
    public string? SoftwareVersion;
}
