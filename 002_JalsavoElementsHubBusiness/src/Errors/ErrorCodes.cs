namespace Jalsavo.ElementsHub.Business.Errors
{
	/// <summary>
	/// Error codes of the ElementsHub; a code's error number starts its name.
	/// </summary>
	public enum ErrorCodes
	{
		E30EmptyErrorCode,
	}
}
