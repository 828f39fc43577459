// Stand-in for the Aesthetix Kernel program and its device. Arguments: the data directory and the log directory.
// It reports the device described in device.json of the data directory as one JSON line (no file: no device),
// logs its start, and ends on "exit" or when its input closes because the process that started it is gone.
using System.Text.Json.Nodes;

var dataDirectory = args[0];
var logDirectory = args[1];
Directory.CreateDirectory(logDirectory);
File.AppendAllText(Path.Combine(logDirectory, "kernel.log"), $"{DateTime.UtcNow:O} started on {dataDirectory}{Environment.NewLine}");

var deviceFile = Path.Combine(dataDirectory, "device.json");
if (File.Exists(deviceFile))
{
	Console.WriteLine(JsonNode.Parse(File.ReadAllText(deviceFile))!.ToJsonString());
}

while (Console.ReadLine() is { } line && line != "exit")
{
}
