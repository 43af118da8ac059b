// Stand-in for MiniJSON's Json.Deserialize (the real MiniJSON is not available): parses with
// System.Text.Json the messages the SDK stand-in sends, flat objects of strings and booleans,
// into a Dictionary<string, object>.
using System.Collections.Generic;
using System.Text.Json;

namespace MiniJSON
{
    public static class Json
    {
        public static object Deserialize(string json)
        {
            Dictionary<string, object> table = new Dictionary<string, object>();
            using (JsonDocument document = JsonDocument.Parse(json))
            {
                foreach (JsonProperty property in document.RootElement.EnumerateObject())
                {
                    JsonElement value = property.Value;
                    table[property.Name] = value.ValueKind == JsonValueKind.String ? value.GetString() : (object)value.GetBoolean();
                }
            }
            return table;
        }
    }
}
