// Stand-in for the app's REST server: what a document carries beyond the row the app sent, as its forms read it:
// its contact and (an invoice) its balance in every answer, the prices, taxes and amounts of lines a conversion
// copies from a document without prices, and orders' progress from the approved documents made from them.
using System.Text.Json.Nodes;

namespace LorroTix.Server;

public static partial class Crud
{
    // A document row as answered: a copy with its Customer or Vendor (from CustomerId / VendorId, as the app's
    // Contact model reads it; a credit or debit note's as Contact, and every member the app's Customer and Vendor
    // hold as non-nullable with a value), its Currency (from its CurrencyId, else the company's, as the list rows and
    // the bill's payment reminder read it; most forms send only the id), a transfer in its warehouses' names, a transfer
    // out what was received of its lines, a delivery or receipt all invoiced the status Invoiced and, an invoice, its
    // BalanceAmount (and, marked sent, the status its enum reads).
    // A customer or vendor is answered with its category's name (CategoryName), as the customer and vendor lists
    // show it. Other rows are answered as stored.
    static JsonObject Answered(Ctx c, string res, JsonObject row)
    {
        var f = Fam(res);
        if (Res(res) is "customers" or "vendors")
        {
            var contact = Json.Clone(row);
            Json.Set(contact, "CategoryName", NameOf(c, Single(res) + "Categories", Json.Int(row, Single(res) + "CategoryId")));
            return contact;
        }
        if (!f.Doc) return row;
        var r = Json.Clone(row);
        if (Json.Int(r, "CurrencyId") > 0 || Json.Get(r, "Currency") == null) Json.Set(r, "Currency", Json.Clone(Currency(c, r)));
        // A payment's or refund's lines carry their Account (from AccountId), which the line pages match the
        // accounts on; the app's save sends the lines without it.
        if (f.Name.EndsWith("Payments") || f.Name.EndsWith("Refunds"))
            foreach (var line in Json.Objs(Json.Get(r, Single(f.Name) + "Details")))
                if (ById(c, "accounts", Json.Int(line, "AccountId")) is { } account) Json.Set(line, "Account", Json.Clone(account));
        foreach (var (field, contacts, type) in new[] { ("CustomerId", "customers", 1), ("VendorId", "vendors", 2) })
        {
            if (Json.Int(r, field) is not int id || ById(c, contacts, id) is not { } contact) continue;
            var currency = Currency(c, contact);
            Json.Set(r, f.Name is "CreditNotes" or "DebitNotes" ? "Contact" : field[..^2], Json.Obj(("Id", id), ("Name", Json.Str(contact, "Name")), ("Code", Json.Str(contact, "Code")), ("ContactType", type),
                ("CreditLimit", Json.Dec(contact, "CreditLimit")), ("CreditLimitDays", Json.Int(contact, "CreditLimitDays") ?? 0),
                ("DiscountInPercent", Json.Get(contact, "DiscountInPercent")?.DeepClone()), ("CurrencyId", Json.Int(currency, "Id")),
                ("Currency", currency == null ? null : Json.Clone(currency)), ("CurrencyCode", Json.Str(currency, "Code")), ("CurrencySymbol", Json.Str(currency, "Symbol"))));
        }
        if (f.Name == "TransferIns")
            foreach (var end in new[] { "From", "To" }) Json.Set(r, end + "WarehouseName", NameOf(c, "warehouses", Json.Int(r, end + "Id")));
        // A transfer out's lines carry what its approved transfer ins received of each (ReceivedQuantity, which a new
        // transfer in copies and shows as Already Received); by product, as orders' progress counts, for the stored
        // lines have no ids for the transfer-in lines' TransferOutDetailId to name.
        if (f.Name == "TransferOuts")
        {
            var received = MadeFrom(c, "TransferIns", "TransferOut", Json.Int(r, "Id"));
            foreach (var line in Json.Objs(Json.Get(r, "TransferOutDetails")))
                Json.Set(line, "ReceivedQuantity", received.GetValueOrDefault(Json.Int(line, "ProductId") ?? 0));
        }
        // A posted delivery or receipt whose quantities its posted invoices or bills cover, by product, is answered
        // Invoiced (its forms then offer no more invoice); stored, it stays as it is, so a void of the invoice gives it
        // back Approved.
        if (OrderFamilies.FirstOrDefault(o => o.Goods == f.Name) is { Goods: not null } goods && Posted(r)
            && MadeFrom(c, goods.Invoices, Single(f.Name), Json.Int(r, "Id")) is { Count: > 0 } invoiced
            && Quantities(new[] { r }, f.Name).All(p => invoiced.GetValueOrDefault(p.Key) >= p.Value))
            Json.Set(r, "Status", "Invoiced");
        // An invoice's balance: its net amount less what the contact's payments, returns and notes settle of it,
        // oldest invoices first (Settle, as the invoice reports); a draft's is its net amount, a void one's 0.
        var side = f.Name == "SaleInvoices" ? "CustomerId" : f.Name == "PurchaseInvoices" ? "VendorId" : null;
        if (side != null)
        {
            // The app's invoice statuses have no Sent: an invoice marked sent is answered as its status reads it.
            if (Json.Str(r, "Status") == "Sent") Json.Set(r, "Status", OutStatus(f.Name, r));
            var open = Settle(c, Json.Int(r, side) ?? 0, null, field: side).All.FirstOrDefault(o => o.Res == f.Name && Json.Int(o.Doc, "Id") == Json.Int(r, "Id"));
            Json.Set(r, "BalanceAmount", open?.Left ?? (IsVoid(r) ? 0 : Amount(r)));
        }
        return r;
    }

