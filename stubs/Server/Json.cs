// Stand-in for the app's REST server: helpers over JSON objects whose property names are read
// case-insensitively and written as the app's models spell them (PascalCase).
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace LorroTix.Server;

public static class Json
{
    public static readonly JsonNodeOptions Options = new() { PropertyNameCaseInsensitive = true };

    public static JsonNode Parse(string text)
    {
        try { return string.IsNullOrWhiteSpace(text) ? null : JsonNode.Parse(text, Options); }
        catch (JsonException) { return null; }
    }

    public static JsonObject Obj(params (string Name, JsonNode Value)[] props)
    {
        var o = new JsonObject(Options);
        foreach (var (n, v) in props) o[n] = v;
        return o;
    }

    public static JsonObject Clone(JsonObject o) => (JsonObject)Parse(o.ToJsonString());

    public static string Key(JsonObject o, string name) =>
        o.Select(p => p.Key).FirstOrDefault(k => string.Equals(k, name, StringComparison.OrdinalIgnoreCase));

    public static JsonNode Get(JsonObject o, string name)
    {
        var k = o == null ? null : Key(o, name);
        return k == null ? null : o[k];
    }

    public static void Set(JsonObject o, string name, JsonNode value)
    {
        var k = Key(o, name);
        if (k != null) o.Remove(k);
        o[k ?? name] = value;
    }

    public static string Str(JsonObject o, string name) => Text(Get(o, name));

    public static string Text(JsonNode n) => n is JsonValue v
        ? (v.GetValueKind() == JsonValueKind.String ? (v.TryGetValue<string>(out var s) ? s : v.ToJsonString().Trim('"')) : v.ToJsonString())
        : n?.ToJsonString();

    public static int? Int(JsonObject o, string name) =>
        int.TryParse(Str(o, name), NumberStyles.Any, CultureInfo.InvariantCulture, out var i) ? i : null;

    public static decimal Dec(JsonObject o, string name) => Dec(Get(o, name));

    public static decimal Dec(JsonNode n) =>
        decimal.TryParse(Text(n), NumberStyles.Any, CultureInfo.InvariantCulture, out var d) ? d : 0m;

    public static bool Bool(JsonObject o, string name) =>
        string.Equals(Str(o, name), "true", StringComparison.OrdinalIgnoreCase);

    public static DateTime? Date(JsonObject o, string name) => Date(Str(o, name));

    public static DateTime? Date(string s) =>
        DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.None, out var d) ? d
        : DateTime.TryParse(s, CultureInfo.CurrentCulture, DateTimeStyles.None, out d) ? d : null;

    public static IEnumerable<JsonObject> Objs(JsonNode n) =>
        n is JsonArray a ? a.OfType<JsonObject>() : Enumerable.Empty<JsonObject>();

    // A query value matches a stored value when both read the same as text, number or boolean.
    public static bool Same(JsonNode stored, string query)
    {
        var s = Text(stored);
        if (s == null) return false;
        if (string.Equals(s, query, StringComparison.OrdinalIgnoreCase)) return true;
        return decimal.TryParse(s, NumberStyles.Any, CultureInfo.InvariantCulture, out var a)
            && decimal.TryParse(query, NumberStyles.Any, CultureInfo.InvariantCulture, out var b) && a == b;
    }
}
