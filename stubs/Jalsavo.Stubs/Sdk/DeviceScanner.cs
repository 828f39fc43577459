// Stand-in for the device SDK's scan entities (Jalsavo.Sdk.Devices.Business.Services.DevicesScan.Entities):
// the scanner base class whose public start and stop the SDK host calls.
using Jalsavo.Sdk.Devices.Business.Entities;
using Jalsavo.Sdk.Devices.Business.Services.Heuristics.Entities;

namespace Jalsavo.Sdk.Devices.Business.Services.DevicesScan.Entities;

public enum DeviceScanStatus
{
	Inactive,
	Starting,
	Searching,
	Finishing,
}

public abstract class DeviceScanner
{
	public abstract event EventHandler<AvailableDevice>? DeviceFound;

	public abstract event EventHandler<AvailableDevice>? DeviceLost;

	public abstract event EventHandler<DeviceScanStatus>? StatusChanged;

	public abstract event EventHandler? ScanTerminated;

	/// <summary>
	/// The filter of the latest start.
	/// </summary>
	public ScanFilter ScanFilter { get; private set; } = new();

	public Task<bool> StartScan(ScanFilter scanFilter)
	{
		ScanFilter = scanFilter;
		return StartScanProcess();
	}

	public Task<bool> StopScan() => StopScanProcess();

	protected abstract Task<bool> StartScanProcess();

	protected abstract Task<bool> StopScanProcess();
}
