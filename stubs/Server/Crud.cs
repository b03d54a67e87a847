// Stand-in for the app's REST server: the tenant routes. One route table, written from the app's Refit
// interfaces (src/Api/Interface, the piece routes where two stand) and the raw URLs its view models build,
// serves every CRUD family through the same generic handlers over the store.
using System.Globalization;
using System.Text.Json.Nodes;

namespace LorroTix.Server;

public record Family(string Name, bool Doc, bool Workflow);

public class Ctx
{
    public Store S;
    public HttpContext Http;
    public User Me;
    public JsonObject Company;
    public string Slug;
    public int? Branch;
    public JsonObject Body;
    public IFormCollection Form;
    public Dictionary<string, string> Cap = new(StringComparer.OrdinalIgnoreCase);
    public IQueryCollection Q => Http.Request.Query;
    public string this[string k] => Cap.TryGetValue(k, out var v) ? v : null;
    public int Id(string k = "id") => int.Parse(this[k]);
    public string QS(string k) => Q.TryGetValue(k, out var v) ? v.ToString() : null;
    public bool Flag(string k) => string.Equals(QS(k), "true", StringComparison.OrdinalIgnoreCase);
    public Table T(string res) => S.For(Slug, Crud.Res(res));
}

public static partial class Crud
{
    public static readonly HashSet<string> Platform = new(StringComparer.OrdinalIgnoreCase)
        { "auth", "companies", "countries", "currencies", "businesses", "userprofile", "mobile" };

    // Document families: rows carry the branch they were made in and lists show that branch only.
    // Workflow families also carry a status that the server sets (saved, approved, MarkAs...).
    public static readonly Family[] Families =
    {
        new("SaleQuotations", true, true), new("SaleOrders", true, true), new("SaleDeliveries", true, true),
        new("SaleInvoices", true, true), new("SaleReturns", true, true), new("CustomerPayments", true, true),
        new("CustomerRefunds", true, true), new("PurchaseOrders", true, true), new("PurchaseReceipts", true, true),
        new("PurchaseInvoices", true, true), new("PurchaseReturns", true, true), new("VendorPayments", true, true),
        new("VendorRefunds", true, true), new("Expenses", true, true), new("InventoryAdjustments", true, true),
        new("TransferOuts", true, true), new("TransferIns", true, true),
        new("CustomerSettlements", true, false), new("VendorSettlements", true, false), new("CreditNotes", true, false),
        new("DebitNotes", true, false), new("BankDeposits", true, false), new("FundsTransfer", true, false),
        new("JournalEntries", true, false), new("StocksMovement", true, false),
    };

    public static Family Fam(string res) =>
        Families.FirstOrDefault(f => f.Name.Equals(res, StringComparison.OrdinalIgnoreCase)) ?? new(res, false, false);

    // Store names: a family is one table whatever the case of its route (saleQuotations, SaleQuotations).
    public static string Res(string res) => res.ToLowerInvariant();

    // A document's name as the app names its Source and its *Details list: SaleDeliveries -> SaleDelivery.
    public static string Single(string res) =>
        res.EndsWith("ies") ? res[..^3] + "y" : res.EndsWith("s") ? res[..^1] : res;

    delegate IResult Run(Ctx c);

