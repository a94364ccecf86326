// Stand-in for the "JSON" parser class (global namespace): JsonDecode gives Hashtable, ArrayList,
// string, double, bool and null; null for text that is not JSON. Parsing is done by
// System.Text.Json, through the MiniJSON stand-in's tree builder.
using System.Collections;

public static class JSON {
	public static object JsonDecode(string json) {
		return MiniJSON.Json.Parse(json, () => new Hashtable(), () => new ArrayList(), false);
	}
}
