/*
 * Drives the app's sale delivery, sale order, sale invoice and purchase order pages as a user
 * would, using AppSession's taps, typing and menu picks. The server is set up directly with
 * AppSession.Send and Post wherever a page is not what is under test. Every wait goes through
 * AppSession.RunUntil or WaitFor, which turn the app's main-thread queue until a condition holds,
 * so results are polled rather than read straight after an action. Each toast check first records
 * the dialog message count, so that only messages after the action are searched.
 */
using System;
using System.Linq;
using System.Net.Http;
using LorroTix.Enumerations;
using LorroTix.ViewModels;
using LorroTix.Views;
using Xamarin.Forms;
using Xunit;

namespace LorroTix.Tests
{
    /// <summary>Sale deliveries and multiple discounts on a line.</summary>
    public class DeliveriesAndDiscountsTests
    {
        /// <summary>
        /// The delivery is made on its form, trimmed by a swipe, approved past the stock check,
        /// saved as a PDF and then revised; the "ReviseSaleDelivery" subscription shows that the
        /// revise path reports back, not a fresh approval.
        /// </summary>
        [Fact]
        public void SaleDeliverySavedAndApprovedShowsInTheList()
        {
            Sales.SignInWithCustomerAndProduct();
            // The list's view model is kept so that, once the form closes, the approved delivery
            // can be looked for in the same collection the list page shows.
            var list = (SaleDeliveryListViewModel)AppSession.Open<SaleDeliveryListView>("Sale Deliveries").BindingContext;
            AppSession.Menu(AppSession.Shown, "Add");
            var page = AppSession.WaitFor<SaleDeliveryFormView>();
            var form = (SaleDeliveryFormViewModel)page.BindingContext;
            AppSession.RunUntil(() => form.CustomerList?.Count > 0);
            AppSession.Choose(page, "Acme Traders");
            // Two lines of 5 and 2 pens, so that deleting index 1 leaves only the 5-pen line.
            Sales.AddPens<SaleDeliveryDetailFormView>(form, 5);
            Sales.AddPens<SaleDeliveryDetailFormView>(form, 2);
            // AddPens may return before the form's collection holds both lines. RemoveLine counts
            // the lines when it starts and waits for one fewer, so it must see 2 here or its wait
            // would aim at the wrong figure.
            AppSession.RunUntil(() => form.SaleDelivery.SaleDeliveryDetails?.Count == 2);

            // The second line, swiped open on the page, is deleted.
            AppSession.RemoveLine(page, form.SaleDelivery.SaleDeliveryDetails, 1);
            // Index 0 is the first line added, so a quantity of 5 shows that the swipe removed the
            // 2-pen line and not the other one.
            Assert.Equal(5m, form.SaleDelivery.SaleDeliveryDetails[0].Quantity);

            // No pen in stock: the user allows it when the server refuses.
            AppSession.Menu(page, "Save And Approve");
            var popup = page.FindByName<Syncfusion.XForms.PopupLayout.SfPopupLayout>("Confirmation");
            // The popup opens only after the server's refusal comes back, so this wait covers the
            // round trip; Accept answers it as the user's yes would.
            AppSession.RunUntil(() => popup.IsOpen);
            popup.PopupView.Accept();
            AppSession.WaitFor<SaleDeliveryListView>();
            // Polled, since the list gets the approved delivery after it is shown again; this test
            // makes only one delivery, so any row that is approved and numbered is it.
            AppSession.RunUntil(() => list.SaleDelivery.Any(d => d.Status == SaleDeliveryStatus.Approved && !string.IsNullOrEmpty(d.Number)));

            // Its PDF, from the delivery's own page, is saved through the phone and names the customer.
            AppSession.TapRow(list.SaleDelivery[0]);
            page = AppSession.WaitFor<SaleDeliveryFormView>();
            form = (SaleDeliveryFormViewModel)page.BindingContext;
            // The PDF is asked for only once the loaded delivery reads Approved and the form is
            // idle.
            AppSession.RunUntil(() => form.SaleDelivery?.Status == SaleDeliveryStatus.Approved && !form.IsBusy);
            var pdf = Sales.SavedPdf(page, "SaleDeliveries-");
            // "%PDF" is the header every PDF file starts with; the customer's name is then
            // searched for in the same text.
            Assert.StartsWith("%PDF", pdf);
            Assert.Contains("Acme Traders", pdf);

            // Unlocked with Revise and revised: still short, and once the user allows it, the
            // delivery is revised (the list is told so), not approved anew.
            var revised = new System.Collections.Generic.List<LorroTix.Models.SaleDelivery>();
            // The revised list is the subscriber that MessagingCenter holds weakly; it stays
            // referenced until the assertion below, so the subscription lives through the revise.
            MessagingCenter.Subscribe<SaleDeliveryFormViewModel, LorroTix.Models.SaleDelivery>(revised, "ReviseSaleDelivery", (sender, d) => revised.Add(d));
            // The first Revise only unlocks the form, and it is replaced by a new item with the
            // same text; the old item is kept to tell the two apart.
            var unlock = page.ToolbarItems.Single(t => t.Text == "Revise");
            AppSession.Menu(page, "Revise");
            // Menu needs a single item with this text, so the wait makes sure the new Revise is
            // there and the old one is gone before the second pick.
            AppSession.RunUntil(() => page.ToolbarItems.Any(t => t.Text == "Revise" && t != unlock) && !page.ToolbarItems.Contains(unlock));
            AppSession.Menu(page, "Revise");
            popup = page.FindByName<Syncfusion.XForms.PopupLayout.SfPopupLayout>("Confirmation");
            AppSession.RunUntil(() => popup.IsOpen);
            // The delivery is still one pen short of stock, so the same confirmation comes back
            // and is accepted.
            popup.PopupView.Accept();
            AppSession.WaitFor<SaleDeliveryListView>();
            // Exactly one message arrives, and the delivery it carries still has one line of 5
            // pens, as trimmed before approval.
            Assert.Equal(5m, Assert.Single(revised).SaleDeliveryDetails.Single().Quantity);
        }

