// Stand-in for the MiniJSON string extensions: parses with Newtonsoft.Json into Hashtable (objects),
// ArrayList (arrays), string, double, bool and null; invalid JSON or a non-object gives null.
using System.Collections;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public static class MiniJsonExtensions
{
	public static Hashtable hashtableFromJson(this string json) {
		if (json == null) return null;
		try {
			using (JsonTextReader reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None })
				return Convert(JToken.ReadFrom(reader)) as Hashtable;
		} catch (JsonException) {
			return null;
		}
	}

	static object Convert(JToken t) {
		switch (t.Type) {
			case JTokenType.Object:
				Hashtable h = new Hashtable();
				foreach (JProperty p in ((JObject)t).Properties()) h[p.Name] = Convert(p.Value);
				return h;
			case JTokenType.Array: return new ArrayList(t.Select(Convert).ToList());
			case JTokenType.Integer:
			case JTokenType.Float: return t.Value<double>();
			default: return ((JValue)t).Value;
		}
	}
}
