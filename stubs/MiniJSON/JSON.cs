// Stand-in for the "JSON" parser class (global namespace): JsonDecode gives Hashtable, ArrayList,
// string, double, bool and null; null for text that is not JSON. Parsing is done by
// System.Text.Json.
using System.Collections;
using System.Text.Json;

public static class JSON {
	public static object JsonDecode(string json) {
		if (json == null)
			return null;
		try {
			using (JsonDocument doc = JsonDocument.Parse(json))
				return Convert(doc.RootElement);
		} catch (JsonException) {
			return null;
		}
	}

	static object Convert(JsonElement e) {
		switch (e.ValueKind) {
			case JsonValueKind.Object:
				Hashtable h = new Hashtable();
				foreach (JsonProperty p in e.EnumerateObject())
					h[p.Name] = Convert(p.Value);
				return h;
			case JsonValueKind.Array:
				ArrayList l = new ArrayList();
				foreach (JsonElement x in e.EnumerateArray())
					l.Add(Convert(x));
				return l;
			case JsonValueKind.String: return e.GetString();
			case JsonValueKind.Number: return e.GetDouble();
			case JsonValueKind.True: return true;
			case JsonValueKind.False: return false;
			default: return null;
		}
	}
}
