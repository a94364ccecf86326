// Stand-in for the MiniJSON parser: Deserialize gives Dictionary<string, object>, List<object>,
// string, long (whole numbers) or double, bool and null; null for text that is not JSON.
// Parsing is done by System.Text.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.Json;

namespace MiniJSON {
	public static class Json {
		public static object Deserialize(string json) {
			return Parse(json, () => new Dictionary<string, object>(), () => new List<object>(), true);
		}

		// The tree of the given map and list kinds; whole numbers as long when asked, else double.
		internal static object Parse(string json, Func<IDictionary> map, Func<IList> list, bool longs) {
			if (json == null)
				return null;
			try {
				using (JsonDocument doc = JsonDocument.Parse(json))
					return Convert(doc.RootElement, map, list, longs);
			} catch (JsonException) {
				return null;
			}
		}

		static object Convert(JsonElement e, Func<IDictionary> map, Func<IList> list, bool longs) {
			switch (e.ValueKind) {
				case JsonValueKind.Object:
					IDictionary d = map();
					foreach (JsonProperty p in e.EnumerateObject())
						d[p.Name] = Convert(p.Value, map, list, longs);
					return d;
				case JsonValueKind.Array:
					IList l = list();
					foreach (JsonElement x in e.EnumerateArray())
						l.Add(Convert(x, map, list, longs));
					return l;
				case JsonValueKind.String: return e.GetString();
				case JsonValueKind.Number:
					long n;
					return longs && e.TryGetInt64(out n) ? (object)n : e.GetDouble();
				case JsonValueKind.True: return true;
				case JsonValueKind.False: return false;
				default: return null;
			}
		}
	}
}
