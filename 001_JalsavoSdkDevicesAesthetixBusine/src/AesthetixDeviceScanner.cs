/*
 * Finds an Aesthetix device by starting an external kernel through AesthetixKernelCommunications
 * and reports the result through events. StartScanProcess rejects concurrent scans with a static
 * flag. StartScanImplementation then restarts the kernel, announces the loss of any previously
 * found device and returns true at once. A background WaitForDevice waits up to five seconds for
 * loaded hardware, ends the scan and raises DeviceFound with an AvailableDevice built from the
 * kernel's serial and version data. The scanning flag and the last found device are static, so
 * every instance of this scanner shares them.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Jalsavo.RilNetBase.Helpers;
using Jalsavo.RilNetBase.Logger;
using Jalsavo.Sdk.Devices.Aesthetix.Business.Errors;
using Jalsavo.Sdk.Devices.Business.Entities;
using Jalsavo.Sdk.Devices.Business.Errors;
using Jalsavo.Sdk.Devices.Business.Services.DevicesScan.Entities;
using Jalsavo.Sdk.Devices.Business.Services.Heuristics.Entities;

namespace Jalsavo.Sdk.Devices.Aesthetix.Business;

/// <summary>
/// Perform the search for Aesthetix devices available for connection.
/// </summary>
public class AesthetixDeviceScanner : DeviceScanner
{
    /// <summary>
    /// Supplies the service settings used for the application, data and log directories, and is
    /// also handed to the kernel communications in the constructor.
    /// </summary>
    private readonly ILifecycle _lifecycle;

    /// <summary>
    /// Static field to prevent multiple scans from running concurrently.
    /// </summary>
    private static bool _isScanning = false;

    /// <summary>
    /// Last device reported by WaitForDevice; because it is static, a new scan on any instance
    /// raises DeviceLost for it first.
    /// </summary>
    private static AvailableDevice? _availableDevice = null;

    private DeviceScanStatus _status;

    // Events

    /// <inheritdoc />
    public override event EventHandler<AvailableDevice>? DeviceFound;

    /// <inheritdoc />
    public override event EventHandler<AvailableDevice>? DeviceLost;

    /// <inheritdoc />
    public override event EventHandler<DeviceScanStatus>? StatusChanged;

    /// <inheritdoc />
    public override event EventHandler? ScanTerminated;

    public AesthetixDeviceScanner(ILifecycle lifecycle)
    {
        _lifecycle = lifecycle;
        // Sets a static property, so the kernel communications use the lifecycle of the most
        // recently constructed scanner.
        AesthetixKernelCommunications.Lifecycle = lifecycle;
    }

    private void UpdateStatus(DeviceScanStatus status)
    {
        _status = status;
        StatusChanged?.Invoke(this, status);
    }

    protected override async Task<bool> StartScanProcess()
    {
        RLog.Info($"{nameof(AesthetixDeviceScanner)}.{nameof(StartScanProcess)}");
        if (_isScanning)
        {
            throw new DeviceScanException(AesthetixErrorCodes.E13UnableToStartMultipleKernelScans,
                $"Multiple instances of Aesthetix Kernel scans are not allowed.", ExceptionCategory.Usage);
        }
        // Set before the await so that a second call arriving while the start is still in progress
        // is rejected.
        _isScanning = true;
        try
        {
            // StartScanImplementation returns true when it completes normally, so the flag stays
            // set until StopScanImplementation clears it, either directly or from WaitForDevice.
            _isScanning = await this.StartScanImplementation();
            return _isScanning;
        }
        catch (Exception e)
        {
            RLog.Error(e, $"Unable to start the device scan.");
            _isScanning = false;
            throw;
        }
    }

    protected override async Task<bool> StopScanProcess()
    {
        try
        {
            return await this.StopScanImplementation();
        }
        catch (Exception e)
        {
            throw new DeviceScanException(AesthetixErrorCodes.E14ErrorWhileStoppingTheScan,
                $"Unable to stop the device scan properly.", e);
        }
        finally
        {
            // Runs even when stopping fails, so a later start is not blocked and ScanTerminated is
            // raised on every stop.
            _isScanning = false;
            ScanTerminated?.Invoke(this, EventArgs.Empty);
        }
    }

    private async Task<bool> StartScanImplementation()
    {
        UpdateStatus(DeviceScanStatus.Starting);

        if (AesthetixKernelCommunications.Instance is not null
            && !AesthetixKernelCommunications.Instance.KernelClosed)
        {
            // Ends a running kernel before StartKernel launches a new one.
            AesthetixKernelCommunications.Instance.KernelProcess?.Exit();
        }

        if (_availableDevice is not null)
        {
            DeviceLost?.Invoke(this, _availableDevice);
        }

        UpdateStatus(DeviceScanStatus.Searching);
        RLog.Info("Aesthetix Kernel start-up...");
        var pathToLogDir = _lifecycle.ServiceSettings.GetLogDirectoryForDevice("aesthetix");
        var dataDirectoryForDevice = _lifecycle.ServiceSettings.GetDataDirectoryForDevice("aesthetix");

        //Start pinging devices
        await AesthetixKernelCommunications.Instance!.StartKernel(
            _lifecycle.ServiceSettings.ApplicationDirectory, dataDirectoryForDevice, pathToLogDir, false);

        // We need to wait for up to 5 seconds to give the duino communications time to notice the device,
        // before we potentially return other data.
        AsyncHelper.RunAndForget(Task.Run(WaitForDevice));

        // We cannot know whether a device is connected at this moment, so we pretend it always succeed.
        // The actual event will be raised whenever the kernel has finished scanning and will inform us of any device found.
        return true;
    }

    private async Task<bool> WaitForDevice()
    {
        // Returns as soon as the hardware reports connected and loaded, or after 5000 ms
        // otherwise; the outcome is checked again below.
        SpinWait.SpinUntil(() => AesthetixKernelCommunications.Instance!.IsHardwareConnectedAndLoaded, 5000);
        
        // The scan ends here whether or not a device was found, which also clears the static
        // scanning flag.
        await this.StopScanImplementation();

        // No DeviceFound is raised when the hardware is not loaded or reports the serial
        // AEX8000000.
        if (!AesthetixKernelCommunications.Instance!.IsHardwareConnectedAndLoaded
            || AesthetixKernelCommunications.Instance!.SerialNumber == "AEX8000000")
        {
            return false;
        }

        var fw = AesthetixKernelCommunications.Instance!.AesthetixDeviceSettings?.FirmwareVersion?.Trim();

        // Keeps only the first space-separated token, so a firmware string of '2.4.1 rev7' becomes
        // '2.4.1'.
        if (!string.IsNullOrEmpty(fw) && fw.Contains(' '))
        {
            fw = fw.Split(' ')[0];
        }
        
        _availableDevice = new AvailableDevice
        {
            Discovered = DateTime.UtcNow,
            DeviceClass = ScanFilter.DeviceClass,
            SerialNumber = AesthetixKernelCommunications.Instance!.SerialNumber ?? "AEX8000000",
            SerialNumbers = [],
            HardwareVersion = null,
            FirmwareVersion = fw,
            SoftwareVersion = AesthetixKernelCommunications.Instance!.AesthetixDeviceSettings?.SoftwareVersion,
        };
        // Assigned after construction because the object initializer cannot read the SerialNumber
        // it is setting.
        _availableDevice.SerialNumbers = [_availableDevice.SerialNumber];
        
        DeviceFound?.Invoke(this, _availableDevice);
        return true;
    }

    private Task<bool> StopScanImplementation()
    {
        // Both states are raised one after the other, so listeners see Finishing and then
        // Inactive.
        UpdateStatus(DeviceScanStatus.Finishing);
        UpdateStatus(DeviceScanStatus.Inactive);
        _isScanning = false;

        return Task.FromResult(true);
    }
}
