namespace Jalsavo.Sdk.Devices.Aesthetix.Business.Errors;

/// <summary>
/// Error codes of the Aesthetix device plug-in; a code's error number starts its name.
/// </summary>
public enum AesthetixErrorCodes
{
    E13UnableToStartMultipleKernelScans,
    E14ErrorWhileStoppingTheScan,
}
