// Example: the device SDK host's part for an Aesthetix scan. Arguments: the kernel folder (the build output of
// stubs/AesthetixKernel, or this example's own) and the data folder; the kernel stand-in reports the device
// described in <data folder>/aesthetix/device.json.
using Jalsavo.Sdk.Devices.Aesthetix.Business;
using Jalsavo.Sdk.Devices.Business.Entities;
using Jalsavo.Sdk.Devices.Business.Services.DevicesScan.Entities;
using Jalsavo.Sdk.Devices.Business.Services.Heuristics.Entities;

var settings = new ServiceSettings
{
	ApplicationDirectory = Path.GetFullPath(args[0]),
	DataDirectory = Path.GetFullPath(args[1]),
	LogDirectory = Path.GetFullPath(Path.Combine(args[1], "logs")),
};
var scanner = new AesthetixDeviceScanner(new Lifecycle(settings));
using var inactive = new ManualResetEventSlim();
scanner.StatusChanged += (_, status) =>
{
	Console.WriteLine($"StatusChanged: {status}");
	if (status == DeviceScanStatus.Inactive)
	{
		inactive.Set();
	}
};
scanner.DeviceFound += (_, device) => Console.WriteLine(
	$"DeviceFound: {device.SerialNumber}, firmware {device.FirmwareVersion}, software {device.SoftwareVersion}, class {device.DeviceClass}");
scanner.DeviceLost += (_, device) => Console.WriteLine($"DeviceLost: {device.SerialNumber}");
scanner.ScanTerminated += (_, _) => Console.WriteLine("ScanTerminated");

var filter = new ScanFilter { DeviceClass = "Aesthetix" };
Console.WriteLine($"Scanning for device class {filter.DeviceClass}");
await scanner.StartScan(filter);
inactive.Wait();
// The scanner raises DeviceFound just after its Inactive status, so give it a moment before the stop.
await Task.Delay(500);
await scanner.StopScan();
AesthetixKernelCommunications.Instance.KernelProcess?.Exit();

internal class Lifecycle(ServiceSettings serviceSettings) : ILifecycle
{
	public ServiceSettings ServiceSettings => serviceSettings;
}