    static readonly Dictionary<string, int> TaxBases = new(StringComparer.OrdinalIgnoreCase)
        { ["SalePrice"] = 1, ["PurchasePrice"] = 2, ["MaximumRetailPrice"] = 3, ["Compound"] = 4 };

    // Lines a conversion copies into an invoice without a price (from a delivery or a receipt) get what the invoice
    // form reads: the price, discounts and taxes of the order (or quotation) line they came from, its amounts their
    // share of its quantity (Scale); else the product's sale or purchase price, no discounts and the product's taxes of
    // that side, worked out as the form does (on the price, the other price, the retail price, compound last); the
    // line and document amounts.
    static void Price(Ctx c, string target, JsonObject draft)
    {
        var lines = Json.Objs(Json.Get(draft, Single(target) + "Details")).ToList();
        if (!target.EndsWith("Invoices", StringComparison.OrdinalIgnoreCase) || !lines.Any(l => Json.Get(l, "Price") == null)) return;
        var sale = target.StartsWith("Sale", StringComparison.OrdinalIgnoreCase);
        var orderLines = (sale ? new[] { "SaleOrder", "SaleQuotation" } : new[] { "PurchaseOrder" })
            .SelectMany(o => Json.Objs(Json.Get(ById(c, o + "s", Json.Int(draft, o + "Id")), o + "Details"))).ToList();
        // Made from a delivery or receipt (the route's), the order lines are handed out in turn as Convert handed them to
        // it: less what the order's earlier posted goods documents (a quotation's are each made from all its lines) and
        // this one's posted invoices took, by product (a line taken in full drops out); each line takes the next of its
        // product.
        var family = OrderFamilies.First(o => o.Invoices == target);
        if (Fam(c["res"]).Name == family.Goods)
        {
            var link = Single(family.Order) + "Id";
            var order = Json.Int(draft, link);
            var taken = Quantities(c.T(family.Goods).Rows.Where(d => order != null && Posted(d) && Json.Int(d, link) == order && Json.Int(d, "Id") < c.Id()), family.Goods)
                .Concat(MadeFrom(c, target, Single(family.Goods), c.Id())).GroupBy(p => p.Key).ToDictionary(g => g.Key, g => g.Sum(p => p.Value));
            HandOut(orderLines, taken, o => orderLines.Remove(o), false);
        }
        foreach (var l in lines.Where(l => Json.Get(l, "Price") == null))
        {
            var product = ById(c, "products", Json.Int(l, "ProductId"));
            if (Json.Get(l, "Product") == null && product != null) Json.Set(l, "Product", Json.Clone(product));
            var quantity = Json.Dec(l, "Quantity");
            var ordered = orderLines.FirstOrDefault(o => Json.Int(o, "ProductId") == Json.Int(l, "ProductId"));
            orderLines.Remove(ordered);
            var price = ordered != null ? Json.Dec(ordered, "Price") : Json.Dec(product, sale ? "SalePrice" : "PurchasePrice");
            var other = Json.Dec(product, sale ? "PurchasePrice" : "SalePrice");
            var retail = quantity * Json.Dec(product, "MaximumRetailPrice");
            var gross = quantity * price;
            var taxes = Json.Objs(Json.Get(product, sale ? "SaleTaxes" : "PurchaseTaxes"))
                .Select(t => (Row: t, Tax: ById(c, "taxes", Json.Int(t, "TaxId")),
                    On: Json.Int(t, "AppliedOn") ?? TaxBases.GetValueOrDefault(Json.Str(t, "AppliedOn") ?? "", 1)))
                .OrderBy(t => t.On == 4).ThenBy(t => Json.Int(t.Row, "Sort") ?? 0).ToList();
            var taxRows = new JsonArray();
            var taxed = gross;
            foreach (var (row, tax, on) in taxes)
            {
                var rate = Json.Dec(tax, "Rate");
                var amount = on switch
                {
                    1 => (sale ? gross : quantity * other) * rate / 100,
                    2 => (sale ? quantity * other : gross) * rate / 100,
                    3 => Json.Bool(product, "IsMRPExclusiveTax") ? retail * rate / 100 : retail - retail / (rate / 100 + 1),
                    _ => taxed * rate / 100,
                };
                taxed += amount;
                taxRows.Add(Json.Obj(("TaxId", Json.Int(row, "TaxId")), ("Tax", tax == null ? null : Json.Clone(tax)), ("TaxRate", rate), ("TaxAmount", amount),
                    ("AppliedOn", on), ("Sort", Json.Int(row, "Sort") ?? 0)));
            }
            Json.Set(l, "Price", price);
            Json.Set(l, sale ? "PurchasePrice" : "SalePrice", other);
            Json.Set(l, "MaximumRetailPrice", Json.Dec(product, "MaximumRetailPrice"));
            Json.Set(l, "IsMRPExclusiveTax", Json.Bool(product, "IsMRPExclusiveTax"));
            Json.Set(l, "Discounts", new JsonArray());
            Json.Set(l, "DiscountAmount", 0);
            Json.Set(l, "Taxes", taxRows);
            Json.Set(l, "TaxAmount", taxed - gross);
            Json.Set(l, "GrossAmount", gross);
            Json.Set(l, "NetAmount", gross);
            if (ordered == null) continue;
            var share = Json.Clone(ordered);
            Scale(share, quantity, Json.Dec(ordered, "Quantity"));
            foreach (var k in new[] { "Discounts", "Taxes", "GrossAmount", "DiscountAmount", "TaxAmount", "NetAmount" })
                if (Json.Get(share, k) is { } v) Json.Set(l, k, v.DeepClone());
        }
        Totals(draft, lines);
    }