        /// <summary>
        /// Worked figures: 2 pens at 40 make 80, and 10 % off leaves 72; 5 % of 72 is 3.60, which
        /// gives 75.60. Each delivery takes one pen, so its invoice line is half of that: a 4.00
        /// discount, 1.80 tax, a 36.00 net and 37.80 in all.
        /// </summary>
        [Fact]
        public void SaleOrderDeliveredInTwoPartsOffersWhatIsLeftAndItsInvoiceIsDueOnTheCustomersCreditDays()
        {
            // The order's line of two pens (80) is given 10 % in its discount box and ST (5 %) on its sale price in its taxes popup.
            var orders = Sales.ApprovedSaleOrder(line =>
            {
                AppSession.Type(line, "Discount %", 10);
                AppSession.Press(line, "Add Tax");
                // The line page holds one popup layout, the taxes popup, so Single finds it; it
                // opens on later turns of the main thread, hence the wait.
                var taxes = line.Descendants().OfType<Syncfusion.XForms.PopupLayout.SfPopupLayout>().Single();
                AppSession.RunUntil(() => taxes.IsOpen);
                // Choose and Press search the popup's own view rather than the page, so only the
                // popup's boxes and buttons are matched.
                AppSession.Choose(taxes.PopupView, "ST");
                AppSession.Choose(taxes.PopupView, "Sale Price");
                AppSession.Press(taxes.PopupView, "Add");
                taxes.PopupView.Accept();
            }, 75.60m);
            // The customer is given 30 days' credit on the web.
            var customer = (Newtonsoft.Json.Linq.JObject)AppSession.Send(HttpMethod.Get, "customers?page=1&size=1")["ModelList"][0];
            customer["CreditLimitDays"] = 30;
            AppSession.Send(HttpMethod.Put, "customers/" + customer["Id"], customer);

            // Two deliveries from the order of two pens: the first, its line tapped, takes one; the second offers the one left.
            foreach (var first in new[] { true, false })
            {
                // The order list is opened afresh each round, since the round before ended away
                // from it after approval; the order must show an Id and be idle before Create Sale
                // Delivery is picked.
                orders = (SaleOrderListViewModel)AppSession.Open<SaleOrderListView>("Sale Orders").BindingContext;
                AppSession.RunUntil(() => orders.SaleOrder.Count == 1);
                AppSession.TapRow(orders.SaleOrder[0]);
                var orderPage = AppSession.WaitFor<SaleOrderFormView>();
                var order = (SaleOrderFormViewModel)orderPage.BindingContext;
                AppSession.RunUntil(() => order.SaleOrder.Id > 0 && !order.IsBusy);
                AppSession.Menu(orderPage, "Create Sale Delivery");
                var page = AppSession.WaitFor<SaleDeliveryFormView>();
                var form = (SaleDeliveryFormViewModel)page.BindingContext;
                // The new delivery comes with an Id and the order's line. In the second round that
                // line already offers only the pen that is left.
                AppSession.RunUntil(() => form.SaleDelivery?.Id > 0 && form.SaleDelivery.SaleDeliveryDetails?.Count == 1 && !form.IsBusy);
                if (first)
                {
                    AppSession.TapRow(form.SaleDelivery.SaleDeliveryDetails[0]);
                    var linePage = AppSession.WaitFor<SaleDeliveryDetailFormView>();
                    // The form listens for the line once the line form has loaded.
                    AppSession.RunUntil(() => !form.IsBusy && ((SaleDeliveryDetailFormViewModel)linePage.BindingContext).Flag == 0);
                    AppSession.Type(linePage, "Quantity", 1);
                    AppSession.Menu(linePage, "Save");
                    // Saving returns to the delivery page; only then is the line's new quantity
                    // checked.
                    AppSession.RunUntil(() => AppSession.Shown == page);
                }
                // Both rounds must show one pen: typed in the first, and offered as what is left
                // in the second.
                Books.Shows(form.SaleDelivery.SaleDeliveryDetails.Single(), "1 pcs");
                AppSession.Menu(page, "Save And Approve");
                var popup = page.FindByName<Syncfusion.XForms.PopupLayout.SfPopupLayout>("Confirmation");
                AppSession.RunUntil(() => popup.IsOpen);
                popup.PopupView.Accept();
                AppSession.RunUntil(() => AppSession.Shown != page);
            }

            // All delivered, the order's Create Sale Delivery says so and makes none.
            orders = (SaleOrderListViewModel)AppSession.Open<SaleOrderListView>("Sale Orders").BindingContext;
            // After two approved deliveries of one pen each, the order must read Delivered.
            AppSession.RunUntil(() => orders.SaleOrder.Count == 1 && orders.SaleOrder[0].Status == SaleOrderStatus.Delivered);
            AppSession.TapRow(orders.SaleOrder[0]);
            var delivered = AppSession.WaitFor<SaleOrderFormView>();
            AppSession.RunUntil(() => ((SaleOrderFormViewModel)delivered.BindingContext).SaleOrder.Id > 0 && !((SaleOrderFormViewModel)delivered.BindingContext).IsBusy);
            // Messages shown before this pick are skipped, so an earlier toast cannot match.
            var shown = AppSession.Dialogs.Messages.Count;
            AppSession.Menu(delivered, "Create Sale Delivery");
            AppSession.WaitForToast(shown, "Nothing is left on this order to deliver.");

            // A delivery's invoice, approved, is due 30 days after its date.
            var deliveries = (SaleDeliveryListViewModel)AppSession.Open<SaleDeliveryListView>("Sale Deliveries").BindingContext;
            // Both deliveries must be listed and approved; the first row is taken, and either one
            // covers a single pen.
            AppSession.RunUntil(() => deliveries.SaleDelivery.Count == 2 && deliveries.SaleDelivery.All(d => d.Status == SaleDeliveryStatus.Approved));
            AppSession.TapRow(deliveries.SaleDelivery[0]);
            var deliveryPage = AppSession.WaitFor<SaleDeliveryFormView>();
            var delivery = (SaleDeliveryFormViewModel)deliveryPage.BindingContext;
            AppSession.RunUntil(() => delivery.SaleDelivery?.Status == SaleDeliveryStatus.Approved && !delivery.IsBusy);
            AppSession.Menu(deliveryPage, "Create Sale Invoice");
            var invoicePage = AppSession.WaitFor<SaleInvoiceFormView>();
            var invoice = (SaleInvoiceFormViewModel)invoicePage.BindingContext;
            // The invoice form is built from the delivery's one line; its figures are read only
            // once that line is there and the form is idle.
            AppSession.RunUntil(() => invoice.SaleInvoice?.SaleInvoiceDetails?.Count == 1 && !invoice.IsBusy);
            // Its line of one pen, half the order's, shows half its discount, tax and net.
            Books.Shows(invoice.SaleInvoice.SaleInvoiceDetails[0], "4.00", "1.80", "36.00");
            AppSession.Menu(invoicePage, "Save And Approve");
            AppSession.RunUntil(() => AppSession.Shown != invoicePage);
            var invoices = (SaleInvoiceListViewModel)AppSession.Open<SaleInvoiceListView>("Sale Invoices").BindingContext;
            AppSession.RunUntil(() => invoices.SaleInvoice.Count == 1 && invoices.SaleInvoice[0].Status == SaleInvoiceStatus.Approved);
            // The list must show today's date, a due date 30 days on from the credit days set
            // above, and 37.80 (the 36.00 net plus 1.80 tax).
            Books.Shows(invoices.SaleInvoice[0], DateTime.Today.ToString("dd-MM-yyyy"), DateTime.Today.AddDays(30).ToString("dd-MM-yyyy"), "37.80");
        }

