using System.Collections.Concurrent;

using Jalsavo.Sdk.Devices.Aesthetix.Business;
using Jalsavo.Sdk.Devices.Business.Entities;
using Jalsavo.Sdk.Devices.Business.Errors;
using Jalsavo.Sdk.Devices.Business.Services.Heuristics.Entities;
using Newtonsoft.Json;

namespace Jalsavo.Tests;

/// <summary>
/// Scans on the kernel stand-in, which the test build puts beside the tests. One class, so that its tests run one
/// after another: the scanner's state and the kernel are shared.
/// </summary>
public class AesthetixDeviceScannerTests
{
	/// <summary>
	/// The firmware here is 2.1.4 while ReportDevice writes "2.1.4 build7", so a match also checks
	/// the firmware the scanner hands on.
	/// </summary>
	private const string FoundDevice = "Found AEX1234567 2.1.4 5.0.1 Aesthetix";

	private static readonly ScanFilter Filter = new() { DeviceClass = "Aesthetix" };

	private readonly string _dataDirectory = Directory.CreateTempSubdirectory().FullName;

	/// <summary>
	/// Handlers can run while the test reads the queue, so it is a concurrent one.
	/// </summary>
	private readonly ConcurrentQueue<string> _events = new();

	private readonly AesthetixDeviceScanner _scanner;

	public AesthetixDeviceScannerTests()
	{
		_scanner = new AesthetixDeviceScanner(new Lifecycle(new ServiceSettings
		{
			ApplicationDirectory = AppContext.BaseDirectory,
			DataDirectory = _dataDirectory,
			LogDirectory = _dataDirectory,
		}));
		_scanner.StatusChanged += (_, status) => _events.Enqueue(status.ToString());
		_scanner.DeviceFound += (_, device) => _events.Enqueue(
			$"Found {device.SerialNumber} {device.FirmwareVersion} {device.SoftwareVersion} {device.DeviceClass}");
		_scanner.DeviceLost += (_, device) => _events.Enqueue($"Lost {device.SerialNumber}");
		_scanner.ScanTerminated += (_, _) => _events.Enqueue("ScanTerminated");
	}

	private void ReportDevice(string serialNumber)
	{
		var directory = Directory.CreateDirectory(Path.Combine(_dataDirectory, "aesthetix")).FullName;
		File.WriteAllText(Path.Combine(directory, "device.json"),
			$$"""{ "serial_number": "{{serialNumber}}", "firmware_version": "2.1.4 build7", "software_version": "5.0.1" }""");
	}

	/// <summary>
	/// Starts a scan and gives its events once the last one expected has come, and a moment more for any other.
	/// </summary>
	private async Task<string[]> Scan(string lastEvent)
	{
		_events.Clear();
		Assert.True(await _scanner.StartScan(Filter));
		// SpinUntil gives false after 10 s, failing the test; the extra 200 ms lets late events
		// in, so an unexpected one breaks the equality.
		Assert.True(SpinWait.SpinUntil(() => _events.Contains(lastEvent), 10000));
		await Task.Delay(200);
		return [.. _events];
	}

	/// <summary>
	/// True as soon as exactly count matching Found events are queued.
	/// </summary>
	private bool WaitUntilFound(int count) => SpinWait.SpinUntil(() => _events.Count(e => e == FoundDevice) == count, 10000);

	[Fact]
	public async Task ScanFindsTheDeviceAndANewScanFirstReportsItLost()
	{
		ReportDevice("AEX1234567");
		// A first scan makes the device known, so the next scan starts by reporting it lost,
		// between Starting and Searching.
		await Scan(FoundDevice);

		var events = await Scan(FoundDevice);

		Assert.Equal(["Starting", "Lost AEX1234567", "Searching", "Finishing", "Inactive", FoundDevice], events);
	}

	[Fact]
	public async Task StopScanFinishesThenTerminatesAndALaterStartIsAccepted()
	{
		ReportDevice("AEX1234567");
		await _scanner.StartScan(Filter);
		_events.Clear();

		await _scanner.StopScan();

		// StopScan has raised these three events by the time it returns, so no wait comes before
		// this check.
		Assert.Equal(["Finishing", "Inactive", "ScanTerminated"], _events);
		Assert.True(await _scanner.StartScan(Filter));
		// The waits of both scans end on the device of the second kernel.
		Assert.True(WaitUntilFound(2));
	}

	[Theory]
	[InlineData(null)]
	[InlineData("AEX8000000")]
	public async Task ScanWithoutARealDeviceEndsInactiveWithoutDeviceFound(string? serialNumber)
	{
		// With null no device file is written; AEX8000000 is expected to end the same way, without
		// DeviceFound.
		if (serialNumber is not null)
		{
			ReportDevice(serialNumber);
		}

		var events = await Scan("Inactive");

		// Events before Searching, such as Starting, are dropped, so only the end of the scan is
		// compared.
		Assert.Equal(["Searching", "Finishing", "Inactive"], events.SkipWhile(e => e != "Searching"));
	}

	[Fact]
	public async Task SecondStartWhileAScanRunsIsRefusedWithE13()
	{
		ReportDevice("AEX1234567");
		await _scanner.StartScan(Filter);

		// The scan started above is still running.
		var exception = await Assert.ThrowsAsync<DeviceScanException>(() => _scanner.StartScan(Filter));

		// E13 is the number that starts E13UnableToStartMultipleKernelScans; the first scan still
		// finds the device once.
		Assert.Equal("E13", exception.ErrorCode);
		Assert.True(WaitUntilFound(1));
	}

	[Fact]
	public void CalibrationAndLinearizationCurveAreReadByTheirJsonNames()
	{
		var calibration = JsonConvert.DeserializeObject<CalibrationJsonData>(
			"""{ "gloss_cal_target": 93.2, "visual_contrast_cal_target": 0.5, "radiance_factor": 1.02, "height_cal_target": 2.5 }""")!;
		var curve = JsonConvert.DeserializeObject<LinearizationCurveJsonData>("""{ "Set": [0, 50, 100], "Meas": [0.4, 49.1, 98.7] }""")!;

		Assert.Equal([93.2, 0.5, 1.02, 2.5], [calibration.GlossCalibrationTarget, calibration.VisualContrastCalibrationTarget,
			calibration.RadianceFactor, calibration.HeightCalibrationTarget]);
		Assert.Equal([0, 50, 100], curve.GlossAssignedValues);
		Assert.Equal([0.4, 49.1, 98.7], curve.GlossMeasuredValues);
	}

	private sealed class Lifecycle(ServiceSettings serviceSettings) : ILifecycle
	{
		public ServiceSettings ServiceSettings => serviceSettings;
	}
}