    // The routes, most specific first. {…id} segments are whole numbers; {res} is any family.
    static readonly (string Verb, string Pattern, Run Run)[] Routes =
    {
        ("GET", "Contacts", c => ListOrPage(c, Contacts(c))),
        ("GET", "Contacts/Default", c => ListOrPage(c, Contacts(c))),
        ("GET", "{res}/Default", c => ListOrPage(c, Rows(c, c["res"]))),
        ("GET", "entities/{res}", c => ListOrPage(c, Rows(c, c["res"]))),
        ("GET", "{res}/GetActive", c => ListOrPage(c, Rows(c, c["res"]).Where(Active))),
        ("GET", "taxes/In", c => ListOrPage(c, Rows(c, "taxes").Where(r => Json.Bool(r, "In")))),
        ("GET", "taxes/Out", c => ListOrPage(c, Rows(c, "taxes").Where(r => Json.Bool(r, "Out")))),
        ("GET", "salesPersons/GetSalesmans", c => ListOrPage(c, Rows(c, "salesPersons").Where(r => Json.Bool(r, "isSalesman")))),
        ("GET", "salesPersons/GetOrderBookers", c => ListOrPage(c, Rows(c, "salesPersons").Where(r => Json.Bool(r, "isOrderBooker")))),
        ("GET", "salesPersons/GetDeliveryPersons", c => ListOrPage(c, Rows(c, "salesPersons").Where(r => Json.Bool(r, "isDeliveryPerson")))),
        ("GET", "products/Unit", c => ListOrPage(c, c.S.For("", "units").Rows.Concat(Rows(c, "units")))),
        ("GET", "products/HSCode", c => ListOrPage(c, Rows(c, "hscodes"))),
        ("GET", "{res}/CustomFields", c => ListOrPage(c, Rows(c, "customFields"))),
        ("GET", "products/ForInventory/Default", c => ListOrPage(c, Rows(c, "products").Where(r => Json.Get(r, "TrackInventory") == null || Json.Bool(r, "TrackInventory")))),
        ("GET", "products/ForSale", c => ListOrPage(c, Rows(c, "products").Where(r => Json.Bool(r, "IsForSale")))),
        ("GET", "products/ForPurchase", c => ListOrPage(c, Rows(c, "products").Where(r => Json.Bool(r, "IsForPurchase")))),
        ("GET", "products/{id}/Variants", c => ListOrPage(c, Rows(c, "products").Where(r => Json.Int(r, "BaseProductId") == c.Id()))),
        ("GET", "batches/{productId}/BatchesByProductId", c => ListOrPage(c, Batches(c, c.Id("productId"), null))),
        ("GET", "batches/{productId}/DefaultAllBatchesByProductId", c => ListOrPage(c, Batches(c, c.Id("productId"), null))),
        ("GET", "batches/{warehouseId}/{productId}/ByProductWarehouse", c => ListOrPage(c, Batches(c, c.Id("productId"), c.Id("warehouseId")))),
        ("GET", "TransferIns/TransferOuts/Default", c => ListOrPage(c, Rows(c, "TransferOuts").Where(r => Json.Str(r, "Status") == "Approved"
            && MadeFrom(c, "TransferIns", "TransferOut", Json.Int(r, "Id")) is var received && Quantities(new[] { r }, "TransferOuts").Any(p => received.GetValueOrDefault(p.Key) < p.Value)))),
        ("GET", "products/{productId}/ProductStock/{warehouseId}/{batchId}", ProductStock),
        ("GET", "products/{productId}/ProductStock/{warehouseId}", ProductStock),
        ("GET", "products/{id}/SalePrice", SalePrice),
        ("GET", "products/{productId}/LastSellingPrice/{customerId}", LastSellingPrice),
        ("GET", "products/{productId}/IsSerialAvailable/{warehouseId}/{serial}", SerialAvailable),
        ("POST", "Reports/{name}", c => RunReport(c, c["name"], null)),
        ("POST", "Reports/{name}/{format}", c => RunReport(c, c["name"], c["format"])),
        ("GET", "Reports/AgedARColumnConfig/{agingType}", c => Http.Json(new JsonArray(Json.Obj(("ColumnNames", AgingColumns))))),
        ("GET", "Dashboard/{name}", Dashboard),
        ("GET", "Dashboard/{name}/{n}", Dashboard),
        ("GET", "{res}/{id}/Pdf", DocPdf),
        ("GET", "{res}/{id}/Pdf/{a}", DocPdf),
        ("GET", "{res}/{id}/Pdf/{a}/{b}", DocPdf),
        ("GET", "{res}/{id}/Pdf/{a}/{b}/{c}", DocPdf),
        ("GET", "{res}/{id}/Pdf/{a}/{b}/{c}/{d}", DocPdf),
        ("POST", "attachments/{source}/{sourceId}", Upload),
        ("GET", "attachments/doc/{id}", Download),
        ("DELETE", "attachments/{id}", c => c.S.Remove(c.T("attachments"), c.Id()) ? Results.NoContent() : Http.Error(404, "No such attachment")),
        ("GET", "{res}/GetProposedNumber", c => Results.Text(Propose(c, c["res"], c.QS("series")), "text/plain")),
        ("GET", "{res}/GetSeries", c => Http.Json(new JsonArray(Series(c, c["res"]).Select(x => (JsonNode)x).ToArray()))),
        ("GET", "{res}/Updated", c => Http.Json(Http.Array(Rows(c, c["res"]).Where(r => Since(c, c.T(c["res"]).Changed.GetValueOrDefault(Json.Int(r, "Id") ?? 0))).Concat(Gone(c))))),
        ("GET", "{res}/Deleted", c => Http.Json(new JsonArray(c.T(c["res"]).Deleted.Where(d => Since(c, d.At)).Select(d => (JsonNode)Json.Obj(("Id", d.Id))).ToArray()))),
        ("POST", "{res}/SaveAndApprove", c => Save(c, c["res"], null, "Approved")),
        ("PUT", "{res}/Revise", c => Save(c, c["res"], Json.Int(c.Body, "Id") ?? 0, null)),
        ("PUT", "{res}/{id}/UpdateAndApprove", c => Save(c, c["res"], c.Id(), "Approved")),
        ("PATCH", "{res}/{id}/{action}", MarkAs),
        ("POST", "{res}/{id}/{target}", Convert),
        ("GET", "{res}/{id}", c => Find(c, c["res"], c.Id()) is { } r ? Http.Json(Shown(c, c["res"], r)) : Http.Error(404, "Not found")),
        ("PUT", "{res}/{id}", c => Save(c, c["res"], c.Id(), null)),
        ("DELETE", "{res}/{id}", c => Named(c) ? Http.Error(409, "Unable to delete, data is in use.")
            : Find(c, c["res"], c.Id()) != null && c.S.Remove(c.T(c["res"]), c.Id()) ? Results.NoContent() : Http.Error(404, "Not found")),
        ("GET", "{res}", c => ListOrPage(c, Rows(c, c["res"]))),
        ("POST", "{res}", c => Save(c, c["res"], null, null)),
    };