        /// <summary>
        /// The documents are entered on the server, but the deletes are done on the phone's list
        /// pages; each delete must end in the in-use toast with every row still listed.
        /// </summary>
        [Fact]
        public void CustomerVendorAndProductThatADocumentNamesAreKeptOnDelete()
        {
            AppSession.SignIn();
            Books.Masters();
            var customer = (int)AppSession.Send(HttpMethod.Get, "customers?page=1&size=1")["ModelList"][0]["Id"];
            var vendor = (int)AppSession.Send(HttpMethod.Get, "vendors?page=1&size=1")["ModelList"][0]["Id"];
            var product = (int)AppSession.Send(HttpMethod.Get, "products?page=1&size=1")["ModelList"][0]["Id"];
            var contact = Ledgers.Vendor("Paper Mills");
            var bank = (int)AppSession.Post("accounts", new { Name = "City Bank", Code = "1002", AccountTypeId = 112, AccountGroup = 10, IsActive = true, BankAccount = new { AccountNumber = "0042-7", BankName = "City Bank" } })["Id"];
            // GST ends up on the invoice line and VAT on the product, so each tax is in use by a
            // different record.
            int Tax(string name) => (int)AppSession.Post("taxes", new { Name = name, Rate = 17, In = true, Out = true, AccountInId = 1, AccountOutId = 1 }, company: true)["Id"];
            var (lineTax, productTax) = (Tax("GST"), Tax("VAT"));
            // A sale invoice (its line taxed), a purchase order and an expense (its contact, paid from the bank account), entered on the web, name them,
            AppSession.Post("SaleInvoices", new { CustomerId = customer, Date = DateTime.Today, SaleInvoiceDetails = new[] { new { ProductId = product, Quantity = 1, Taxes = new[] { new { TaxId = lineTax } } } } });
            AppSession.Post("PurchaseOrders", new { VendorId = vendor, Date = DateTime.Today });
            AppSession.Post("Expenses", new { ContactId = contact, AccountId = bank, Date = DateTime.Today });
            // and the product its sale tax.
            var pen = AppSession.Send(HttpMethod.Get, "products/" + product);
            pen["SaleTaxes"] = Newtonsoft.Json.Linq.JArray.FromObject(new[] { new { TaxId = productTax } });
            AppSession.Send(HttpMethod.Put, "products/" + product, pen);

            // Each list's rows, swiped and deleted, tell the user they are in use and stay.
            void Kept<TPage>(string menu, Func<dynamic, System.Collections.IList> rows, int count = 1) where TPage : Page
            {
                // Each list's view model and collection property differ, so rows reads the
                // collection through dynamic; count is the number of rows expected both before and
                // after the deletes.
                var page = AppSession.Open<TPage>(menu);
                var lines = rows(page.BindingContext);
                // Waiting for the count and an idle view model makes sure the rows have loaded
                // before any swipe.
                AppSession.RunUntil(() => lines.Count == count && !((dynamic)page.BindingContext).IsBusy);
                for (var i = 0; i < count; i++)
                {
                    var from = AppSession.Dialogs.Messages.Count;
                    // With kept set, RemoveLine returns without waiting for a row to go, so the
                    // toast is what shows the delete was tried and refused. Since the rows stay,
                    // index i still points at the next one.
                    AppSession.RemoveLine(page, lines, i, kept: true);
                    AppSession.WaitForToast(from, "Unable to delete, data is in use.");
                }
                Assert.Equal(count, lines.Count);
            }
            Kept<CustomerListView>("Customers", m => m.Customers);
            // Vendors and Taxes each expect two rows, and every one of them must stay.
            Kept<VendorListView>("Vendors", m => m.Vendors, 2);
            Kept<ProductListView>("Products", m => m.Products);
            Kept<BankAccountListView>("Bank Accounts", m => m.BankAccount);
            Kept<TaxesListView>("Taxes", m => m.Taxes, 2);
        }

