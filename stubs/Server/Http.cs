// Stand-in for the app's REST server: how answers are written (JSON with the models' property names,
// plain-text errors that the app shows as they are).
using System.Text.Json.Nodes;

namespace LorroTix.Server;

public static class Http
{
    static readonly System.Text.Json.JsonSerializerOptions Write =
        new() { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

    public static IResult Json(JsonNode node, int status = 200) =>
        Results.Text(node?.ToJsonString(Write) ?? "null", "application/json", System.Text.Encoding.UTF8, status);

    public static IResult Error(int status, string message) =>
        Results.Text(message, "text/plain", System.Text.Encoding.UTF8, status);

    public static JsonArray Array(IEnumerable<JsonObject> rows) =>
        new(rows.Select(r => (JsonNode)Server.Json.Clone(r)).ToArray());

    public static IResult List(Store s, string company, string resource, Func<JsonObject, bool> keep)
    {
        lock (s.Gate) return Json(Array(s.For(company, resource).Rows.Where(keep)));
    }
}