    public static async Task<IResult> Dispatch(Store s, HttpContext http, User me, string slug, string rest)
    {
        var segs = rest.Split('/', StringSplitOptions.RemoveEmptyEntries);
        var c = new Ctx { S = s, Http = http, Me = me, Slug = slug };
        if (segs.Length > 0 && int.TryParse(segs[0], out var b)) { c.Branch = b; segs = segs[1..]; }
        var req = http.Request;
        if (req.HasFormContentType) c.Form = await req.ReadFormAsync();
        else if (req.ContentLength > 0 || req.Headers.TransferEncoding.Count > 0)
        {
            var text = await new StreamReader(req.Body).ReadToEndAsync();
            c.Body = Json.Parse(text) as JsonObject;
            if (c.Body == null && !string.IsNullOrWhiteSpace(text)) return Http.Error(400, "The body is not a JSON object");
        }
        c.Body ??= new JsonObject(Json.Options);
        lock (s.Gate)
        {
            // Two view models fetch attachments from /api/mobile/attachments/doc/{id}: look in the user's companies.
            var mine = s.Companies.Where(x => Json.Str(x, "OwnerId") == me.Id.ToString()).ToList();
            c.Company = slug.Equals("mobile", StringComparison.OrdinalIgnoreCase)
                ? mine.FirstOrDefault(x => s.For(Json.Str(x, "Slug"), "attachments").Rows.Any(r => segs.Length == 3 && Json.Str(r, "Id") == segs[2]))
                : mine.FirstOrDefault(x => Json.Str(x, "Slug") == slug);
            if (c.Company == null) return Http.Error(403, "You have no access to company " + slug);
            c.Slug = Json.Str(c.Company, "Slug");
            if (c.Branch != null && !Json.Objs(Json.Get(c.Company, "Branches")).Any(x => Json.Int(x, "Id") == c.Branch))
                return Http.Error(403, "You have no access to branch " + c.Branch);
            foreach (var (verb, pattern, run) in Routes)
            {
                if (!verb.Equals(req.Method, StringComparison.OrdinalIgnoreCase) || !Match(pattern, segs, c.Cap)) continue;
                var result = run(c);
                if (result != null) return result;
            }
            return Http.Error(404, "No route " + req.Method + " " + rest);
        }
    }

    static bool Match(string pattern, string[] segs, Dictionary<string, string> cap)
    {
        var p = pattern.Split('/');
        cap.Clear();
        if (p.Length != segs.Length) return false;
        for (int i = 0; i < p.Length; i++)
        {
            if (p[i].StartsWith('{'))
            {
                var name = p[i][1..^1];
                if (name.EndsWith("id", StringComparison.OrdinalIgnoreCase) && !int.TryParse(segs[i], out _)) return false;
                if (name == "res" && (Platform.Contains(segs[i]) || int.TryParse(segs[i], out _))) return false;
                cap[name] = segs[i];
            }
            else if (!p[i].Equals(segs[i], StringComparison.OrdinalIgnoreCase)) return false;
        }
        return true;
    }

