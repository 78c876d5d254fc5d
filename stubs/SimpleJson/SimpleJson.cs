// Stand-in for the SimpleJson library: DeserializeObject turns JSON text into JsonObject
// (IDictionary<string, object>), JsonArray (a list), strings, long or double numbers, booleans and null;
// SerializeObject writes them back. The parsing is handed to System.Text.Json.
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json;

namespace SimpleJson
{
	public class JsonObject : Dictionary<string, object>
	{
	}

	public class JsonArray : List<object>
	{
	}

	public static class SimpleJson
	{
		public static object DeserializeObject(string json)
		{
			using (JsonDocument doc = JsonDocument.Parse(json))
				return Convert(doc.RootElement);
		}

		private static object Convert(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object:
					JsonObject obj = new JsonObject();
					foreach (JsonProperty p in e.EnumerateObject())
						obj[p.Name] = Convert(p.Value);
					return obj;
				case JsonValueKind.Array:
					JsonArray array = new JsonArray();
					foreach (JsonElement item in e.EnumerateArray())
						array.Add(Convert(item));
					return array;
				case JsonValueKind.String:
					return e.GetString();
				case JsonValueKind.Number:
					long l;
					if (e.TryGetInt64(out l))
						return l;
					return e.GetDouble();
				case JsonValueKind.True:
					return true;
				case JsonValueKind.False:
					return false;
				default:
					return null;
			}
		}

		public static string SerializeObject(object value)
		{
			return JsonSerializer.Serialize(value);
		}
	}
}
