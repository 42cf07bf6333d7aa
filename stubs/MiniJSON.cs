// MiniJSON replacement (own code): decodes JSON into Hashtable, ArrayList, string, double, bool or
// null, handing the parsing on to System.Text.Json. Malformed text gives null.
using System.Collections;
using System.Text.Json;

public class MiniJSON
{
	public static object jsonDecode (string json)
	{
		try {
			using (JsonDocument document = JsonDocument.Parse (json))
				return Decode (document.RootElement);
		} catch (JsonException) {
			return null;
		}
	}

	static object Decode (JsonElement element)
	{
		switch (element.ValueKind) {
		case JsonValueKind.Object:
			Hashtable table = new Hashtable ();
			foreach (JsonProperty property in element.EnumerateObject ())
				table [property.Name] = Decode (property.Value);
			return table;
		case JsonValueKind.Array:
			ArrayList list = new ArrayList ();
			foreach (JsonElement item in element.EnumerateArray ())
				list.Add (Decode (item));
			return list;
		case JsonValueKind.String:
			return element.GetString ();
		case JsonValueKind.Number:
			return element.GetDouble ();
		case JsonValueKind.True:
			return true;
		case JsonValueKind.False:
			return false;
		default:
			return null;
		}
	}
}
