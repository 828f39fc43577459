// Stand-in for the maker's RilNetBase helpers: fire-and-forget tasks and error numbers of error code enums.
using System.Text.RegularExpressions;

using Jalsavo.RilNetBase.Logger;

namespace Jalsavo.RilNetBase.Helpers;

public static class AsyncHelper
{
	/// <summary>
	/// Lets the task run on without waiting for it; a fault is logged.
	/// </summary>
	public static void RunAndForget(Task task) =>
		task.ContinueWith(t => RLog.Error(t.Exception!, "A task run and forgotten failed."), TaskContinuationOptions.OnlyOnFaulted);
}

public static class ErrorHelpers
{
	/// <summary>
	/// The error number that starts a code's name: E13UnableToStartMultipleKernelScans gives E13.
	/// </summary>
	public static string ExtractErrorNumber(Enum errorCode) => Regex.Match(errorCode.ToString(), @"^[A-Z]\d+").Value;
}
