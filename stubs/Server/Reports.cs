// Stand-in for the app's REST server: the reports of POST ~cb/Reports/{Name} (and {Name}/Pdf, {Name}/Excel),
// worked out from the stored documents. Bodies are the app's report parameter classes, rows its report item
// classes (src/Models/Reports). Invoices are settled first in, first out by the customer's payments, returns
// and credit notes in date order (the app sends no allocations); refunds take back unsettled credit.
using System.Globalization;
using System.Text;
using System.Text.Json.Nodes;

namespace LorroTix.Server;

public static partial class Crud
{
    // Report name, what it computes, and the columns its PDF and CSV show.
    static readonly (string Name, Func<Ctx, JsonNode> Run, string Columns)[] ReportTable =
    {
        ("CustomerLedgerReport", c => Ledger(c, new[] { ("CustomerId", Json.Int(c.Body, "CustomerId") ?? 0) }, false), "Date,Narration,DetailedNarration,Reference,Debit,Credit,Balance"),
        ("VendorLedgerReport", c => Ledger(c, new[] { ("VendorId", Json.Int(c.Body, "VendorId") ?? 0) }, true), "Date,Narration,DetailedNarration,Reference,Debit,Credit,Balance"),
        ("ConsolidatedLedgerReport", c => Ledger(c, new[] { ("CustomerId", Json.Int(c.Body, "CustomerId") ?? 0), ("VendorId", Json.Int(c.Body, "VendorId") ?? 0) }, false), "Date,Narration,Source,Debit,Credit,Balance"),
        ("AccountLedgerReport", AccountLedger, "Date,Narration,ContactName,Reference,Debit,Credit,Balance"),
        ("ProductLedgerReport", ProductLedger, "Date,Narration,ContactName,WarehouseName,BatchName,SerialNumber,QuantityAndSymbol,Balance"),
        ("CustomerInvoiceReport", c => Invoices(c, false), "Number,Date,DueDate,CustomerName,Reference,Status,NetAmount,PaidAmount,Balance,LastPaidDate"),
        ("DueInvoiceReport", c => Invoices(c, true), "Number,Date,DueDate,PassedDays,CustomerName,Reference,NetAmount,PaidAmount,Balance"),
        ("CustomerDeliveryReport", Deliveries, "SaleDeliveryNumber,Date,CustomerName,WarehouseName,ProductCode,ProductName,QuantityWithSymbol,BatchNumber,Status"),
        ("CustomerPaymentReport", Payments, "PaymentDate,CustomerName,Reference,Status,TotalAmount,PaymentAllocatedAmount,SourceNumber,SourceDate,AllocatedAmount"),
        ("CustomerRefundReport", Refunds, "RefundDate,Reference,CustomerName,PaymentMethod,SourceNumber,Status,TotalAmount,AllocatedAmount,RefundAllocatedAmount"),
        ("CustomerBalancesReport", CustomerBalancesReport, "CustomerCode,CustomerName,Balance"),
        ("AgedAccountReceivableReport", Aged, "CustomerName,TotalAmount,Column0,Column1,Column2,Column3,Column4"),
        ("ExpenseDetailReport", ExpenseDetail, "Date,ExpenseNumber,AccountName,ExpenseAccountName,ContactName,Description,Status,GrossAmount,TaxWithAbbreviation,NetAmount"),
        ("InventoryDetailReport", InventoryDetailReport, "Code,ProductName,ProductCategoryName,BrandName,WarehouseName,QtyAndSymbol"),
        ("InventoryDetailWithValueReport", InventoryDetailReport, "Code,ProductName,ProductCategoryName,BrandName,WarehouseName,QtyAndSymbol,Cost,StockValue"),
        ("CustomerOrderReport", Orders, "Number,Date,DeliveryDate,CustomerName,Reference,Status,NetAmount"),
        ("CustomerReturnReport", Returns, "Number,Date,CustomerName,Reference,Description,Status,NetAmount"),
        ("ProductWiseProfitReport", ProductProfit, "ProductName,Revenue,Cost,Percentage"),
        ("ProfitAndLossReport", ProfitAndLoss, "Section,AccountCode,Account,Total"),
    };

    // Names the app posts for a PDF that differ from the report's route.
    static readonly Dictionary<string, string> ReportAliases = new(StringComparer.OrdinalIgnoreCase)
        { ["ProfitOrLossReport"] = "ProfitAndLossReport", ["SaleOrderReport"] = "CustomerOrderReport", ["SaleReturnReport"] = "CustomerReturnReport" };

    static IResult RunReport(Ctx c, string name, string format)
    {
        var r = ReportTable.FirstOrDefault(x => x.Name.Equals(ReportAliases.GetValueOrDefault(name, name), StringComparison.OrdinalIgnoreCase));
        if (r.Name == null) return null;
        var result = r.Run(c);
        if (format == null) return Http.Json(result);
        var rows = result is JsonArray a ? a.OfType<JsonObject>().ToList() : ProfitRows(result as JsonObject);
        var cols = r.Columns.Split(',');
        if (format.Equals("Excel", StringComparison.OrdinalIgnoreCase))
            return Results.File(Encoding.UTF8.GetBytes(Pdf.Csv(rows, cols)), "text/csv", r.Name + ".csv");
        if (!format.Equals("Pdf", StringComparison.OrdinalIgnoreCase)) return null;
        var period = Day(c.Body, "From") is { } f ? $"From {f:yyyy-MM-dd} to {Day(c.Body, "To") ?? DateTime.Today:yyyy-MM-dd}"
            : $"As of {Day(c.Body, "AsOfDate") ?? DateTime.Today:yyyy-MM-dd}";
        var lines = new List<string> { Json.Str(c.Company, "Name"), Pdf.Words(r.Name), period, "" };
        lines.AddRange(Pdf.Table(rows, cols));
        return Results.File(Pdf.Write(lines), "application/pdf", r.Name + ".pdf");
    }

    // ---- common helpers ----

