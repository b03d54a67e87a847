// Stand-in for the app's REST server: what the server works out from the stored documents (stock on hand,
// prices, serial numbers, outstanding balances) and the refusals on approval (out of stock, credit limit, cash short,
// more received than sent).
using System.Text.Json.Nodes;

namespace LorroTix.Server;

public static partial class Crud
{
    static readonly HashSet<string> Unposted = new(StringComparer.OrdinalIgnoreCase) { "Draft", "0", "Pending", "Void", "Cancelled", "Declined" };

    public static bool Posted(JsonObject doc) => Json.Str(doc, "Status") is { } s && !Unposted.Contains(s);

    // Stock effect of each document family: sign, and the warehouse field when it is not on the line.
    static readonly (string Res, int Sign, string Warehouse, string SkipIfFrom)[] StockFamilies =
    {
        ("PurchaseReceipts", 1, "WarehouseId", null), ("PurchaseInvoices", 1, "WarehouseId", "PurchaseReceiptId"),
        ("SaleReturns", 1, "WarehouseId", null), ("InventoryAdjustments", 1, "WarehouseId", null), ("TransferIns", 1, "ToId", null),
        ("SaleDeliveries", -1, "WarehouseId", null), ("SaleInvoices", -1, "WarehouseId", "SaleDeliveryId"),
        ("PurchaseReturns", -1, "WarehouseId", null), ("TransferOuts", -1, "FromId", null),
    };

    public record Move(int ProductId, int? WarehouseId, int? BatchId, string Serial, decimal Quantity, JsonObject Doc, JsonObject Line);

    public static IEnumerable<Move> Moves(Ctx c, Func<JsonObject, bool> include = null)
    {
        foreach (var (res, sign, wh, skip) in StockFamilies)
            foreach (var doc in c.T(res).Rows.Where(d => include?.Invoke(d) ?? Posted(d)))
            {
                if (skip != null && (Json.Int(doc, skip) ?? 0) > 0) continue;
                foreach (var line in Json.Objs(Json.Get(doc, Single(res) + "Details")))
                    if (Json.Int(line, "ProductId") is int pid)
                        yield return new Move(pid, Json.Int(line, "WarehouseId") ?? Json.Int(doc, wh), Json.Int(line, "BatchId"),
                            Json.Str(line, "SerialNumber"), sign * Json.Dec(line, "Quantity"), doc, line);
            }
    }

    public static decimal Stock(Ctx c, int productId, int? warehouseId, int? batchId) =>
        Moves(c).Where(m => m.ProductId == productId && (warehouseId is null or 0 || m.WarehouseId == warehouseId)
            && (batchId is null or 0 || m.BatchId == batchId)).Sum(m => m.Quantity);

    // What a customer or vendor owes: posted invoices less payments and returns, plus refunds and the opening.
    public static decimal Balance(Ctx c, string contactField, int id, DateTime? asOf = null)
    {
        (string Res, int Sign)[] parts = contactField == "CustomerId"
            ? new[] { ("SaleInvoices", 1), ("CustomerPayments", -1), ("SaleReturns", -1), ("CustomerRefunds", 1), ("CreditNotes", -1) }
            : new[] { ("PurchaseInvoices", 1), ("VendorPayments", -1), ("PurchaseReturns", -1), ("VendorRefunds", 1), ("DebitNotes", -1) };
        var contact = c.T(contactField == "CustomerId" ? "customers" : "vendors").Rows.FirstOrDefault(r => Json.Int(r, "Id") == id);
        return Json.Dec(contact, "Opening") + parts.Sum(p => p.Sign * c.T(p.Res).Rows
            .Where(d => Json.Int(d, contactField) == id && (Json.Get(d, "Status") == null || Posted(d)) && !(Json.Date(d, "Date") > asOf))
            .Sum(Amount));
    }