    public static IEnumerable<JsonObject> Rows(Ctx c, string res)
    {
        var f = Fam(res);
        var rows = c.T(res).Rows;
        return f.Doc && c.Branch != null ? rows.Where(r => Json.Int(r, "BranchId") == c.Branch) : rows;
    }

    static JsonObject Find(Ctx c, string res, int id) => Rows(c, res).FirstOrDefault(r => Json.Int(r, "Id") == id);

    // A customer or vendor (also as an expense's or a journal line's ContactId), product, bank account (by its ledger
    // AccountId) or tax (in a line's Taxes or a product's SaleTaxes and PurchaseTaxes) that a stored document (or a line
    // of one) names is in use: it is not deleted.
    static bool Named(Ctx c) => (Res(c["res"]) switch { "customers" => "CustomerId", "vendors" => "VendorId", "products" => "ProductId", "bankaccounts" => "AccountId", "taxes" => "TaxId", _ => null }) is { } field
        && (field == "AccountId" ? Json.Int(Find(c, "BankAccounts", c.Id()), field) : c.Id()) is int id
        && Families.SelectMany(f => c.T(f.Name).Rows.SelectMany(d => Json.Objs(Json.Get(d, Single(f.Name) + "Details")).Prepend(d))).SelectMany(r => Json.Objs(Json.Get(r, "Taxes")).Prepend(r))
            .Concat(field == "TaxId" ? c.T("products").Rows.SelectMany(p => Json.Objs(Json.Get(p, "SaleTaxes")).Concat(Json.Objs(Json.Get(p, "PurchaseTaxes")))) : new JsonObject[0])
            .Any(r => Json.Int(r, field) == id || field is "CustomerId" or "VendorId" && Json.Int(r, "ContactId") == id);

    static bool Active(JsonObject r) =>
        (Json.Get(r, "IsActive") ?? Json.Get(r, "Active")) is not { } n || Json.Text(n) == "true";

    static IEnumerable<JsonObject> Contacts(Ctx c) => Rows(c, "customers").Concat(Rows(c, "vendors"));

    static IEnumerable<JsonObject> Batches(Ctx c, int productId, int? warehouseId) =>
        Rows(c, "batches").Where(r => Json.Int(r, "ProductId") == productId && (warehouseId == null || Json.Get(r, "WarehouseId") == null || Json.Int(r, "WarehouseId") == warehouseId));

    // The app pulls products by products/Updated alone (no Deleted): a deleted product is answered there from its
    // deletion on, inactive and updated then, so that the phone stops offering it.
    static IEnumerable<JsonObject> Gone(Ctx c) => Res(c["res"]) != "products" ? Enumerable.Empty<JsonObject>()
        : c.T("products").Deleted.Where(d => Since(c, d.At)).Select(d =>
        {
            var row = Json.Clone(d.Row);
            Json.Set(row, "IsActive", false);
            Json.Set(row, "UpdatedOn", d.At);
            return row;
        });

    static bool Since(Ctx c, DateTime at) => Json.Date(c.QS("start")) is not { } start || at >= start;

    // Query keys that steer paging or the server's checks; any other key filters rows that have that property.
    static readonly HashSet<string> Steering = new(StringComparer.OrdinalIgnoreCase)
        { "page", "size", "orderBy", "ascending", "filter", "start", "showOutstanding", "allowOutOfStock", "allowCreditLimit",
          "isAllowNegativeBalance", "company", "branchId", "series", "templateId", "includeHomeCurrency" };

    public static IEnumerable<JsonObject> Filtered(IEnumerable<JsonObject> rows, IQueryCollection q)
    {
        foreach (var (key, value) in q)
        {
            var v = value.ToString();
            if (Steering.Contains(key) || string.IsNullOrEmpty(v)) continue;
            var names = key.StartsWith("is", StringComparison.OrdinalIgnoreCase) ? new[] { key, key[2..] } : new[] { key };
            rows = rows.Where(r => names.Select(n => Json.Get(r, n)).FirstOrDefault(n => n != null) is not { } n || Json.Same(n, v)).ToList();
        }
        return rows;
    }

