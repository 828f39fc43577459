// Stand-in for the maker's RilNetBase logger: writes each entry as a line on the console.
namespace Jalsavo.RilNetBase.Logger;

public static class RLog
{
	public static void Info(string message) => Console.WriteLine($"[INFO] {message}");

	public static void Error(Exception exception, string message) => Console.Error.WriteLine($"[ERROR] {message} {exception}");
}
