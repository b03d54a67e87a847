// Stand-in for the app's REST server: the refusals a save or status change can meet (filled in Computed.cs).
using System.Text.Json.Nodes;

namespace LorroTix.Server;

public static partial class Checks
{
    public static IResult Refusal(Ctx c, string res, JsonObject row) => null;
}