    // Quantities moved, by product, handed out to lines in turn: a line they take in full is dropped, and one they take
    // a part of is left (with rest, the rest of its quantity, its amounts in step).
    static void HandOut(IEnumerable<JsonObject> lines, Dictionary<int, decimal> moved, Action<JsonObject> drop, bool rest)
    {
        foreach (var line in lines.ToList())
        {
            var product = Json.Int(line, "ProductId") ?? 0;
            var quantity = Json.Dec(line, "Quantity");
            var taken = Math.Min(quantity, moved.GetValueOrDefault(product));
            moved[product] = moved.GetValueOrDefault(product) - taken;
            if (taken > 0 && taken == quantity) drop(line);
            else if (taken > 0 && rest)
            {
                Scale(line, quantity - taken, quantity);
                Json.Set(line, "Quantity", quantity - taken);
            }
        }
    }

    // A line's amounts, and those of its taxes' and discounts' rows (an amount discount's too, which the forms take
    // as its amount), times a part of its quantity over the whole: the share of it that the part takes (multiplied
    // first and divided last, so that an even share stays exact).
    static void Scale(JsonObject line, decimal part, decimal whole)
    {
        foreach (var o in Json.Objs(Json.Get(line, "Taxes")).Concat(Json.Objs(Json.Get(line, "Discounts"))).Prepend(line))
            foreach (var k in new[] { "GrossAmount", "DiscountAmount", "DiscountInAmount", "TaxAmount", "NetAmount" })
                if (Json.Get(o, k) != null) Json.Set(o, k, Json.Dec(o, k) * part / whole);
    }

