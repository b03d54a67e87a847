// Stand-in for the app's REST server: what the server works out from the stored documents.
using System.Text.Json.Nodes;

namespace LorroTix.Server;

public static partial class Crud
{
    static IEnumerable<JsonObject> Extra(Ctx c, IEnumerable<JsonObject> rows) => rows;
}