    public static List<JsonObject> Page(IEnumerable<JsonObject> rows, IQueryCollection q, out int count)
    {
        var text = q["filter"].ToString();
        if (!string.IsNullOrEmpty(text))
            rows = rows.Where(r => r.Any(p => p.Value is JsonValue v && Json.Text(v)?.Contains(text, StringComparison.OrdinalIgnoreCase) == true));
        var list = rows.ToList();
        var orderBy = q["orderBy"].ToString();
        if (!string.IsNullOrEmpty(orderBy))
        {
            list.Sort((a, b) => Compare(Json.Get(a, orderBy), Json.Get(b, orderBy)));
            if (!string.Equals(q["ascending"], "true", StringComparison.OrdinalIgnoreCase)) list.Reverse();
        }
        count = list.Count;
        var page = int.TryParse(q["page"], out var p) && p > 0 ? p : 1;
        return int.TryParse(q["size"], out var size) && size > 0 ? list.Skip((page - 1) * size).Take(size).ToList() : list;
    }

    static int Compare(JsonNode a, JsonNode b)
    {
        string x = Json.Text(a), y = Json.Text(b);
        return decimal.TryParse(x, out var m) && decimal.TryParse(y, out var n) ? m.CompareTo(n) : string.Compare(x, y, StringComparison.OrdinalIgnoreCase);
    }

    // Paginated lists answer one envelope { ModelList, RecordCount }; plain lists answer a JSON array.
    public static IResult ListOrPage(Ctx c, IEnumerable<JsonObject> rows) =>
        ListOrPage(c.Q, Filtered(Extra(c, rows).Select(r => c["res"] is { } res ? Answered(c, res, r) : r), c.Q));

    public static IResult ListOrPage(Store s, string company, string res, IQueryCollection q, Func<JsonObject, bool> keep)
    {
        lock (s.Gate) return ListOrPage(q, Filtered(s.For(company, res).Rows.Where(keep), q));
    }

    static IResult ListOrPage(IQueryCollection q, IEnumerable<JsonObject> rows)
    {
        var page = Page(rows, q, out var count);
        return q.ContainsKey("page")
            ? Http.Json(Json.Obj(("ModelList", Http.Array(page)), ("RecordCount", count)))
            : Http.Json(Http.Array(page));
    }

    public static string Propose(Ctx c, string res, string series)
    {
        series = string.IsNullOrEmpty(series) ? Series(c, res).First() : series;
        var field = Fam(res).Doc ? "Number" : "Code";
        var used = c.T(res).Rows.Select(r => Json.Str(r, field) ?? "")
            .Where(n => n.StartsWith(series + "-")).Select(n => int.TryParse(n[(series.Length + 1)..], out var i) ? i : 0);
        return series + "-" + (used.DefaultIfEmpty(0).Max() + 1).ToString("D5");
    }

    // The default series is the family's initials (SaleInvoices -> SI), then every series the rows use.
    public static List<string> Series(Ctx c, string res)
    {
        var initials = new string(res.Where((ch, i) => i == 0 || char.IsUpper(ch)).ToArray()).ToUpperInvariant();
        return new[] { initials }.Concat(c.T(res).Rows.Select(r => Json.Str(r, "Series")).Where(x => !string.IsNullOrEmpty(x))).Distinct().ToList();
    }

    // A plain save stores the status its family's form reads as saved and still editable: 0 (Saved / Draft) for
    // purchase invoices and customer refunds, whose forms take anything above it as posted; Pending for the others.
    static readonly HashSet<string> SavedAsDraft = new(StringComparer.OrdinalIgnoreCase) { "PurchaseInvoices", "CustomerRefunds" };

