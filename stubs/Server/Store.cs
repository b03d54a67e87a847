// Stand-in for the app's REST server: the in-memory store (users, tokens, companies, and one table of JSON
// objects per company and resource, with change and delete times, and the deleted rows, for the sync feeds).
using System.Text.Json.Nodes;

namespace LorroTix.Server;

public class User
{
    public string Email, Password, FullName, PhoneNumber, ReferralCode, ReferredBy;
    public Guid Id = Guid.NewGuid();
    public List<JsonObject> PointLogs = new();
}

public class Table
{
    public int[] Seq = { 1 };
    public List<JsonObject> Rows = new();
    public Dictionary<int, DateTime> Changed = new();
    public List<(int Id, DateTime At, JsonObject Row)> Deleted = new();
}

public class Store
{
    public readonly object Gate = new();
    public readonly Dictionary<string, User> Users = new(StringComparer.OrdinalIgnoreCase);
    public readonly Dictionary<string, User> Tokens = new();
    public readonly List<JsonObject> Companies = new();
    public int NextBranchId = 1;
    public readonly Dictionary<string, byte[]> Files = new();
    readonly Dictionary<string, Table> tables = new(StringComparer.OrdinalIgnoreCase);

    public Table For(string company, string resource)
    {
        var key = company + "/" + resource;
        if (!tables.TryGetValue(key, out var t)) tables[key] = t = new Table();
        // Customers and vendors are both contacts: one run of ids, so the Contacts list never repeats one.
        if (resource is "customers" or "vendors" && company != "") t.Seq = For(company, "contacts").Seq;
        return t;
    }

    public JsonObject Add(Table t, JsonObject row)
    {
        var id = t.Seq[0]++;
        Json.Set(row, "Id", id);
        t.Rows.Add(row);
        t.Changed[id] = DateTime.Now;
        return row;
    }

    public JsonObject Replace(Table t, int id, JsonObject row)
    {
        var i = t.Rows.FindIndex(r => Json.Int(r, "Id") == id);
        if (i < 0) return null;
        Json.Set(row, "Id", id);
        t.Rows[i] = row;
        t.Changed[id] = DateTime.Now;
        return row;
    }

    public bool Remove(Table t, int id)
    {
        var row = t.Rows.FirstOrDefault(r => Json.Int(r, "Id") == id);
        if (row == null) return false;
        t.Rows.Remove(row);
        t.Changed.Remove(id);
        t.Deleted.Add((id, DateTime.Now, row));
        return true;
    }
}