    // A date as the app wrote it (its clock time, whatever the offset); the year 1 is "not set".
    public static DateTime? Day(string s) =>
        DateTimeOffset.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal, out var d) && d.Year > 1 ? d.DateTime.Date : null;

    public static DateTime? Day(JsonObject o, string name) => Day(Json.Str(o, name));

    // The branches asked for in the body (BranchIds), else the branch of the route.
    static bool InBranch(Ctx c, JsonObject doc)
    {
        var ids = (Json.Get(c.Body, "BranchIds") as JsonArray)?.Select(Json.Text).ToList();
        return ids is { Count: > 0 } ? ids.Contains(Json.Str(doc, "BranchId")) : c.Branch == null || Json.Int(doc, "BranchId") == c.Branch;
    }

    static IEnumerable<JsonObject> Docs(Ctx c, string res) => c.T(res).Rows.Where(d => InBranch(c, d));

    static bool During(Ctx c, JsonObject doc, string date = "Date")
    {
        var d = Day(doc, date);
        return !(d < Day(c.Body, "From")) && !(d > Day(c.Body, "To"));
    }

    internal static JsonObject ById(Ctx c, string res, int? id) => id == null ? null : c.T(res).Rows.FirstOrDefault(r => Json.Int(r, "Id") == id);

    static string ContactName(Ctx c, int? id) => NameOf(c, "customers", id) ?? NameOf(c, "vendors", id);

    static string BranchName(Ctx c, int? id) =>
        Json.Str(Json.Objs(Json.Get(c.Company, "Branches")).FirstOrDefault(b => Json.Int(b, "Id") == id), "Name");

    static JsonObject Currency(Ctx c, JsonObject doc)
    {
        var all = c.S.For("", "currencies").Rows;
        var id = Json.Int(doc, "CurrencyId") is int i && i > 0 ? i : Json.Int(c.Company, "CurrencyId");
        return all.FirstOrDefault(r => Json.Int(r, "Id") == id) ?? all.FirstOrDefault(r => Json.Bool(r, "IsDefault"));
    }

    static string Money(decimal v, string code) => v.ToString("#,##0.00", CultureInfo.InvariantCulture) + " " + code;
    static string Num(decimal v) => v.ToString("#,##0.##", CultureInfo.InvariantCulture);

    public static bool Counted(JsonObject d) => Json.Get(d, "Status") == null || Posted(d);
    static bool IsVoid(JsonObject d) => string.Equals(Json.Str(d, "Status"), "Void", StringComparison.OrdinalIgnoreCase);
    static decimal Amount(JsonObject d) => Json.Dec(d, Json.Key(d, "NetAmount") ?? Json.Key(d, "TotalAmount") ?? "Amount");
    static decimal Guest(JsonObject d) =>
        new[] { "NetInForgienCurrency", "TotalAmountInForgienCurrency" }.Select(k => Json.Dec(d, k)).FirstOrDefault(v => v != 0) is var g && g != 0 ? g : Amount(d);

    // A report row: the given fields, then branch, master group and currency of the document.
    static JsonObject Item(Ctx c, JsonObject doc, params (string Name, JsonNode Value)[] props)
    {
        var o = Json.Obj(props);
        var cur = Currency(c, doc);
        var branch = Json.Int(doc, "BranchId") ?? c.Branch ?? 0;
        foreach (var (k, v) in new (string, JsonNode)[] { ("BranchId", branch), ("BranchName", BranchName(c, branch)),
            ("MasterGroupId", Json.Int(doc, "MasterGroupId")), ("MasterGroupName", NameOf(c, "masterGroups", Json.Int(doc, "MasterGroupId"))),
            ("CurrencyId", Json.Int(cur, "Id") ?? 0), ("CurrencySymbol", Json.Str(cur, "Symbol")), ("CurrencyCode", Json.Str(cur, "Code")) })
            if (Json.Key(o, k) == null) o[k] = v;
        return o;
    }

    // Status names by family, as the app's enums number them (a report body sends the number).
    static readonly Dictionary<string, string> StatusNames = new(StringComparer.OrdinalIgnoreCase)
    {
        [""] = "0 Draft,10 Pending,20 Approved,50 Void",
        ["SaleInvoices"] = "0 Draft,10 Pending,20 Approved,30 Paid,50 Void",
        ["Expenses"] = "0 Draft,10 Pending,20 Approved,40 Void",
        ["SaleOrders"] = "0 Draft,10 Pending,20 Approved,30 PartiallyDelivered,40 Delivered,50 PartiallyCancelled,60 Completed,70 Cancelled",
        ["SaleDeliveries"] = "0 Draft,10 Pending,20 Approved,30 Invoiced,40 Completed,50 Void",
    };

    static Dictionary<string, string> Statuses(string res) =>
        (StatusNames.GetValueOrDefault(res) ?? StatusNames[""]).Split(',').Select(p => p.Split(' ')).ToDictionary(p => p[0], p => p[1]);

    static string StatusText(string res, JsonNode n) => Json.Text(n) is { } t && Statuses(res).TryGetValue(t, out var name) ? name : Json.Text(n);

    // The stored status as the family's enum can read it (Sent, Accepted… read as Approved).
    static string OutStatus(string res, JsonObject doc) =>
        StatusText(res, Json.Get(doc, "Status")) is { } s && Statuses(res).ContainsValue(s) ? s : Posted(doc) ? "Approved" : "Pending";

    // Listed: the status asked for; with none asked, all but drafts, and void ones only with ShowVoid.
    static bool Listed(Ctx c, string res, JsonObject doc, string status = null)
    {
        status ??= OutStatus(res, doc);
        var asked = StatusText(res, Json.Get(c.Body, "Status"));
        return asked != null ? string.Equals(asked, status, StringComparison.OrdinalIgnoreCase)
            : status != "Draft" && (status != "Void" || Json.Bool(c.Body, "ShowVoid"));
    }

    static bool Kept(Ctx c, JsonObject doc, params string[] fields) =>
        fields.All(f => Wanted(c.Body, f, Json.Int(doc, f)));

    // ---- customer and vendor ledgers ----

    // Documents that move what a contact owes: Debit = the contact owes more.
    static readonly (string Res, string Field, bool Debit, string Label)[] ContactDocs =
    {
        ("SaleInvoices", "CustomerId", true, "Sale Invoice"), ("CustomerPayments", "CustomerId", false, "Receive Money"),
        ("SaleReturns", "CustomerId", false, "Sale Return"), ("CustomerRefunds", "CustomerId", true, "Customer Refund"),
        ("CreditNotes", "CustomerId", false, "Credit Note"),
        ("PurchaseInvoices", "VendorId", false, "Purchase Invoice"), ("VendorPayments", "VendorId", true, "Pay Money"),
        ("PurchaseReturns", "VendorId", true, "Purchase Return"), ("VendorRefunds", "VendorId", false, "Vendor Refund"),
        ("DebitNotes", "VendorId", true, "Debit Note"),
    };

    record Entry(DateTime Date, string Res, JsonObject Doc, string Label, decimal Debit, decimal Credit, bool Void);

    static IEnumerable<Entry> Entries(Ctx c, string field, int id, bool withVoid) =>
        from x in ContactDocs where x.Field == field
        from d in Docs(c, x.Res)
        where Json.Int(d, field) == id && (Counted(d) || withVoid && IsVoid(d))
        let a = IsVoid(d) ? 0 : Amount(d)
        select new Entry(Day(d, "Date") ?? DateTime.Today, x.Res, d, x.Label, x.Debit ? a : 0, x.Debit ? 0 : a, IsVoid(d));

    static string Narrate(Ctx c, string res, JsonObject doc) =>
        string.Join("; ", Json.Objs(Json.Get(doc, Single(Fam(res).Name) + "Details")).Select(l => Json.Int(l, "ProductId") is int p
            ? $"{NameOf(c, "products", p)} {Num(Json.Dec(l, "Quantity"))} x {Num(Json.Dec(l, "Price"))}"
            : $"{NameOf(c, "accounts", Json.Int(l, "AccountId"))} {Num(Json.Dec(l, Json.Key(l, "Amount") != null ? "Amount" : "GrossAmount"))}"));

    // Running balance from the opening (contact openings and all before From); payable shows credit less debit.
    static JsonArray Ledger(Ctx c, (string Field, int Id)[] who, bool payable)
    {
        var b = c.Body;
        var from = Day(b, "From");
        var to = Day(b, "To");
        var sign = payable ? -1 : 1;
        who = who.Where(w => w.Id > 0).ToArray();
        var entries = who.SelectMany(w => Entries(c, w.Field, w.Id, Json.Bool(b, "ShowVoid"))).Where(e => Kept(c, e.Doc, "MasterGroupId"))
            .OrderBy(e => e.Date).ThenBy(e => Json.Date(e.Doc, "CreatedOn")).ToList();
        var balance = who.Sum(w => (w.Field == "CustomerId" ? 1 : -1) * Json.Dec(ById(c, w.Field == "CustomerId" ? "customers" : "vendors", w.Id), "Opening"))
            + entries.Where(e => e.Date < from).Sum(e => e.Debit - e.Credit);
        var rows = new JsonArray();
        if (balance != 0 || Json.Bool(b, "ShowZero"))
            rows.Add(Json.Obj(("Date", from ?? entries.FirstOrDefault()?.Date ?? DateTime.Today), ("Narration", "Opening Balance"),
                ("Debit", Math.Max(balance, 0)), ("Credit", Math.Max(-balance, 0)), ("DebitGuest", Math.Max(balance, 0)), ("CreditGuest", Math.Max(-balance, 0)),
                ("Balance", sign * balance), ("Source", "Opening"), ("SourceId", 0), ("BranchId", c.Branch ?? 0), ("BranchName", BranchName(c, c.Branch))));
        foreach (var e in entries.Where(e => !(e.Date < from) && !(e.Date > to)))
        {
            if (e.Debit == 0 && e.Credit == 0 && !e.Void && !Json.Bool(b, "ShowZero")) continue;
            balance += e.Debit - e.Credit;
            var guest = Guest(e.Doc);
            rows.Add(Item(c, e.Doc, ("Date", e.Date), ("Narration", e.Label + " " + Json.Str(e.Doc, "Number") + (e.Void ? " (Void)" : "")),
                ("DetailedNarration", Json.Bool(b, "ShowDetailedNarration") ? Narrate(c, e.Res, e.Doc) : null),
                ("Debit", e.Debit), ("Credit", e.Credit), ("DebitGuest", e.Debit == 0 ? 0 : guest), ("CreditGuest", e.Credit == 0 ? 0 : guest),
                ("Balance", sign * balance), ("Source", Single(Fam(e.Res).Name)), ("SourceId", Json.Int(e.Doc, "Id") ?? 0), ("Reference", Json.Str(e.Doc, "Reference"))));
        }
        return rows;
    }

    // ---- settling a contact's invoices ----

    class Open { public JsonObject Doc; public string Res; public DateTime Date; public decimal Left; public bool Debt; }

    record Alloc(Open Credit, Open Debt, decimal Amount, DateTime Date);

    // Debts (opening, invoices, refunds) and credits (payments, returns, credit notes) up to asOf, oldest first;
    // a vendor's (field VendorId) the same from the other side: bills and vendor refunds against payments, returns, debit notes.
    static (List<Open> All, List<Alloc> Allocs) Settle(Ctx c, int contactId, DateTime? asOf, Func<JsonObject, bool> keep = null, string field = "CustomerId")
    {
        var all = new List<Open>();
        var contact = ById(c, field == "CustomerId" ? "customers" : "vendors", contactId);
        var opening = Json.Dec(contact, "Opening");
        if (opening != 0)
            all.Add(new Open { Doc = contact, Res = "Opening", Date = Day(contact, "AsOfDate") ?? DateTime.MinValue, Left = Math.Abs(opening), Debt = opening > 0 });
        foreach (var x in ContactDocs.Where(x => x.Field == field))
            foreach (var d in Docs(c, x.Res).Where(d => Json.Int(d, field) == contactId && Counted(d) && !(Day(d, "Date") > asOf) && (keep?.Invoke(d) ?? true)))
                all.Add(new Open { Doc = d, Res = x.Res, Date = Day(d, "Date") ?? DateTime.Today, Left = Amount(d), Debt = x.Debit == (field == "CustomerId") });
        all = all.OrderBy(o => o.Date).ThenBy(o => o.Debt ? 0 : 1).ThenBy(o => Json.Date(o.Doc, "CreatedOn")).ToList();
        var allocs = new List<Alloc>();
        var seen = new List<Open>();
        foreach (var o in all)
        {
            seen.Add(o);
            foreach (var debt in seen.Where(s => s.Debt && s.Left > 0))
                foreach (var credit in seen.Where(s => !s.Debt && s.Left > 0))
                {
                    if (debt.Left <= 0) break;
                    var x = Math.Min(debt.Left, credit.Left);
                    debt.Left -= x;
                    credit.Left -= x;
                    allocs.Add(new Alloc(credit, debt, x, o.Date));
                }
        }
        return (all, allocs);
    }

    static JsonArray Invoices(Ctx c, bool due)
    {
        var b = c.Body;
        var asOf = due ? Day(b, "AsOfDate") ?? DateTime.Today : (DateTime?)null;
        var rows = new JsonArray();
        var invoices = Docs(c, "SaleInvoices").Where(d => Kept(c, d, "CustomerId", "MasterGroupId") && (due ? !(Day(d, "Date") > asOf) : During(c, d)))
            .OrderBy(d => Day(d, "Date")).ThenBy(d => Json.Int(d, "Id")).ToList();
        var settled = invoices.Select(d => Json.Int(d, "CustomerId") ?? 0).Distinct().ToDictionary(id => id, id => Settle(c, id, asOf));
        foreach (var inv in invoices)
        {
            var (all, allocs) = settled[Json.Int(inv, "CustomerId") ?? 0];
            var open = all.FirstOrDefault(o => o.Doc == inv);
            var net = Amount(inv);
            var left = open?.Left ?? net;
            var status = open != null && left == 0 ? "Paid" : OutStatus("SaleInvoices", inv);
            var dueDate = Day(inv, "DueDate") ?? Day(inv, "Date");
            if (due ? open == null || left <= 0 || !(dueDate <= asOf) : !Listed(c, "SaleInvoices", inv, status)) continue;
            var code = Json.Str(Currency(c, inv), "Code");
            rows.Add(Item(c, inv, ("Id", Json.Int(inv, "Id") ?? 0), ("Number", Json.Str(inv, "Number")), ("Reference", Json.Str(inv, "Reference")),
                ("CustomerId", Json.Int(inv, "CustomerId") ?? 0), ("CustomerName", NameOf(c, "customers", Json.Int(inv, "CustomerId"))),
                ("Date", Day(inv, "Date") ?? DateTime.Today), ("DueDate", dueDate), ("NetAmount", net), ("PaidAmount", net - left), ("Balance", left),
                ("NetAmountHome", net), ("PaidAmountHome", net - left), ("BalanceAmountHome", left),
                ("LastPaidDate", allocs.Where(a => a.Debt == open).Select(a => (DateTime?)a.Date).Max()), ("Status", status),
                ("NetAmountAndCurrencyCode", Money(net, code)), ("PaidAmountAndCurrencyCode", Money(net - left, code)), ("BalanceAndCurrencyCode", Money(left, code)),
                ("PassedDays", due ? (asOf.Value - dueDate.Value).Days : 0)));
        }
        return rows;
    }

    static JsonArray Payments(Ctx c)
    {
        var rows = new JsonArray();
        foreach (var p in Docs(c, "CustomerPayments").Where(p => Kept(c, p, "CustomerId", "MasterGroupId") && During(c, p) && Listed(c, "CustomerPayments", p))
            .OrderBy(p => Day(p, "Date")).ThenBy(p => Json.Int(p, "Id")))
        {
            var cust = Json.Int(p, "CustomerId") ?? 0;
            var allocs = Settle(c, cust, null).Allocs.Where(a => a.Credit.Doc == p && a.Debt.Res == "SaleInvoices").ToList();
            var total = Amount(p);
            var allocated = allocs.Sum(a => a.Amount);
            var code = Json.Str(Currency(c, p), "Code");
            foreach (var a in allocs.Count == 0 ? new Alloc[] { null } : allocs.ToArray())
                rows.Add(Item(c, p, ("CustomerId", cust), ("CustomerCode", Json.Str(ById(c, "customers", cust), "Code")), ("CustomerName", NameOf(c, "customers", cust)),
                    ("PaymentId", Json.Int(p, "Id") ?? 0), ("PaymentDate", Day(p, "Date")), ("Reference", Json.Str(p, "Reference") ?? Json.Str(p, "Number")),
                    ("TotalAmount", total), ("TotalAmountAndCurrencyCode", Money(total, code)), ("TotalAmountHome", total),
                    ("PaymentAllocatedAmount", allocated), ("PaymentAllocatedAmounAndCurrencyCode", Money(allocated, code)), ("PaymentAllocatedAmountHome", allocated),
                    ("AllocatedAmount", a?.Amount), ("AllocatedAmountHome", a?.Amount), ("Status", OutStatus("CustomerPayments", p)),
                    ("Source", a == null ? null : "SaleInvoice"), ("SourceId", Json.Int(a?.Debt.Doc, "Id")), ("SourceNumber", Json.Str(a?.Debt.Doc, "Number")),
                    ("SourceDate", a?.Debt.Date)));
        }
        return rows;
    }

    static JsonArray Refunds(Ctx c)
    {
        var rows = new JsonArray();
        foreach (var r in Docs(c, "CustomerRefunds").Where(r => Kept(c, r, "CustomerId", "MasterGroupId") && During(c, r) && Listed(c, "CustomerRefunds", r))
            .OrderBy(r => Day(r, "Date")).ThenBy(r => Json.Int(r, "Id")))
        {
            var allocs = Settle(c, Json.Int(r, "CustomerId") ?? 0, null).Allocs.Where(a => a.Debt.Doc == r).ToList();
            var lines = Json.Objs(Json.Get(r, "CustomerRefundDetails")).ToList();
            var code = Json.Str(Currency(c, r), "Code");
            decimal total = Amount(r), allocated = allocs.Sum(a => a.Amount), paidOut = lines.Sum(l => Json.Dec(l, "Amount"));
            rows.Add(Item(c, r, ("CustomerName", NameOf(c, "customers", Json.Int(r, "CustomerId"))), ("RefundDate", Day(r, "Date")),
                ("Reference", Json.Str(r, "Reference") ?? Json.Str(r, "Number")), ("Description", Json.Str(r, "Comments")),
                ("PaymentMethod", string.Join(", ", lines.Select(l => NameOf(c, "accounts", Json.Int(l, "AccountId"))).Where(n => n != null).Distinct())),
                ("SourceNumber", string.Join(", ", allocs.Select(a => Json.Str(a.Credit.Doc, "Number")).Distinct())), ("InvoiceNumber", null),
                ("Status", OutStatus("CustomerRefunds", r)), ("TotalAmount", total), ("AllocatedAmount", allocated), ("RefundAllocatedAmount", paidOut),
                ("TotalAmountAndCurrencyCode", Money(total, code)), ("AllocatedAmountAndCurrencyCode", Money(allocated, code)),
                ("RefundAllocatedAmountAndCurrencyCode", Money(paidOut, code))));
        }
        return rows;
    }

    // ---- ageing ----

    static readonly int[] AgeBounds = { 30, 60, 90, 120 };
    const string AgingColumns = "[0 to 30 Days],[31 to 60 Days],[61 to 90 Days],[91 to 120 Days],[Over 120 Days]";

    // What is still open, by days past the due date (not yet due: the first column); unsettled credit lessens the first.
    static decimal[] Ageing(Ctx c, int customerId, DateTime asOf)
    {
        var cols = new decimal[AgeBounds.Length + 1];
        foreach (var o in Settle(c, customerId, asOf, d => Kept(c, d, "MasterGroupId")).All.Where(o => o.Left > 0))
        {
            if (!o.Debt) { cols[0] -= o.Left; continue; }
            var days = (asOf - (Day(o.Doc, "DueDate") ?? o.Date)).Days;
            cols[AgeBounds.Count(x => days > x)] += o.Left;
        }
        return cols;
    }

    static JsonArray Aged(Ctx c)
    {
        var asOf = Day(c.Body, "AsOfDate") ?? DateTime.Today;
        var rows = new JsonArray();
        foreach (var cust in c.T("customers").Rows.Where(r => Wanted(c.Body, "CustomerCategoryId", Json.Int(r, "CustomerCategoryId") ?? Json.Int(r, "ContactCategoryId"))))
        {
            var cols = Ageing(c, Json.Int(cust, "Id") ?? 0, asOf);
            if (cols.All(x => x == 0)) continue;
            var row = Json.Obj(("CustomerId", Json.Int(cust, "Id") ?? 0), ("CustomerName", Json.Str(cust, "Name")), ("TotalAmount", cols.Sum()),
                ("BranchId", c.Branch ?? 0), ("BranchName", BranchName(c, c.Branch)));
            for (var i = 0; i < cols.Length; i++) row["Column" + i] = cols[i];
            rows.Add(row);
        }
        return rows;
    }

    // ---- documents listed line by line or one by one ----

    static JsonArray Deliveries(Ctx c)
    {
        var rows = new JsonArray();
        foreach (var d in Docs(c, "SaleDeliveries").Where(d => Kept(c, d, "CustomerId", "MasterGroupId", "WarehouseId") && During(c, d) && Listed(c, "SaleDeliveries", d))
            .OrderBy(d => Day(d, "Date")).ThenBy(d => Json.Int(d, "Id")))
            foreach (var l in Json.Objs(Json.Get(d, "SaleDeliveryDetails")).Where(l => Kept(c, l, "DetailAGroupId", "DetailBGroupId")))
            {
                var p = ById(c, "products", Json.Int(l, "ProductId"));
                var batch = ById(c, "batches", Json.Int(l, "BatchId"));
                var wh = Json.Int(l, "WarehouseId") ?? Json.Int(d, "WarehouseId");
                rows.Add(Item(c, d, ("CustomerId", Json.Int(d, "CustomerId") ?? 0), ("CustomerName", NameOf(c, "customers", Json.Int(d, "CustomerId"))),
                    ("SaleDeliveryId", Json.Int(d, "Id") ?? 0), ("SaleDeliveryNumber", Json.Str(d, "Number")), ("Date", Day(d, "Date") ?? DateTime.Today),
                    ("WarehouseId", wh), ("WarehouseName", NameOf(c, "warehouses", wh)), ("Status", OutStatus("SaleDeliveries", d)),
                    ("ProductId", Json.Int(p, "Id") ?? 0), ("ProductCode", Json.Str(p, "Code")), ("ProductName", Json.Str(p, "Name")),
                    ("Symbol", Json.Str(p, "Symbol")), ("Precision", Json.Int(p, "Precision") ?? 0), ("Quantity", Json.Dec(l, "Quantity")),
                    ("QuantityWithSymbol", (Num(Json.Dec(l, "Quantity")) + " " + Json.Str(p, "Symbol")).Trim()),
                    ("DetailAGroupId", Json.Int(l, "DetailAGroupId")), ("DetailAGroupName", NameOf(c, "detailAGroups", Json.Int(l, "DetailAGroupId"))),
                    ("DetailBGroupId", Json.Int(l, "DetailBGroupId")), ("DetailBGroupName", NameOf(c, "detailbgroups", Json.Int(l, "DetailBGroupId"))),
                    ("BatchNumber", Json.Str(batch, "Number") ?? Json.Str(batch, "Name")), ("ExpiryDate", Day(batch, "ExpiryDate"))));
            }
        return rows;
    }

    // Sale orders: the customer's sub-area gives region, zone, territory and area; sales people come from the order or the customer.
    static JsonArray Orders(Ctx c)
    {
        var rows = new JsonArray();
        foreach (var o in Docs(c, "SaleOrders").Where(o => Kept(c, o, "CustomerId", "MasterGroupId") && During(c, o) && Listed(c, "SaleOrders", o))
            .OrderBy(o => Day(o, "Date")).ThenBy(o => Json.Int(o, "Id")))
        {
            var cust = ById(c, "customers", Json.Int(o, "CustomerId"));
            var sub = ById(c, "subareas", Json.Int(cust, "SubAreaId"));
            var geo = new[] { ("RegionId", "regionId"), ("ZoneId", "zoneId"), ("TerritoryId", "territoryId"), ("AreaId", "areaId") }
                .All(g => Wanted(c.Body, g.Item1, Json.Int(sub, g.Item2)));
            var people = new[] { "SubAreaId", "SalesmanId", "OrderBookerId", "DeliveryPersonId" }.All(f => Wanted(c.Body, f, Json.Int(o, f) ?? Json.Int(cust, f)));
            if (!geo || !people) continue;
            var code = Json.Str(Currency(c, o), "Code");
            rows.Add(Item(c, o, ("CustomerName", Json.Str(cust, "Name")), ("Number", Json.Str(o, "Number")), ("Reference", Json.Str(o, "Reference")),
                ("Date", Day(o, "Date") ?? DateTime.Today), ("DeliveryDate", Day(o, "DeliveryDate")), ("Status", OutStatus("SaleOrders", o)),
                ("NetAmount", Amount(o)), ("NetAmountAndCurrencyCode", Money(Amount(o), code))));
        }
        return rows;
    }

    static JsonArray Returns(Ctx c)
    {
        var rows = new JsonArray();
        foreach (var r in Docs(c, "SaleReturns").Where(r => Kept(c, r, "CustomerId", "MasterGroupId") && During(c, r) && Listed(c, "SaleReturns", r))
            .OrderBy(r => Day(r, "Date")).ThenBy(r => Json.Int(r, "Id")))
            rows.Add(Item(c, r, ("CustomerName", NameOf(c, "customers", Json.Int(r, "CustomerId"))), ("Number", Json.Str(r, "Number")),
                ("Reference", Json.Str(r, "Reference")), ("Date", Day(r, "Date") ?? DateTime.Today), ("Description", Json.Str(r, "Comments")),
                ("Status", OutStatus("SaleReturns", r)), ("NetAmount", Amount(r)), ("NetAmountAndCurrencyCode", Money(Amount(r), Json.Str(Currency(c, r), "Code")))));
        return rows;
    }

    static JsonArray ExpenseDetail(Ctx c)
    {
        var rows = new JsonArray();
        foreach (var e in Docs(c, "Expenses").Where(e => Kept(c, e, "AccountId", "ContactId", "MasterGroupId") && During(c, e) && Listed(c, "Expenses", e))
            .OrderBy(e => Day(e, "Date")).ThenBy(e => Json.Int(e, "Id")))
            foreach (var l in Json.Objs(Json.Get(e, "ExpenseDetails")).Where(l => Wanted(c.Body, "ExpenseAccountId", Json.Int(l, "AccountId")) && Kept(c, l, "DetailAGroupId", "DetailBGroupId")))
            {
                decimal gross = Json.Dec(l, "GrossAmount"), tax = Json.Dec(l, "TaxAmount");
                var taxes = string.Join(", ", Json.Objs(Json.Get(l, "Taxes")).Select(t => ById(c, "taxes", Json.Int(t, "TaxId")) is { } x
                    ? (Json.Str(x, "Abbreviation") ?? Json.Str(x, "Name")) + " " + Num(Json.Dec(t, "TaxAmount")) : null).Where(s => s != null));
                rows.Add(Item(c, e, ("Date", Day(e, "Date") ?? DateTime.Today), ("ExpenseNumber", Json.Str(e, "Number")), ("ContactName", ContactName(c, Json.Int(e, "ContactId"))),
                    ("AccountName", NameOf(c, "accounts", Json.Int(e, "AccountId"))), ("ExpenseAccountName", NameOf(c, "accounts", Json.Int(l, "AccountId"))),
                    ("Description", Json.Str(l, "Description")), ("Status", OutStatus("Expenses", e)), ("GrossAmount", gross),
                    ("TaxWithAbbreviation", tax == 0 ? "" : taxes.Length > 0 ? taxes : Num(tax)), ("NetAmount", gross + tax),
                    ("DetailGroupAList", NameOf(c, "detailAGroups", Json.Int(l, "DetailAGroupId"))), ("DetailGroupBList", NameOf(c, "detailbgroups", Json.Int(l, "DetailBGroupId"))),
                    ("NetAmountAndCurrencyCode", Money(gross + tax, Json.Str(Currency(c, e), "Code")))));
            }
        return rows;
    }

    // ---- money and expense accounts ----

    // Where accounts move: family, its lines (null: the document itself), amount field, debit or credit, contact field.
    static readonly (string Res, string Lines, string Amount, bool Debit, string Contact, string Label)[] AccountDocs =
    {
        ("CustomerPayments", "CustomerPaymentDetails", "Amount", true, "CustomerId", "Receive Money"),
        ("CustomerRefunds", "CustomerRefundDetails", "Amount", false, "CustomerId", "Customer Refund"),
        ("VendorPayments", "VendorPaymentDetails", "Amount", false, "VendorId", "Pay Money"),
        ("VendorRefunds", "VendorRefundDetails", "Amount", true, "VendorId", "Vendor Refund"),
        ("Expenses", null, "NetAmount", false, "ContactId", "Expense"),
        ("Expenses", "ExpenseDetails", "GrossAmount", true, "ContactId", "Expense"),
        ("SaleInvoices", null, "ReceivedAmount", true, "CustomerId", "Sale Invoice"),
        ("JournalEntries", "JournalEntryDetails", "Debit", true, "ContactId", "Journal Entry"),
        ("JournalEntries", "JournalEntryDetails", "Credit", false, "ContactId", "Journal Entry"),
    };

    public record AccountEntry(DateTime Date, string Res, JsonObject Doc, int AccountId, decimal Debit, decimal Credit, int? ContactId, string Narration, bool Void);

    public static IEnumerable<AccountEntry> AccountEntries(Ctx c, bool withVoid = false) =>
        from x in AccountDocs
        from d in Docs(c, x.Res)
        where Counted(d) || withVoid && IsVoid(d)
        from l in x.Lines == null ? new[] { d } : Json.Objs(Json.Get(d, x.Lines))
        let a = IsVoid(d) ? 0 : Json.Dec(l, x.Amount)
        where (a != 0 || IsVoid(d) && Json.Key(l, x.Amount) != null) && Json.Int(l, "AccountId") != null
        select new AccountEntry(Day(d, "Date") ?? DateTime.Today, x.Res, d, Json.Int(l, "AccountId").Value, x.Debit ? a : 0, x.Debit ? 0 : a,
            Json.Int(l, x.Contact) ?? Json.Int(d, x.Contact), x.Label + " " + Json.Str(d, "Number") + (IsVoid(d) ? " (Void)" : ""), IsVoid(d));

    static JsonArray AccountLedger(Ctx c)
    {
        var b = c.Body;
        var from = Day(b, "From");
        var entries = AccountEntries(c, Json.Bool(b, "ShowVoid")).Where(e => e.AccountId == (Json.Int(b, "AccountId") ?? 0)
            && Wanted(b, "ContactId", e.ContactId) && Kept(c, e.Doc, "MasterGroupId")).OrderBy(e => e.Date).ThenBy(e => Json.Date(e.Doc, "CreatedOn")).ToList();
        var balance = entries.Where(e => e.Date < from).Sum(e => e.Debit - e.Credit);
        var rows = new JsonArray();
        JsonObject Row(JsonObject doc, DateTime date, string narration, decimal debit, decimal credit, params (string, JsonNode)[] more) =>
            Item(c, doc, more.Concat(new (string, JsonNode)[] { ("Date", date), ("Narration", narration), ("Debit", debit), ("Credit", credit), ("Balance", balance),
                ("RoundDebit", Math.Round(debit)), ("RoundCredit", Math.Round(credit)) }).ToArray());
        if (balance != 0)
            rows.Add(Row(new JsonObject(Json.Options), from.Value, "Opening Balance", Math.Max(balance, 0), Math.Max(-balance, 0)));
        foreach (var e in entries.Where(e => !(e.Date < from) && !(e.Date > Day(b, "To"))))
        {
            balance += e.Debit - e.Credit;
            rows.Add(Row(e.Doc, e.Date, e.Narration, e.Debit, e.Credit, ("ContactName", ContactName(c, e.ContactId)),
                ("Reference", Json.Str(e.Doc, "Reference") ?? Json.Str(e.Doc, "Number"))));
        }
        return rows;
    }

    // ---- stock and profit ----

    static JsonArray ProductLedger(Ctx c)
    {
        var b = c.Body;
        var from = Day(b, "From");
        var serial = Json.Str(b, "SerialNumber");
        var product = ById(c, "products", Json.Int(b, "ProductId"));
        var symbol = Json.Str(product, "Symbol");
        var moves = Moves(c).Where(m => InBranch(c, m.Doc) && m.ProductId == Json.Int(b, "ProductId") && Wanted(b, "WarehouseId", m.WarehouseId)
                && Wanted(b, "BatchId", m.BatchId) && (string.IsNullOrEmpty(serial) || string.Equals(m.Serial, serial, StringComparison.OrdinalIgnoreCase)))
            .OrderBy(m => Day(m.Doc, "Date")).ThenBy(m => Json.Date(m.Doc, "CreatedOn")).ToList();
        var balance = moves.Where(m => Day(m.Doc, "Date") < from).Sum(m => m.Quantity);
        var rows = new JsonArray();
        if (balance != 0)
            rows.Add(Json.Obj(("Date", from.Value), ("Narration", "Opening Balance"), ("Quantity", balance), ("Balance", balance), ("Symbol", symbol),
                ("QuantityAndSymbol", (Num(balance) + " " + symbol).Trim()), ("BranchId", c.Branch ?? 0), ("BranchName", BranchName(c, c.Branch))));
        foreach (var m in moves.Where(m => !(Day(m.Doc, "Date") < from) && !(Day(m.Doc, "Date") > Day(b, "To"))))
        {
            balance += m.Quantity;
            var res = StockFamilies.First(f => c.T(f.Res).Rows.Contains(m.Doc)).Res;
            var batch = ById(c, "batches", m.BatchId);
            rows.Add(Item(c, m.Doc, ("Date", Day(m.Doc, "Date") ?? DateTime.Today), ("Narration", Pdf.Words(Single(Fam(res).Name)) + " " + Json.Str(m.Doc, "Number")),
                ("ContactName", ContactName(c, Json.Int(m.Doc, "CustomerId") ?? Json.Int(m.Doc, "VendorId"))), ("WarehouseName", NameOf(c, "warehouses", m.WarehouseId)),
                ("BatchName", Json.Str(batch, "Number") ?? Json.Str(batch, "Name")), ("SerialNumber", m.Serial), ("Quantity", m.Quantity), ("Balance", balance),
                ("Symbol", symbol), ("QuantityAndSymbol", (Num(m.Quantity) + " " + symbol).Trim())));
        }
        return rows;
    }

    record Sold(JsonObject Doc, JsonObject Line, int ProductId, decimal Revenue, decimal Cost, decimal Quantity);

    // Unit cost: the line's purchase price, else the average over approved purchase invoices, else the product's cost.
    static decimal UnitCost(Ctx c, JsonObject line, int productId)
    {
        if (Json.Dec(line, "PurchasePrice") is var p && p > 0) return p;
        var bought = c.T("PurchaseInvoices").Rows.Where(Posted).SelectMany(d => Json.Objs(Json.Get(d, "PurchaseInvoiceDetails")))
            .Where(l => Json.Int(l, "ProductId") == productId && Json.Dec(l, "Quantity") > 0).ToList();
        var product = ById(c, "products", productId);
        return bought.Count > 0 ? bought.Sum(l => Json.Dec(l, "Quantity") * Json.Dec(l, "Price")) / bought.Sum(l => Json.Dec(l, "Quantity"))
            : Json.Dec(product, "AverageCost") is var a && a > 0 ? a : Json.Dec(product, "PurchasePrice");
    }

    // Sold lines of approved sale invoices (less approved sale returns): revenue net of tax and the cost of the goods.
    static IEnumerable<Sold> Sales(Ctx c) =>
        from x in new[] { ("SaleInvoices", 1), ("SaleReturns", -1) }
        from d in Docs(c, x.Item1).Where(Posted)
        from l in Json.Objs(Json.Get(d, Single(x.Item1) + "Details"))
        where Json.Int(l, "ProductId") != null
        let q = Json.Dec(l, "Quantity")
        let net = Json.Key(l, "NetAmount") != null && Json.Get(l, "NetAmount") != null ? Json.Dec(l, "NetAmount") - Json.Dec(l, "TaxAmount")
            : q * Json.Dec(l, "Price") - Json.Dec(l, "DiscountAmount")
        select new Sold(d, l, Json.Int(l, "ProductId").Value, x.Item2 * net, x.Item2 * q * UnitCost(c, l, Json.Int(l, "ProductId").Value), x.Item2 * q);

    static JsonArray ProductProfit(Ctx c) =>
        new(Sales(c).Where(s => During(c, s.Doc) && Kept(c, s.Doc, "CustomerId") && Wanted(c.Body, "ProductId", s.ProductId)
                && Kept(c, ById(c, "products", s.ProductId) ?? new JsonObject(), "ProductCategoryId", "BrandId"))
            .GroupBy(s => s.ProductId).OrderBy(g => NameOf(c, "products", g.Key))
            .Select(g => (JsonNode)Json.Obj(("ProductName", NameOf(c, "products", g.Key)), ("Revenue", g.Sum(s => s.Revenue)), ("Cost", g.Sum(s => s.Cost)),
                ("Percentage", g.Sum(s => s.Revenue) == 0 ? 0 : Math.Round((g.Sum(s => s.Revenue) - g.Sum(s => s.Cost)) * 100 / g.Sum(s => s.Revenue), 2)),
                ("ProductCategoryName", NameOf(c, "ProductCategories", Json.Int(ById(c, "products", g.Key), "ProductCategoryId"))),
                ("Quantity", g.Sum(s => s.Quantity)), ("Symbol", Json.Str(ById(c, "products", g.Key), "Symbol")),
                ("BranchId", c.Branch ?? 0), ("BranchName", BranchName(c, c.Branch)))).ToArray());

    // Revenue by sales account, cost of the goods sold, expenses by expense account; journal entries are not read.
    static JsonNode ProfitAndLoss(Ctx c)
    {
        bool keep(JsonObject d) => During(c, d) && Kept(c, d, "MasterGroupId");
        JsonObject Account(int? id, string name) => Json.Obj(("Code", Json.Str(ById(c, "accounts", id), "Code") ?? ""), ("Name", NameOf(c, "accounts", id) ?? name));
        JsonObject Node(string name, IEnumerable<(int? Account, string Name, decimal Value)> parts)
        {
            var kids = parts.GroupBy(p => (p.Account, p.Name)).Select(g => Json.Obj(("Account", Account(g.Key.Account, g.Key.Name)), ("Value", g.Sum(p => p.Value)), ("Children", new JsonArray())))
                .Where(k => Json.Dec(k, "Value") != 0 || Json.Bool(c.Body, "ShowZero")).ToList();
            return Json.Obj(("Account", Json.Obj(("Code", ""), ("Name", name))), ("Value", kids.Sum(k => Json.Dec(k, "Value"))), ("Children", new JsonArray(kids.ToArray())));
        }
        var sales = Sales(c).Where(s => keep(s.Doc)).ToList();
        var expenses = Docs(c, "Expenses").Where(d => Posted(d) && keep(d)).SelectMany(d => Json.Objs(Json.Get(d, "ExpenseDetails"))).ToList();
        var none = Enumerable.Empty<(int?, string, decimal)>();
        return Json.Obj(
            ("Revenue", Node("Revenue", sales.Select(s => (Json.Int(s.Line, "AccountId") ?? Json.Int(ById(c, "products", s.ProductId), "SalesAccountId"), "Sales", s.Revenue)))),
            ("DirectCost", Node("Direct Cost", sales.Select(s => ((int?)null, "Cost of Goods Sold", s.Cost)))),
            ("Expense", Node("Expense", expenses.Select(l => (Json.Int(l, "AccountId"), "Expenses", Json.Dec(l, "GrossAmount"))))),
            ("OtherIncome", Node("Other Income", none)), ("OtherExpense", Node("Other Expense", none)), ("Depreciation", Node("Depreciation", none)));
    }

    // The profit or loss result as table rows for its PDF and CSV.
    static List<JsonObject> ProfitRows(JsonObject set) =>
        set == null ? new() : set.Select(p => (p.Key, Node: p.Value as JsonObject)).Where(p => p.Node != null).SelectMany(p =>
            new[] { Json.Obj(("Section", p.Key), ("Account", Json.Str(Json.Get(p.Node, "Account") as JsonObject, "Name")), ("Total", Json.Dec(p.Node, "Value"))) }
            .Concat(Json.Objs(Json.Get(p.Node, "Children")).Select(k => Json.Obj(("AccountCode", Json.Str(Json.Get(k, "Account") as JsonObject, "Code")),
                ("Account", "  " + Json.Str(Json.Get(k, "Account") as JsonObject, "Name")), ("Total", Json.Dec(k, "Value")))))).ToList();

    // GET {res}/{id}/Pdf[/…]: a document's PDF (the trailing template, size and allocation segments change nothing here).
    static IResult DocPdf(Ctx c)
    {
        var f = Fam(c["res"]);
        if (!f.Doc) return null;
        if (Find(c, c["res"], c.Id()) is not { } doc) return Http.Error(404, "Not found");
        var who = Json.Int(doc, "CustomerId") is int cu ? "Customer: " + NameOf(c, "customers", cu)
            : Json.Int(doc, "VendorId") is int ve ? "Vendor: " + NameOf(c, "vendors", ve) : Json.Int(doc, "ContactId") is int co ? "Contact: " + ContactName(c, co) : null;
        var lines = new List<string> { Json.Str(c.Company, "Name"), BranchName(c, Json.Int(doc, "BranchId")), "",
            Pdf.Words(Single(f.Name)) + " " + Json.Str(doc, "Number"), $"Date: {Day(doc, "Date"):yyyy-MM-dd}", "Status: " + Json.Str(doc, "Status") };
        if (who != null) lines.Add(who);
        foreach (var end in new[] { "From", "To" })
            if (NameOf(c, "warehouses", Json.Int(doc, end + "Id")) is { } warehouse) lines.Add(end + ": " + warehouse);
        if (Json.Str(doc, "Reference") is { Length: > 0 } reference) lines.Add("Reference: " + reference);
        lines.Add("");
        var items = Json.Objs(Json.Get(doc, Single(f.Name) + "Details")).Select(l => Json.Obj(
            ("Item", Json.Int(l, "ProductId") is int p ? NameOf(c, "products", p) : NameOf(c, "accounts", Json.Int(l, "AccountId"))),
            ("Description", Json.Str(l, "Description")), ("Warehouse", NameOf(c, "warehouses", Json.Int(l, "WarehouseId"))),
            ("Quantity", Json.Get(l, "Quantity")?.DeepClone()), ("Price", Json.Get(l, "Price")?.DeepClone()),
            ("Tax", Json.Get(l, "TaxAmount")?.DeepClone()),
            ("Amount", new[] { "NetAmount", "Amount", "GrossAmount" }.Select(k => Json.Get(l, k)).FirstOrDefault(v => v != null)?.DeepClone()))).ToList();
        var cols = new[] { "Item", "Description", "Warehouse", "Quantity", "Price", "Tax", "Amount" }.Where(k => items.Any(i => Json.Get(i, k) != null)).ToArray();
        if (cols.Length > 0) lines.AddRange(Pdf.Table(items, cols));
        lines.Add("");
        foreach (var k in new[] { "GrossAmount", "DiscountAmount", "TaxAmount", "ShippingCharges", "NetAmount", "TotalAmount", "ReceivedAmount" })
            if (Json.Get(doc, k) is JsonValue v && Json.Dec(v) != 0) lines.Add((Pdf.Words(k) + ":").PadRight(20) + Pdf.Cell(v).PadLeft(16));
        if (Json.Str(doc, "Comments") is { Length: > 0 } comments) lines.AddRange(new[] { "", comments });
        return Results.File(Pdf.Write(lines), "application/pdf", (Json.Str(doc, "Number") ?? Single(f.Name)) + ".pdf");
    }
}