    // Add (id null), update, revise (status null keeps the stored one) and the approving saves.
    static IResult Save(Ctx c, string res, int? id, string status)
    {
        var f = Fam(res);
        var t = c.T(res);
        var row = Json.Clone(c.Body);
        JsonObject old = null;
        if (id != null && (old = Find(c, res, id.Value)) == null) return Http.Error(404, "Not found");
        if (f.Doc) Json.Set(row, "BranchId", c.Branch ?? Json.Int(old ?? row, "BranchId"));
        // A saved document keeps the link to the one it was made from where the app's model has no such field
        // (a purchase invoice's PurchaseOrderId).
        if (f.Doc && old != null)
            foreach (var link in Families.Select(x => Single(x.Name) + "Id"))
                if (Json.Get(row, link) == null && Json.Get(old, link) is { } from) Json.Set(row, link, from.DeepClone());
        var field = f.Doc ? "Number" : "Code";
        if (string.IsNullOrEmpty(Json.Str(row, field)) && (f.Doc || Json.Key(row, "Code") != null))
            Json.Set(row, field, Json.Str(old, field) ?? Propose(c, res, Json.Str(row, "Series")));
        if (f.Workflow)
        {
            Json.Set(row, "Status", status ?? (old == null || c.Http.Request.Path.Value.EndsWith("/Revise") == false
                ? SavedAsDraft.Contains(res) ? 0 : "Pending" : Json.Get(old, "Status")?.DeepClone()));
            if (Checks.Refusal(c, res, row) is { } refused) return refused;
        }
        Json.Set(row, "UpdatedOn", DateTime.Now);
        Json.Set(row, "CreatedOn", old == null ? DateTime.Now : Json.Get(old, "CreatedOn")?.DeepClone());
        if (old == null) c.S.Add(t, row);
        else c.S.Replace(t, id.Value, row);
        Masters(c, res, row, old == null);
        // Attachments uploaded before the document's first save (SourceId 0) and listed in the body become its own.
        if (f.Doc)
            foreach (var listed in Json.Objs(Json.Get(row, "Attachments")))
                if (ById(c, "attachments", Json.Int(listed, "Id")) is { } attachment)
                {
                    Json.Set(attachment, "Source", Single(f.Name));
                    Json.Set(attachment, "SourceId", Json.Int(row, "Id"));
                }
        if (f.Workflow) Progress(c);
        // An account saved with its bank details (the bank account form) is listed by them in BankAccounts.
        if (res.Equals("accounts", StringComparison.OrdinalIgnoreCase) && Json.Get(row, "BankAccount") is JsonObject bank)
        {
            var banks = c.T("BankAccounts");
            var copy = Json.Clone(bank);
            Json.Set(copy, "AccountId", Json.Int(row, "Id"));
            if (c.S.Replace(banks, Json.Int(bank, "Id") ?? 0, copy) == null) c.S.Add(banks, copy);
            Json.Set(bank, "Id", Json.Int(copy, "Id"));
            Json.Set(bank, "AccountId", Json.Int(row, "Id"));
        }
        return Http.Json(Shown(c, res, row), old == null ? 201 : 200);
    }

    static IResult MarkAs(Ctx c)
    {
        var action = c["action"];
        if (!action.StartsWith("MarkAs", StringComparison.OrdinalIgnoreCase)) return null;
        if (Find(c, c["res"], c.Id()) is not { } row) return Http.Error(404, "Not found");
        if (action.Equals("MarkAsDefault", StringComparison.OrdinalIgnoreCase))
        {
            // One default a table (warehouses): the marked row becomes it, the others stop being it.
            foreach (var other in c.T(c["res"]).Rows) Json.Set(other, "IsDefault", Json.Int(other, "Id") == c.Id());
            return Http.Json(Shown(c, c["res"], row));
        }
        var next = Json.Clone(row);
        Json.Set(next, "Status", action[6..]);
        // The stock and credit-limit refusals stand in the way of a move into a posted status only.
        if (!Posted(row) && Checks.Refusal(c, c["res"], next) is { } refused) return refused;
        c.S.Replace(c.T(c["res"]), c.Id(), next);
        Progress(c);
        return Http.Json(Shown(c, c["res"], next));
    }

