// Replacement for the SimpleJSON library (not served by NuGet): only what ModelEntry, Credentials
// and DataModule call. The parsing is handed to System.Text.Json.
using System.Linq;
using System.Text.Json;

namespace SimpleJSON
{
    public static class JSON
    {
        public static JSONNode Parse(string json)
        {
            using (JsonDocument doc = JsonDocument.Parse(json))
            {
                return new JSONNode(doc.RootElement.Clone());
            }
        }
    }

    public class JSONNode
    {
        private readonly JsonElement element;

        internal JSONNode(JsonElement element)
        {
            this.element = element;
        }

        // An index outside the array or a key that is missing gives null.
        public JSONNode this[int index]
        {
            get
            {
                if (element.ValueKind != JsonValueKind.Array || index < 0 || index >= element.GetArrayLength())
                    return null;
                return new JSONNode(element[index]);
            }
        }

        public JSONNode this[string key]
        {
            get
            {
                JsonElement value;
                if (element.ValueKind == JsonValueKind.Object && element.TryGetProperty(key, out value))
                    return new JSONNode(value);
                return null;
            }
        }

        public int Count
        {
            get
            {
                if (element.ValueKind == JsonValueKind.Array)
                    return element.GetArrayLength();
                if (element.ValueKind == JsonValueKind.Object)
                    return element.EnumerateObject().Count();
                return 0;
            }
        }

        // A string reads as its text, a number or a bool as its JSON text, null as null.
        public string Value
        {
            get
            {
                switch (element.ValueKind)
                {
                    case JsonValueKind.String:
                        return element.GetString();
                    case JsonValueKind.Null:
                        return null;
                    default:
                        return element.GetRawText();
                }
            }
        }

        public string ToJSON(int indent)
        {
            return JsonSerializer.Serialize(element, new JsonSerializerOptions { WriteIndented = indent > 0 });
        }

        public static implicit operator string(JSONNode node)
        {
            return node == null ? null : node.Value;
        }
    }
}