    // A document's amounts from its lines' amounts, as its form adds them up.
    static void Totals(JsonObject draft, List<JsonObject> lines)
    {
        var lineNet = lines.Sum(l => Json.Dec(l, "NetAmount"));
        var lineTax = lines.Sum(l => Json.Dec(l, "TaxAmount"));
        Json.Set(draft, "GrossAmount", lineNet);
        Json.Set(draft, "TaxAmount", lineTax);
        Json.Set(draft, "DiscountAmount", Json.Dec(draft, "DiscountPercent") is > 0 and var percent ? percent / 100 * lineNet : Json.Dec(draft, "DiscountAmount"));
        Json.Set(draft, "NetAmount", lineNet - Json.Dec(draft, "DiscountAmount") + lineTax + Json.Dec(draft, "ShippingCharges") + Json.Dec(draft, "ManualRoundOff"));
    }

    // An order, its goods documents (deliveries, receipts) and invoices made from it, the counts its form reads, and
    // the statuses it moves through; an order's progress is kept while it is Approved or moving (not once completed).
    static readonly (string Order, string Goods, string Invoices, string GoodsCount, string Partly, string Done)[] OrderFamilies =
    {
        ("SaleOrders", "SaleDeliveries", "SaleInvoices", "DeliveriesCount", "PartiallyDelivered", "Delivered"),
        ("PurchaseOrders", "PurchaseReceipts", "PurchaseInvoices", "ReceiptCount", "Approved", "Received"),
    };

    // After a document changes: every order's counts of the approved goods documents and of the approved invoices
    // made from it straight (an invoice made from a delivery or receipt counts with that), and its status from the
    // quantities these moved against the ordered ones.
    static void Progress(Ctx c)
    {
        foreach (var (order, goods, invoices, goodsCount, partly, done) in OrderFamilies)
        {
            var t = c.T(order);
            foreach (var o in t.Rows)
            {
                var status = Json.Str(o, "Status") is "20" ? "Approved" : Json.Str(o, "Status");
                if (status != "Approved" && status != partly && status != done) continue;
                var id = Json.Int(o, "Id");
                var (sent, invoiced, moved) = Made(c, order, goods, invoices, id);
                var ordered = Quantities(new[] { o }, order);
                var next = moved.Values.All(q => q == 0) ? "Approved"
                    : ordered.All(p => moved.GetValueOrDefault(p.Key) >= p.Value) ? done : partly;
                if (next == status && Json.Int(o, goodsCount) == sent.Count && Json.Int(o, "InvoicesCount") == invoiced.Count) continue;
                if (next != status) Json.Set(o, "Status", next);
                Json.Set(o, goodsCount, sent.Count);
                Json.Set(o, "InvoicesCount", invoiced.Count);
                t.Changed[id ?? 0] = DateTime.Now;
            }
        }
    }

    // The approved goods documents and the approved invoices made from an order straight (an invoice made from a
    // delivery or receipt counts with that), and the quantities they moved, by product.
    static (List<JsonObject> Sent, List<JsonObject> Invoiced, Dictionary<int, decimal> Moved) Made(Ctx c, string order, string goods, string invoices, int? id)
    {
        var link = Single(order) + "Id";
        var sent = c.T(goods).Rows.Where(d => Posted(d) && Json.Int(d, link) == id).ToList();
        var invoiced = c.T(invoices).Rows.Where(d => Posted(d) && (Json.Int(d, Single(goods) + "Id") ?? 0) == 0 && Json.Int(d, link) == id).ToList();
        return (sent, invoiced, Quantities(sent, goods).Concat(Quantities(invoiced, invoices))
            .GroupBy(p => p.Key).ToDictionary(g => g.Key, g => g.Sum(p => p.Value)));
    }

    // The quantities, by product, of the posted documents of a family made from a document (their {from}Id names it).
    static Dictionary<int, decimal> MadeFrom(Ctx c, string res, string from, int? id) =>
        Quantities(c.T(res).Rows.Where(d => Posted(d) && Json.Int(d, from + "Id") == id), res);

    internal static Dictionary<int, decimal> Quantities(IEnumerable<JsonObject> docs, string res) => docs
        .SelectMany(d => Json.Objs(Json.Get(d, Single(res) + "Details")))
        .GroupBy(l => Json.Int(l, "ProductId") ?? 0).ToDictionary(g => g.Key, g => g.Sum(l => Json.Dec(l, "Quantity")));
}