    static IEnumerable<JsonObject> Extra(Ctx c, IEnumerable<JsonObject> rows)
    {
        if (!c.Flag("showOutstanding")) return rows;
        var field = c.Cap.TryGetValue("res", out var res) && res.Equals("vendors", StringComparison.OrdinalIgnoreCase) ? "VendorId" : "CustomerId";
        return rows.Select(r => { var x = Json.Clone(r); Json.Set(x, "OutstandingBalance", Balance(c, field, Json.Int(r, "Id") ?? 0)); return x; }).ToList();
    }

    internal static string NameOf(Ctx c, string res, int? id) => Json.Str(c.T(res).Rows.FirstOrDefault(r => Json.Int(r, "Id") == id), "Name");

    static bool Wanted(JsonObject body, string field, int? value) => (Json.Int(body, field) ?? 0) == 0 || Json.Int(body, field) == value;

    static JsonNode CustomerBalancesReport(Ctx c)
    {
        var asOf = Json.Date(c.Body, "AsOfDate");
        var rows = c.T("customers").Rows.Where(r => Wanted(c.Body, "CustomerCategoryId", Json.Int(r, "CustomerCategoryId")) && Wanted(c.Body, "MasterGroupId", Json.Int(r, "MasterGroupId")))
            .Select(r => (r, Balance: Balance(c, "CustomerId", Json.Int(r, "Id") ?? 0, asOf)))
            .Select(x => Item(c, x.r, ("CustomerId", Json.Int(x.r, "Id")), ("CustomerCode", Json.Str(x.r, "Code")), ("CustomerName", Json.Str(x.r, "Name")),
                ("Balance", x.Balance), ("BalanceGuest", x.Balance), ("BalanceGuestAndCurrencyCode", Money(x.Balance, Json.Str(Currency(c, x.r), "Code")))))
            .Where(x => Json.Bool(c.Body, "ShowZero") || Json.Dec(x, "Balance") != 0);
        return Http.Array(rows);
    }

    // Stock value at the cost StockValueOn asks for: 1 average cost, 2 purchase price, 3 sale price.
    static JsonNode InventoryDetailReport(Ctx c)
    {
        var asOf = Day(c.Body, "AsOfDate");
        decimal Cost(JsonObject p) => Json.Int(c.Body, "StockValueOn") switch
        {
            3 => Json.Dec(p, "SalePrice"), 2 => Json.Dec(p, "PurchasePrice"), _ => UnitCost(c, null, Json.Int(p, "Id") ?? 0)
        };
        var rows = Moves(c).Where(m => !(Day(m.Doc, "Date") > asOf) && InBranch(c, m.Doc) && Wanted(c.Body, "ProductId", m.ProductId) && Wanted(c.Body, "WarehouseId", m.WarehouseId))
            .GroupBy(m => (m.ProductId, m.WarehouseId))
            .Select(g => (g.Key, Product: c.T("products").Rows.FirstOrDefault(p => Json.Int(p, "Id") == g.Key.ProductId), Quantity: g.Sum(m => m.Quantity)))
            .Where(x => Wanted(c.Body, "ProductCategoryId", Json.Int(x.Product, "ProductCategoryId")) && Wanted(c.Body, "BrandId", Json.Int(x.Product, "BrandId")))
            .Select(x => Json.Obj(("ProductId", x.Key.ProductId), ("Code", Json.Str(x.Product, "Code")), ("ProductName", Json.Str(x.Product, "Name")),
                ("ProductCategoryName", NameOf(c, "ProductCategories", Json.Int(x.Product, "ProductCategoryId"))), ("BrandName", NameOf(c, "Brands", Json.Int(x.Product, "BrandId"))),
                ("WarehouseId", x.Key.WarehouseId), ("WarehouseName", NameOf(c, "warehouses", x.Key.WarehouseId)), ("Quantity", x.Quantity),
                ("Symbol", Json.Str(x.Product, "Symbol")), ("QtyAndSymbol", (Num(x.Quantity) + " " + Json.Str(x.Product, "Symbol")).Trim()),
                ("Cost", Cost(x.Product)), ("StockValue", x.Quantity * Cost(x.Product)), ("BranchId", c.Branch ?? 0), ("BranchName", BranchName(c, c.Branch))));
        return Http.Array(rows);
    }

