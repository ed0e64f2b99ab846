// Stand-in for SimpleJSON: JSON.Parse and JSONNode, handed on to System.Text.Json.
using System.Text.Json;

namespace SimpleJSON
{
    public class JSONNode
    {
        readonly JsonElement element;

        internal JSONNode(JsonElement element) { this.element = element; }

        // null for a missing key
        public JSONNode this[string aKey] =>
            element.ValueKind == JsonValueKind.Object && element.TryGetProperty(aKey, out JsonElement v) ? new JSONNode(v) : null;

        public static implicit operator string(JSONNode d) => d.element.ValueKind == JsonValueKind.String ? d.element.GetString() : d.ToString();

        public override string ToString() => element.GetRawText();
    }

    public static class JSON
    {
        public static JSONNode Parse(string aJSON) => new JSONNode(JsonSerializer.Deserialize<JsonElement>(aJSON));
    }
}
