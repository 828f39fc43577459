namespace Jalsavo.ElementsHub.Business.Entities
{
	/// <summary>
	/// A device as version 1 of the ElementsHub API returns it.
	/// </summary>
	public class DeviceV1Dto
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
}
