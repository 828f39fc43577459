using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using Jalsavo.Sdk.Devices.Business.Entities;
using Newtonsoft.Json;

namespace Jalsavo.Sdk.Devices.Aesthetix.Business;

/// <summary>
/// Starts the Aesthetix Kernel process and keeps what it reports about the connected device.
/// </summary>
public class AesthetixKernelCommunications
{
    private const string KernelProgramName = "AesthetixKernel";

    public static ILifecycle? Lifecycle { get; set; }

    public static AesthetixKernelCommunications Instance { get; } = new();

    public AesthetixKernelProcess? KernelProcess { get; private set; }

    public bool KernelClosed => KernelProcess?.HasExited ?? true;

    /// <summary>
    /// The device that the kernel reported last; null while no device is reported.
    /// </summary>
    public AesthetixDeviceSettings? AesthetixDeviceSettings { get; private set; }

    public bool IsHardwareConnectedAndLoaded => AesthetixDeviceSettings is not null;

    public string? SerialNumber => AesthetixDeviceSettings?.SerialNumber;

    /// <summary>
    /// Starts the kernel program of the application directory on the data and log directories; the device
    /// that an earlier kernel reported is forgotten.
    /// </summary>
    public Task StartKernel(string applicationDirectory, string dataDirectory, string logDirectory, bool showKernelWindow)
    {
        AesthetixDeviceSettings = null;
        var process = new Process
        {
            StartInfo = new ProcessStartInfo(Path.Combine(applicationDirectory, KernelProgramName))
            {
                ArgumentList = { dataDirectory, logDirectory },
                CreateNoWindow = !showKernelWindow,
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
            },
        };
        process.OutputDataReceived += (_, output) =>
        {
            if (!string.IsNullOrWhiteSpace(output.Data))
            {
                AesthetixDeviceSettings = JsonConvert.DeserializeObject<AesthetixDeviceSettings>(output.Data);
            }
        };
        process.Start();
        process.BeginOutputReadLine();
        KernelProcess = new AesthetixKernelProcess(process);
        return Task.CompletedTask;
    }
}
