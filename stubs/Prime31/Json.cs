// Stand-in for Prime31's JSON decoder (Prime31.Json.jsonDecode), handing on to System.Text.Json:
// objects become Dictionary<string, object>, arrays List<object>, whole numbers long, other
// numbers double; bad input gives null.
using System.Collections.Generic;
using System.Text.Json;

namespace Prime31
{
	public class Json
	{
		public static object jsonDecode(string json)
		{
			if (json == null)
				return null;
			try
			{
				using (JsonDocument document = JsonDocument.Parse(json))
					return convert(document.RootElement);
			}
			catch (JsonException)
			{
				return null;
			}
		}

		static object convert(JsonElement element)
		{
			switch (element.ValueKind)
			{
				case JsonValueKind.Object:
					var dict = new Dictionary<string, object>();
					foreach (JsonProperty property in element.EnumerateObject())
						dict[property.Name] = convert(property.Value);
					return dict;
				case JsonValueKind.Array:
					var list = new List<object>();
					foreach (JsonElement item in element.EnumerateArray())
						list.Add(convert(item));
					return list;
				case JsonValueKind.Number:
					long whole;
					if (element.TryGetInt64(out whole))
						return whole;
					return element.GetDouble();
				case JsonValueKind.String:
					return element.GetString();
				case JsonValueKind.True:
					return true;
				case JsonValueKind.False:
					return false;
				default:
					return null;
			}
		}
	}
}