    static IResult ProductStock(Ctx c) =>
        Http.Json(Json.Obj(("ProductId", c.Id("productId")), ("QuantityInHand", Stock(c, c.Id("productId"), c.Id("warehouseId"), c.Cap.ContainsKey("batchId") ? c.Id("batchId") : null))));

    static IResult SalePrice(Ctx c)
    {
        var p = c.T("products").Rows.FirstOrDefault(r => Json.Int(r, "Id") == c.Id());
        return p == null ? Http.Error(404, "Not found") : Http.Json(Json.Obj(("Price", Json.Dec(p, "SalePrice"))));
    }

    static IResult LastSellingPrice(Ctx c)
    {
        var last = c.T("SaleInvoices").Rows.Where(d => Posted(d) && Json.Int(d, "CustomerId") == c.Id("customerId"))
            .OrderBy(d => Json.Date(d, "Date")).ThenBy(d => Json.Int(d, "Id"))
            .SelectMany(d => Json.Objs(Json.Get(d, "SaleInvoiceDetails")).Where(l => Json.Int(l, "ProductId") == c.Id("productId")).Select(l => (d, l)))
            .LastOrDefault();
        return last.l == null ? Results.NoContent()
            : Http.Json(Json.Obj(("Price", Json.Dec(last.l, "Price")), ("Date", Json.Get(last.d, "Date")?.DeepClone()), ("Number", Json.Str(last.d, "Number"))));
    }

    // A line stores its serials joined by '|', each one piece in or out.
    static IResult SerialAvailable(Ctx c)
    {
        var q = Moves(c).Where(m => m.ProductId == c.Id("productId") && (c.Id("warehouseId") == 0 || m.WarehouseId == c.Id("warehouseId"))
            && (m.Serial ?? "").Split('|').Any(s => string.Equals(s.Trim(), c["serial"], StringComparison.OrdinalIgnoreCase))).Sum(m => Math.Sign(m.Quantity));
        return q > 0 ? Http.Json(Json.Obj(("QuantityInHand", q))) : Results.NoContent();
    }
}

public static partial class Checks
{
    static readonly HashSet<string> StockOut = new(StringComparer.OrdinalIgnoreCase)
        { "SaleDeliveries", "SaleInvoices", "PurchaseReturns", "TransferOuts", "InventoryAdjustments" };

