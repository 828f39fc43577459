// Stand-in for the maker's data vault helper: converters by type name for stored values.
using System.Collections.Concurrent;

namespace Jalsavo.DataVault.Entities.Base.Helpers;

public static class TypeSerializationHelper
{
	private static readonly ConcurrentDictionary<string, (Func<object, string> Serialize, Func<string, object> Deserialize)> Converters = new();

	public static void AddCustomSerializationByTypeName(string typeName, Func<object, string> serialize, Func<string, object> deserialize) =>
		Converters[typeName] = (serialize, deserialize);

	/// <summary>
	/// Reads a stored value back through the converter added for its type name.
	/// </summary>
	public static object DeserializeByTypeName(string typeName, string serialized) => Converters[typeName].Deserialize(serialized);
}