        /// <summary>
        /// Worked figures: 4 pens come to 120, so 30 each. 10 % off is 12, and 6 more makes 102.
        /// Removing the 10 % leaves 120 − 6 = 114, and a price of 20 makes 4 × 20 = 80.
        /// </summary>
        [Fact]
        public void DiscountsAddedOnThePurchaseOrderLineComeBackToTheLine()
        {
            AppSession.SignIn();
            AppSession.Post("Discounts", new { Name = "Trade", IsActive = true }, company: true);
            Books.Masters();
            AppSession.Open<PurchaseOrderListView>("Purchase Orders");
            AppSession.Menu(AppSession.Shown, "Add");
            var page = AppSession.WaitFor<PurchaseOrderFormView>();
            AppSession.RunUntil(() => ((PurchaseOrderFormViewModel)page.BindingContext).VendorList?.Count == 1);
            AppSession.Press(page, "Add Product Detail");
            var linePage = AppSession.WaitFor<PurchaseOrderDetailFormView>();
            var line = (PurchaseOrderDetailFormViewModel)linePage.BindingContext;
            // A product list of one and a Flag of 0 mark the line form as loaded before the
            // product is picked.
            AppSession.RunUntil(() => line.ProductList?.Count == 1 && line.Flag == 0);
            AppSession.Choose(linePage, "Pen");
            AppSession.Type(linePage, "Quantity", 4);
            // The gross is polled, since the line works it out after the typed entry is left.
            AppSession.RunUntil(() => line.PurchaseOrderDetail.GrossAmount == 120);

            // Two discounts: 10% in the line's discount box, then 6 off from the discount button's form.
            Sales.TwoDiscounts(linePage);
            AppSession.RunUntil(() => line.PurchaseOrderDetail.Discounts.Count == 2);
            Assert.Equal(102, line.PurchaseOrderDetail.NetAmount);
            // The "+" used later must still be visible after the discount box has been used.
            Assert.True(Sales.PlusShown(linePage), "the + hid with the discount box");

            // Saved, opened again from its row, the 10 % swiped off its list: the line page shows 120 less the 6 left.
            AppSession.Menu(linePage, "Save");
            AppSession.RunUntil(() => AppSession.Shown == page);
            AppSession.TapRow(((PurchaseOrderFormViewModel)page.BindingContext).PurchaseOrder.PurchaseOrderDetails[0]);
            linePage = AppSession.WaitFor<PurchaseOrderDetailFormView>();
            line = (PurchaseOrderDetailFormViewModel)linePage.BindingContext;
            // The view model is checked on Flags here, not Flag as above; the swipe waits until it
            // reads 0.
            AppSession.RunUntil(() => line.Flags == 0);
            AppSession.RemoveLine(linePage, line.PurchaseOrderDetail.Discounts, 0);
            // The new net of 114 is looked for as a visible label on the page, not in the view
            // model.
            AppSession.RunUntil(() => linePage.Descendants().OfType<Label>().Any(l => l.Text == "114" && AppSession.Visible(l)));
            // A price of 20 from the "+" takes the place of both: 4 pens at 20.
            Sales.TradeDiscount(linePage, "dp", "Discount in price", 20);
            AppSession.RunUntil(() => linePage.Descendants().OfType<Label>().Any(l => l.Text == "80" && AppSession.Visible(l)));
        }
    }
}
