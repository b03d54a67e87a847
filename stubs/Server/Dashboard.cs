// Stand-in for the app's REST server: the dashboard of GET ~cb/Dashboard/{Name}[/{n}] and the ageing columns of
// GET ~cb/Reports/AgedARColumnConfig/{agingType}, worked out from the branch's stored documents as of today.
using System.Text.Json.Nodes;

namespace LorroTix.Server;

public static partial class Crud
{
    // KPI periods: this one from its start to today, against the whole period before it.
    static readonly (string Name, string Last, Func<DateTime, DateTime> Start, Func<DateTime, DateTime> Back)[] KpiPeriods =
    {
        ("Today", "Yesterday", d => d, d => d.AddDays(-1)),
        ("This Week", "Last Week", d => d.AddDays(-(int)d.DayOfWeek), d => d.AddDays(-7)),
        ("This Month", "Last Month", d => new DateTime(d.Year, d.Month, 1), d => d.AddMonths(-1)),
        ("This Year", "Last Year", d => new DateTime(d.Year, 1, 1), d => d.AddYears(-1)),
    };

    static readonly (string Name, Func<Ctx, int, JsonNode> Run)[] DashboardTable =
    {
        ("SaleInvoiceKpi", (c, _) => Kpis(c)),
        ("MoneyInHand", (c, _) => MoneyInHand(c)),
        ("Income", Income),
        ("TopProducts", (c, n) => Top(Sales(c).Select(s => (NameOf(c, "products", s.ProductId), s.Revenue)), n, "Other Products")),
        ("TopCustomers", (c, n) => Top(Sales(c).Select(s => (NameOf(c, "customers", Json.Int(s.Doc, "CustomerId")), s.Revenue)), n, "Other Customers")),
        ("Expenses", (c, n) => Top(Docs(c, "Expenses").Where(Posted).SelectMany(d => Json.Objs(Json.Get(d, "ExpenseDetails")))
            .Select(l => (NameOf(c, "accounts", Json.Int(l, "AccountId")), Json.Dec(l, "GrossAmount"))), n, "Other Expenses")),
        ("AccountReceivableAging", (c, _) => Receivables(c)),
    };

    static IResult Dashboard(Ctx c)
    {
        var d = DashboardTable.FirstOrDefault(x => x.Name.Equals(c["name"], StringComparison.OrdinalIgnoreCase));
        return d.Run == null ? null : Http.Json(d.Run(c, int.TryParse(c["n"], out var n) ? n : 0));
    }

    static decimal Invoiced(Ctx c, DateTime from, DateTime to) =>
        Docs(c, "SaleInvoices").Where(d => Posted(d) && Day(d, "Date") >= from && Day(d, "Date") <= to).Sum(Amount);

    static JsonArray Kpis(Ctx c)
    {
        var today = DateTime.Today;
        return new(KpiPeriods.Select(p =>
        {
            var start = p.Start(today);
            return (JsonNode)Json.Obj(("KpiType", p.Name), ("Amount", Invoiced(c, start, today)),
                ("LastKpiType", p.Last), ("LastAmount", Invoiced(c, p.Back(start), start.AddDays(-1))));
        }).ToArray());
    }

    // Cash (111) and bank (112) accounts of the branch with what the documents moved through them.
    static JsonArray MoneyInHand(Ctx c)
    {
        var moved = AccountEntries(c).ToList();
        return new(c.T("accounts").Rows.Where(a => Json.Int(a, "AccountTypeId") is 111 or 112
                && (Json.Get(a, "BranchIds") is not JsonArray ids || ids.Count == 0 || ids.Any(i => Json.Text(i) == c.Branch?.ToString())))
            .Select(a => (JsonNode)Json.Obj(("Name", Json.Str(a, "Name")), ("Balance", moved.Where(e => e.AccountId == Json.Int(a, "Id")).Sum(e => e.Debit - e.Credit)),
                ("CurrencySymbol", Json.Str(Currency(c, a), "Symbol")))).ToArray());
    }

    // One row over the last n months and this one: invoiced, still open past its due date, and received.
    static JsonNode Income(Ctx c, int n)
    {
        var today = DateTime.Today;
        var from = new DateTime(today.Year, today.Month, 1).AddMonths(-n);
        var invoices = Docs(c, "SaleInvoices").Where(d => Posted(d) && Day(d, "Date") >= from && Day(d, "Date") <= today).ToList();
        var overdue = invoices.Select(d => Json.Int(d, "CustomerId") ?? 0).Distinct().SelectMany(id => Settle(c, id, null).All)
            .Where(o => invoices.Contains(o.Doc) && (Day(o.Doc, "DueDate") ?? o.Date) < today).Sum(o => o.Left);
        var paid = Docs(c, "CustomerPayments").Where(d => Posted(d) && Day(d, "Date") >= from && Day(d, "Date") <= today).Sum(Amount);
        return new JsonArray(Json.Obj(("InvoicedAmount", invoices.Sum(Amount)), ("OverDueAmount", overdue), ("PaymentAmount", paid)));
    }

    // The n largest by amount, then one row for all the others (always there, zero when there are none).
    static JsonArray Top(IEnumerable<(string Name, decimal Amount)> parts, int n, string others)
    {
        var all = parts.GroupBy(p => p.Name ?? "").Select(g => (Name: g.Key, Amount: g.Sum(p => p.Amount))).Where(x => x.Amount != 0).OrderByDescending(x => x.Amount).ToList();
        return new(all.Take(n).Append((Name: others, Amount: all.Skip(n).Sum(x => x.Amount))).Select(x => (JsonNode)Json.Obj(("Name", x.Name), ("Amount", x.Amount))).ToArray());
    }

    static JsonArray Receivables(Ctx c)
    {
        var cols = c.T("customers").Rows.Select(r => Ageing(c, Json.Int(r, "Id") ?? 0, DateTime.Today))
            .Aggregate(new decimal[AgeBounds.Length + 1], (a, x) => a.Zip(x, (p, q) => p + q).ToArray());
        var row = Json.Obj(("TotalAmount", cols.Sum()));
        for (var i = 0; i < cols.Length; i++) row["Column" + i] = cols[i];
        return new JsonArray(row);
    }
}
