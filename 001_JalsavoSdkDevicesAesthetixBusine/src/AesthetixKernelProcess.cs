using System.Diagnostics;

namespace Jalsavo.Sdk.Devices.Aesthetix.Business;

/// <summary>
/// A running Aesthetix Kernel process.
/// </summary>
public class AesthetixKernelProcess
{
    private readonly Process _process;

    public AesthetixKernelProcess(Process process)
    {
        _process = process;
    }

    public bool HasExited => _process.HasExited;

    /// <summary>
    /// Tells the kernel to exit and waits until it has ended.
    /// </summary>
    public void Exit()
    {
        if (!_process.HasExited)
        {
            _process.StandardInput.WriteLine("exit");
        }
        _process.WaitForExit();
    }
}