    // POST {res}/{id}/{Target}: a new draft of the target document, made from the source and stored.
    static IResult Convert(Ctx c)
    {
        var target = Families.FirstOrDefault(f => Single(f.Name).Equals(c["target"], StringComparison.OrdinalIgnoreCase));
        if (target == null) return null;
        if (Find(c, c["res"], c.Id()) is not { } src) return Http.Error(404, "Not found");
        var from = Single(Fam(c["res"]).Name);
        var to = Single(target.Name);
        var draft = Json.Clone(src);
        foreach (var k in new[] { "Id", "Number", "Status", "Attachments", "Series", "CreatedOn", "UpdatedOn" })
            if (Json.Key(draft, k) is { } key) draft.Remove(key);
        if (Json.Key(draft, from + "Details") is { } details)
        {
            var lines = draft[details];
            draft.Remove(details);
            foreach (var line in Json.Objs(lines))
                foreach (var k in new[] { "Id", from + "Id" })
                    if (Json.Key(line, k) is { } key) line.Remove(key);
            draft[to + "Details"] = lines;
        }
        // A delivery, receipt or invoice made from a partly moved order, an invoice or bill made from a delivery or
        // receipt partly invoiced, and a return made from an invoice or bill partly returned (by its approved invoices
        // or returns), takes what is left of each line (a line all moved drops out), its amounts in step.
        var moved = OrderFamilies.FirstOrDefault(o => o.Order == Fam(c["res"]).Name) is { Order: not null } order
            ? Made(c, order.Order, order.Goods, order.Invoices, c.Id()).Moved
            : to.EndsWith("Return") || from is "SaleDelivery" or "PurchaseReceipt" ? MadeFrom(c, target.Name, from, c.Id())
            : new Dictionary<int, decimal>();
        if (moved.Values.Any(q => q > 0) && Json.Get(draft, to + "Details") is JsonArray left)
        {
            HandOut(Json.Objs(left), moved, line => left.Remove(line), true);
            // Nothing left: an error the app shows as its toast, and nothing stored.
            if (left.Count == 0) return Http.Error(400, "Nothing is left on this " + (to.EndsWith("Return") ? "invoice to return." : from == "SaleDelivery" ? "delivery to invoice." : from == "PurchaseReceipt" ? "receipt to invoice." : target.Name == "SaleDeliveries" ? "order to deliver." : target.Name == "PurchaseReceipts" ? "order to receive." : "order to invoice."));
            Totals(draft, Json.Objs(left).ToList());
        }
        Price(c, target.Name, draft);
        // A delivery or receipt carries its warehouse, an invoice's or bill's line its own (its line page reads the
        // stock there), as their forms set them: the source line's or source's, else the default warehouse, else 0.
        var warehouse = Json.Int(src, "WarehouseId") is > 0 and var w ? w : Json.Int(c.T("warehouses").Rows.FirstOrDefault(r => Json.Bool(r, "IsDefault")), "Id") ?? 0;
        if (target.Name is "SaleDeliveries" or "PurchaseReceipts") Json.Set(draft, "WarehouseId", warehouse);
        if (target.Name.EndsWith("Invoices"))
            foreach (var line in Json.Objs(Json.Get(draft, to + "Details")).Where(l => !(Json.Int(l, "WarehouseId") > 0)))
                Json.Set(line, "WarehouseId", warehouse);
        Json.Set(draft, from + "Id", c.Id());
        Json.Set(draft, from + "Number", Json.Str(src, "Number"));
        Json.Set(draft, "Number", Propose(c, target.Name, null));
        // The draft status by number: every app status enum has it at 0, under the name Draft or (purchase invoices) Saved.
        Json.Set(draft, "Status", 0);
        Json.Set(draft, "BranchId", c.Branch ?? Json.Int(src, "BranchId"));
        Json.Set(draft, "CreatedOn", DateTime.Now);
        // The dates the target's form sets on a new one: an invoice is due its customer's or vendor's credit days
        // after its date, an order is delivered on its date.
        if (target.Name.EndsWith("Invoices") && DateTimeOffset.TryParse(Json.Str(draft, "Date"), CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal, out var date))
            Json.Set(draft, "DueDate", date.AddDays(Json.Int(ById(c, "customers", Json.Int(draft, "CustomerId")) ?? ById(c, "vendors", Json.Int(draft, "VendorId")), "CreditLimitDays") ?? 0));
        if (target.Name == "SaleOrders") Json.Set(draft, "DeliveryDate", Json.Get(draft, "Date")?.DeepClone());
        c.S.Add(c.T(target.Name), draft);
        return Http.Json(Shown(c, target.Name, draft), 201);
    }

    // A row as answered: documents carry their attachments, a sale invoice the delivery it was made from;
    // computed additions come from Extra and Answered.
    static JsonObject Shown(Ctx c, string res, JsonObject row)
    {
        var r = Answered(c, res, Json.Clone(row));
        if (Fam(res).Doc)
            Json.Set(r, "Attachments", Http.Array(c.T("attachments").Rows.Where(a =>
                string.Equals(Json.Str(a, "Source"), Single(Fam(res).Name), StringComparison.OrdinalIgnoreCase) && Json.Int(a, "SourceId") == Json.Int(row, "Id"))));
        if (Fam(res).Name == "SaleInvoices")
            Json.Set(r, "SaleDeliveries", Http.Array(c.T("SaleDeliveries").Rows.Where(d => Json.Int(d, "Id") == Json.Int(row, "SaleDeliveryId"))
                .Select(d => { var x = Json.Clone(d); Json.Set(x, "SaleInvoiceId", Json.Int(row, "Id")); return x; })));
        return r;
    }

