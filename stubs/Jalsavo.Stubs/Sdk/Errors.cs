// Stand-in for the device SDK's errors (Jalsavo.Sdk.Devices.Business.Errors).
using Jalsavo.RilNetBase.Helpers;

namespace Jalsavo.Sdk.Devices.Business.Errors;

public enum ExceptionCategory
{
	NoCategory,
	FaultyRequest,
	InvalidSdkCall,
	Usage,
	NotFound,
	PermissionDenied,
	Unauthorized,
	InternalError,
	Timeout,
	ServiceUnavailable,
	UnderDevelopment,
}

public class DeviceException(Enum errorCode, string message, ExceptionCategory category, Exception? innerException = null)
	: Exception(message, innerException)
{
	public string ErrorCode { get; } = ErrorHelpers.ExtractErrorNumber(errorCode);

	public ExceptionCategory Category { get; } = category;
}

public class DeviceScanException : DeviceException
{
	public DeviceScanException(Enum errorCode, string message, ExceptionCategory category)
		: base(errorCode, message, category)
	{
	}

	public DeviceScanException(Enum errorCode, string message, Exception innerException)
		: base(errorCode, message, ExceptionCategory.InternalError, innerException)
	{
	}
}