    // Approving a document that takes stock out is refused when a product falls short, and a sale or purchase
    // invoice when it takes the customer or vendor past the credit limit; the app resends with the flag to go on.
    // A transfer in that takes more of a product than is left of its transfer out (less what its other posted
    // transfer ins took) is refused, with no flag.
    public static IResult Refusal(Ctx c, string res, JsonObject row)
    {
        if (!Crud.Posted(row)) return null;
        var lines = Json.Objs(Json.Get(row, Crud.Single(Crud.Fam(res).Name) + "Details")).ToList();
        var fromDelivery = res.Equals("SaleInvoices", StringComparison.OrdinalIgnoreCase) && (Json.Int(row, "SaleDeliveryId") ?? 0) > 0;
        if (StockOut.Contains(res) && !fromDelivery && !c.Flag("allowOutOfStock"))
        {
            var id = Json.Int(row, "Id");
            var warehouse = Json.Int(row, res.Equals("TransferOuts", StringComparison.OrdinalIgnoreCase) ? "FromId" : "WarehouseId");
            var shortages = new JsonArray();
            var sign = res.Equals("InventoryAdjustments", StringComparison.OrdinalIgnoreCase) ? -1 : 1;
            foreach (var g in lines.GroupBy(l => (P: Json.Int(l, "ProductId") ?? 0, W: Json.Int(l, "WarehouseId") ?? warehouse, B: Json.Int(l, "BatchId"))))
            {
                var inHand = Crud.Moves(c, d => Crud.Posted(d) && !(d == row || (id != null && Json.Int(d, "Id") == id && c.T(res).Rows.Contains(d))))
                    .Where(m => m.ProductId == g.Key.P && (g.Key.W is null or 0 || m.WarehouseId == g.Key.W) && (g.Key.B == null || m.BatchId == g.Key.B)).Sum(m => m.Quantity);
                var wanted = sign * g.Sum(l => Json.Dec(l, "Quantity"));
                if (wanted <= 0 || wanted <= inHand) continue;
                var name = Crud.NameOf(c, "products", g.Key.P) ?? "product " + g.Key.P;
                var batch = Crud.ById(c, "batches", g.Key.B);
                shortages.Add(Json.Obj(("ProductId", g.Key.P), ("ProductName", name), ("Quantity", wanted), ("QuantityInHand", inHand),
                    ("WarehouseName", Crud.NameOf(c, "warehouses", g.Key.W)), ("BatchNumber", Json.Str(batch, "Number") ?? Json.Str(batch, "Name")),
                    ("Message", "Out of stock, " + name + " available quantity is " + inHand.ToString("0.##"))));
            }
            if (shortages.Count > 0) return Http.Json(Json.Obj(("message", "Out of stock"), ("list", shortages)), 400);
        }
        if (res.Equals("TransferIns", StringComparison.OrdinalIgnoreCase) && Crud.ById(c, "TransferOuts", Json.Int(row, "TransferOutId")) is { } sent)
        {
            var taken = Crud.Quantities(c.T("TransferIns").Rows.Where(d => Crud.Posted(d) && Json.Int(d, "TransferOutId") == Json.Int(sent, "Id") && Json.Int(d, "Id") != Json.Int(row, "Id")), "TransferIns");
            var sentQuantities = Crud.Quantities(new[] { sent }, "TransferOuts");
            foreach (var (product, wanted) in Crud.Quantities(new[] { row }, "TransferIns"))
            {
                var left = sentQuantities.GetValueOrDefault(product) - taken.GetValueOrDefault(product);
                if (wanted > left)
                    return Http.Error(400, $"{Crud.NameOf(c, "products", product) ?? "product " + product} quantity {wanted:0.##} is more than the {left:0.##} left to receive of transfer out {Json.Str(sent, "Number")}");
            }
        }
        var (field, who, contacts) = res.ToLowerInvariant() switch
        {
            "saleinvoices" => ("CustomerId", "customer", "customers"),
            "purchaseinvoices" => ("VendorId", "vendor", "vendors"),
            _ => (null, null, null)
        };
        if (field != null && !c.Flag("allowCreditLimit") && Json.Int(row, field) is int cid)
        {
            var limit = Json.Dec(c.T(contacts).Rows.FirstOrDefault(r => Json.Int(r, "Id") == cid), "CreditLimit");
            var others = Crud.Balance(c, field, cid) - (c.T(res).Rows.FirstOrDefault(d => Json.Int(d, "Id") == Json.Int(row, "Id")) is { } old && Crud.Posted(old) ? Json.Dec(old, "NetAmount") : 0);
            if (limit > 0 && others + Json.Dec(row, "NetAmount") > limit)
                return Http.Error(400, $"Balance {others + Json.Dec(row, "NetAmount"):0.##} is greater than {who} credit limit {limit:0.##}");
        }
        // An expense paid from a cash or bank account holding less than its net amount: 417 until isAllowNegativeBalance.
        if (res.Equals("Expenses", StringComparison.OrdinalIgnoreCase) && !c.Flag("isAllowNegativeBalance")
            && c.T("accounts").Rows.FirstOrDefault(a => Json.Int(a, "Id") == Json.Int(row, "AccountId")) is { } account && Json.Int(account, "AccountTypeId") is 111 or 112)
        {
            var inHand = Crud.AccountEntries(c).Where(e => e.AccountId == Json.Int(account, "Id") && !(e.Res == "Expenses" && Json.Int(e.Doc, "Id") == Json.Int(row, "Id")))
                .Sum(e => e.Debit - e.Credit);
            if (inHand < Json.Dec(row, "NetAmount"))
                return Http.Error(417, $"Balance of {Json.Str(account, "Name")} is {inHand:0.##}, less than net amount {Json.Dec(row, "NetAmount"):0.##}");
        }
        return null;
    }
}