    static IResult Upload(Ctx c)
    {
        if (c.Form == null || c.Form.Files.Count == 0) return Http.Error(400, "No files");
        var saved = new List<JsonObject>();
        foreach (var file in c.Form.Files)
        {
            using var ms = new MemoryStream();
            file.CopyTo(ms);
            var name = Path.GetFileName(file.FileName ?? file.Name);
            var row = c.S.Add(c.T("attachments"), Json.Obj(("Name", name), ("Source", c["source"]),
                ("SourceId", c.Id("sourceId")), ("ContentType", file.ContentType), ("Size", ms.Length)));
            Json.Set(row, "Path", "attachments/" + Json.Int(row, "Id") + "/" + name);
            c.S.Files[c.Slug + "/" + Json.Int(row, "Id")] = ms.ToArray();
            saved.Add(row);
        }
        return Http.Json(Http.Array(saved), 201);
    }

    static IResult Download(Ctx c)
    {
        var row = c.T("attachments").Rows.FirstOrDefault(r => Json.Int(r, "Id") == c.Id());
        return row == null || !c.S.Files.TryGetValue(c.Slug + "/" + c.Id(), out var bytes)
            ? Http.Error(404, "No such attachment")
            : Results.File(bytes, Json.Str(row, "ContentType") ?? "application/octet-stream", Json.Str(row, "Name"));
    }

    // A customer, vendor or product is added active (the app's forms never set IsActive), and a product's
    // tax rows are stored with their own Id and the product's Id, as the app's local tables key them.
    static void Masters(Ctx c, string res, JsonObject row, bool added)
    {
        if (added && Res(res) is "customers" or "vendors" or "products") Json.Set(row, "IsActive", true);
        if (Res(res) != "products") return;
        foreach (var tax in Json.Objs(Json.Get(row, "SaleTaxes")).Concat(Json.Objs(Json.Get(row, "PurchaseTaxes"))))
        {
            if ((Json.Int(tax, "Id") ?? 0) == 0) Json.Set(tax, "Id", c.T("productTaxes").Seq[0]++);
            Json.Set(tax, "ProductId", Json.Int(row, "Id"));
        }
    }

    // The app's AccountClasses as Refit puts them in the query (by name); accounts hold the number.
    static readonly Dictionary<string, string> AccountClassNumbers = new(StringComparer.OrdinalIgnoreCase)
        { ["Assets"] = "1", ["Liabilities"] = "2", ["Equity"] = "3", ["Revenue"] = "4", ["Expenses"] = "5" };

    // /Api/Common/Account/{action}?company=&branchId=&…: the chart of accounts of a company.
    public static async Task<IResult> Account(Store s, HttpContext http, User me, string action)
    {
        if (AccountClassNumbers.TryGetValue(http.Request.Query["accountClass"].ToString(), out var number))
            http.Request.QueryString = QueryString.Create(http.Request.Query.Select(p =>
                new KeyValuePair<string, string>(p.Key, p.Key.Equals("accountClass", StringComparison.OrdinalIgnoreCase) ? number : p.Value.ToString())));
        var q = http.Request.Query;
        var rest = (q["branchId"].ToString() is { Length: > 0 } b ? b + "/" : "") + "accounts";
        var verb = http.Request.Method;
        switch (action.ToLowerInvariant())
        {
            case "getaccountbyid": rest += "/" + q["id"]; break;
            case "addaccount": break;
            case "editcustomer":
                http.Request.EnableBuffering();
                var body = Json.Parse(await new StreamReader(http.Request.Body).ReadToEndAsync()) as JsonObject;
                http.Request.Body.Position = 0;
                rest += "/" + Json.Int(body, "Id"); verb = "PUT"; break;
            case "updated": case "deleted": rest += "/" + action; break;
        }
        http.Request.Method = verb;
        var type = action.ToLowerInvariant() switch { "getcashaccounts" => 111, "getbankaccounts" => 112, _ => 0 };
        if (type == 0 || verb != "GET") return await Dispatch(s, http, me, q["company"], rest);
        lock (s.Gate)
        {
            var c = s.Companies.FirstOrDefault(x => Json.Str(x, "Slug") == q["company"] && Json.Str(x, "OwnerId") == me.Id.ToString());
            if (c == null) return Http.Error(403, "You have no access to company " + q["company"]);
            var branch = int.TryParse(q["branchId"], out var br) ? br : 0;
            return Http.Json(Http.Array(Page(s.For(q["company"], "accounts").Rows.Where(r => Json.Int(r, "AccountTypeId") == type &&
                (Json.Get(r, "BranchIds") is not JsonArray ids || ids.Count == 0 || ids.Any(i => Json.Text(i) == branch.ToString()))), q, out _)));
        }
    }
}
