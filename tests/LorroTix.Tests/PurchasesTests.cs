/*
 * Drives the app's purchase pages end to end against the server. Each test signs in, enters master
 * data on the web through AppSession.Post, pulls it into the app with a sync, then works the pages
 * through their own controls and waits with RunUntil for the view models to catch up. Books
 * gathers the shared steps: Masters follows SignIn, and other web records (accounts, taxes,
 * products) are posted before Masters so its sync takes them. Results are checked on the view
 * models, on the labels the lists render, and on what the server returns for the saved document.
 */
using System;
using System.Linq;
using System.Net.Http;
using LorroTix.Enumerations;
using LorroTix.Helper;
using LorroTix.ViewModels;
using LorroTix.Views;
using LorroTix.Views.Sync;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using Xunit;

namespace LorroTix.Tests
{
    /// <summary>Steps the sales-return/payment and purchase tests share.</summary>
    static class Books
    {
        /// <summary>A customer, a vendor and a product entered on the web, then Sync tapped so the app holds them.</summary>
        public static void Masters(decimal creditLimit = 0)
        {
            // Customer and vendor take the currency the app's settings hold, so they match the
            // company currency the documents use.
            var currency = new SettingsService().CurrencyIdSetting;
            AppSession.Post("customers", new { Name = "Asif Traders", IsActive = true, CurrencyId = currency, CreditLimit = creditLimit });
            AppSession.Post("vendors", new { Name = "Paper Mill", IsActive = true, CurrencyId = currency, CreditLimit = creditLimit });
            AppSession.Post("Products", new { Name = "Pen", Code = "P-1", IsActive = true, IsForSale = true, IsForPurchase = true, SalePrice = 50, PurchasePrice = 30, Symbol = "pcs", ProductType = 1 });
            AppSession.Open<SyncView>("Sync");
            // A sync still running (the one sign-in starts, or an earlier app's) drops this one unseen: wait for it.
            var running = typeof(LorroTix.SQLLIteDB.SQLLiteHelper).GetField("instanceLock", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
            // The static field is private, so it is read through reflection on each poll; the sync
            // below starts only once it reads false.
            AppSession.RunUntil(() => !(bool)running.GetValue(null));
            // The dialog count is taken before tapping, so WaitForToast looks only at messages
            // shown after this point, not at an earlier sync's toast.
            var shown = AppSession.Dialogs.Messages.Count;
            AppSession.Menu(AppSession.Shown, "Sync all");
            AppSession.WaitForToast(shown, "Synchronization Completed");
        }

        /// <summary>Asserts that the shown page's list built this row with labels (plain or formatted) showing each text.</summary>
        public static void Shows(object row, params string[] texts) =>
            Assert.Superset(texts.ToHashSet(), AppSession.Shown.Descendants().OfType<SfListView>().First(l => (l.ItemsSource as System.Collections.IList)?.Contains(row) == true)
                .Descendants().OfType<Label>().Where(l => l.BindingContext == row).Select(l => l.FormattedText?.ToString() ?? l.Text).ToHashSet());

        /// <summary>Asserts that the document page's head (its contact box, date picker, series and group boxes) is locked.</summary>
        public static void HeadLocked(Page page) =>
            Assert.Equal(4, page.Descendants().OfType<VisualElement>().Count(v => (v is Syncfusion.SfAutoComplete.XForms.SfAutoComplete || v is Syncfusion.XForms.ComboBox.SfComboBox || v is DatePicker) && !v.IsEnabled));

        /// <summary>A cash account of the branch, entered on the web (before Masters, whose sync pulls it); returns its id.</summary>
        public static int CashAccount(string name = "Cash in hand", string code = "1001")
        {
            var settings = new SettingsService();
            // The returned value is the Id field of the server's reply for the new account. The
            // type and group numbers are passed through as they stand.
            return (int)AppSession.Post("accounts", new { Name = name, Code = code, AccountTypeId = 111, AccountGroup = 10, CurrencyId = settings.CurrencyIdSetting, IsActive = true, IncludeHomeCurrency = false })["Id"];
        }

        /// <summary>
        /// On a new document's page, through its own controls: picks the vendor, adds a line for each
        /// amount with the button addLine (fill fills the line's page, whose Save is then tapped) and
        /// uploads a photo with the button upload, which the page then lists.
        /// </summary>
        public static void Fill(Page page, string vendor, string addLine, Action<Page, decimal> fill, string upload, params decimal[] amounts)
        {
            // The vendor is picked before any line is added.
            AppSession.Choose(page, vendor);
            foreach (var amount in amounts)
            {
                AppSession.Press(page, addLine);
                // Pressing the button navigates, so the loop waits for the line's page to replace
                // the document page before filling it.
                AppSession.RunUntil(() => AppSession.Shown != page);
                var line = AppSession.Shown;
                fill(line, amount);
                AppSession.Menu(line, "Save");
                // The loop waits until the document page is back before the next amount; otherwise
                // the next Press would land on the line's page.
                AppSession.RunUntil(() => AppSession.Shown == page);
            }
            var photo = AppSession.UploadPhoto(page, upload);
            // UploadPhoto returns the text the page lists for the photo, and the wait ends once a
            // label shows it.
            AppSession.RunUntil(() => page.Descendants().OfType<Label>().Any(l => l.Text == photo));
        }

        /// <summary>Asserts the server holds the document approved, for the vendor, with two lines.</summary>
        public static void Held(string route, int id, int vendor, string details)
        {
            var held = AppSession.Send(HttpMethod.Get, route + "/" + id);
            // All three values are compared as one tuple, so a failure reports status, vendor and
            // line count together. Exactly two detail lines are expected.
            Assert.Equal(("Approved", vendor, 2), ((string)held["Status"], (int)held["VendorId"], held[details].Count()));
        }

        /// <summary>A purchase order of the synced product entered on its page and approved from the menu; returns the order list.</summary>
        public static PurchaseOrderListViewModel PurchaseOrder(decimal quantity)
        {
            var list = (PurchaseOrderListViewModel)AppSession.Open<PurchaseOrderListView>("Purchase Orders").BindingContext;
            AppSession.Menu(AppSession.Shown, "Add");
            var page = AppSession.WaitFor<PurchaseOrderFormView>();
            var form = (PurchaseOrderFormViewModel)page.BindingContext;
            Books.Fill(page, "Paper Mill", "Add Product Detail", (line, amount) =>
            {
                // The line page's controls are touched only after its view model's Flag reads 0.
                AppSession.RunUntil(() => ((PurchaseOrderDetailFormViewModel)line.BindingContext).Flag == 0);
                AppSession.Choose(line, "Pen");
                AppSession.Type(line, "Quantity", amount);
            }, "Attachments", quantity);
            // The price comes from the product's PurchasePrice of 30 posted in Masters; for
            // example, a quantity of 3 gives 90.
            Assert.Equal(30 * quantity, form.PurchaseOrder.NetAmount);

            AppSession.Menu(page, "Save And Approve");
            AppSession.WaitFor<PurchaseOrderListView>();
            // Approval is done on the server, so the list is polled until a row reports Approved.
            AppSession.RunUntil(() => list.PurchaseOrder.Any(r => r.Status == PurchaseOrderStatus.Approved));
            return list;
        }
    }

    /// <summary>Vendors, vendor categories, purchase orders, receipts and invoices.</summary>
    public class PurchasesTests
    {
        [Fact]
        public void VendorAddedShowsInTheListAndEditsAndDeletes()
        {
            AppSession.SignIn();
            // A vendor category entered on the web, which the app holds once synced (after the sign-in's sync).
            var category = (int)AppSession.Post("VendorCategories", new { Name = "Stationers" }, company: true)["Id"];
            // This is the same wait on the helper's private lock as in Masters: a sync started
            // while one is running would be dropped.
            AppSession.RunUntil(() => !(bool)typeof(LorroTix.SQLLIteDB.SQLLiteHelper).GetField("instanceLock", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null));
            AppSession.Sync();
            var list = (VendorListViewModel)AppSession.Open<VendorListView>("Vendors").BindingContext;
            AppSession.Menu(AppSession.Shown, "Add");
            var page = AppSession.WaitFor<VendorFormView>();
            var form = (VendorFormViewModel)page.BindingContext;
            // Typing waits until the form has loaded its series list.
            AppSession.RunUntil(() => form.SeriesList != null);
            AppSession.Type(page, "Vendor Name", "Paper Mill");
            AppSession.Menu(page, "Save");
            AppSession.WaitFor<VendorListView>();
            // The wait also needs a non-empty Code, which the new row gets only once saved.
            AppSession.RunUntil(() => list.Vendors.Any(v => v.Name == "Paper Mill" && !string.IsNullOrEmpty(v.Code)));
            // The web files it under the category, stored by its id alone: the form opens with it picked.
            var filed = AppSession.Send(HttpMethod.Get, "vendors/" + list.Vendors.Single().Id);
            filed["VendorCategoryId"] = category;
            AppSession.Send(HttpMethod.Put, "vendors/" + filed["Id"], filed);

            AppSession.TapRow(list.Vendors.Single());
            page = AppSession.WaitFor<VendorFormView>();
            form = (VendorFormViewModel)page.BindingContext;
            // All three must hold: the form is in edit mode, shows the saved name, and has picked
            // the category by its id alone.
            AppSession.RunUntil(() => form.PageTitle == "Edit Vendor" && form.Vendor.Name == "Paper Mill" && form.SelectedVendorCategory?.Id == category);
            AppSession.Type(page, "Vendor Name", "Paper Mill Ltd");
            AppSession.Menu(page, "Save");
            AppSession.WaitFor<VendorListView>();
            // Count 1 shows the edit changed the row instead of adding a second vendor.
            AppSession.RunUntil(() => list.Vendors.Count == 1 && list.Vendors[0].Name == "Paper Mill Ltd");

            AppSession.RemoveLine(AppSession.Shown, list.Vendors, 0);
            // Removing the only row leaves the list empty, which the view model reports through
            // NoRecordExist.
            AppSession.RunUntil(() => list.NoRecordExist);
        }

        [Fact]
        public void VendorCategoriesListTheCompanysCategoriesAndDeleteOne()
        {
            AppSession.SignIn();
            AppSession.Post("VendorCategories", new { Name = "Stationers" }, company: true);
            var list = (VendorCategoryListViewModel)AppSession.Open<VendorCategoryListView>("Vendor Categories").BindingContext;
            // The category posted on the web shows in the app's list without a sync.
            AppSession.RunUntil(() => list.VendorCategory.Any(c => c.Name == "Stationers"));
            AppSession.RemoveLine(AppSession.Shown, list.VendorCategory, 0);
        }

        [Fact]
        public void PurchaseOrderSavedAndApprovedShowsInTheList()
        {
            AppSession.SignIn();
            Books.Masters();
            var list = Books.PurchaseOrder(3);
            // Single also requires that exactly one order exists: 3 pens at 30 give 90.
            Assert.Equal(90, list.PurchaseOrder.Single().NetAmount);
        }

        [Fact]
        public void PurchaseReceiptSavedAndApprovedShowsInTheList()
        {
            AppSession.SignIn();
            Books.Masters();
            var list = (PurchaseReceiptListViewModel)AppSession.Open<PurchaseReceiptListView>("Purchase Receipts").BindingContext;
            AppSession.Menu(AppSession.Shown, "Add");
            var page = AppSession.WaitFor<PurchaseReceiptFormView>();
            var form = (PurchaseReceiptFormViewModel)page.BindingContext;
            Books.Fill(page, "Paper Mill", "Add Product Detail", (line, quantity) =>
            {
                AppSession.RunUntil(() => ((PurchaseReceiptDetailFormViewModel)line.BindingContext).Flag == 0);
                AppSession.Choose(line, "Pen");
                AppSession.Type(line, "Quantity", quantity);
            }, "Upload Attachment", 4, 5, 6);
            // Removing index 1 drops the 5-pen line, which leaves 4 and 6 in that order.
            AppSession.RemoveLine(page, form.PurchaseReceipt.PurchaseReceiptDetails, 1);
            Assert.Equal(new[] { 4m, 6m }, form.PurchaseReceipt.PurchaseReceiptDetails.Select(d => d.Quantity.Value));
            // The kept line's row shows its product and quantity.
            Books.Shows(form.PurchaseReceipt.PurchaseReceiptDetails[1], "Pen", "Qty", "6 pcs");

            // The photo's row options: "Download", then "Delete".
            AppSession.DownloadThenDelete(page.Descendants().OfType<SfListView>().Single(l => l.ItemsSource == form.PurchaseReceipt.Attachments));
            // The row's Delete takes the photo off the receipt before it is saved.
            AppSession.RunUntil(() => form.PurchaseReceipt.Attachments.Count == 0);

            AppSession.Menu(page, "Save And Approve");
            AppSession.WaitFor<PurchaseReceiptListView>();
            AppSession.RunUntil(() => list.PurchaseReceipt.Any(r => r.Status == PurchaseReceiptStatus.Approved));
            // The server must hold two lines, the 4 and the 6, under the vendor the form picked.
            Books.Held("PurchaseReceipts", list.PurchaseReceipt[0].Id, form.SelectedVendor.Id, "PurchaseReceiptDetails");
        }

        [Fact]
        public void PurchaseInvoiceSavedWithoutApprovalIsApprovedFromItsForm()
        {
            AppSession.SignIn();
            AppSession.Post("taxes", new { Name = "Goods and Services Tax", Abbreviation = "GST", Rate = 10, Out = true, AccountOutId = 1 }, company: true);
            // Ink comes in batches B-1 and B-2 (B-1 expires first); two warehouses, added on their page.
            var ink = (int)AppSession.Post("Products", new { Name = "Ink", Code = "I-1", IsActive = true, IsForSale = true, IsForPurchase = true, SalePrice = 50, PurchasePrice = 30, Symbol = "pcs", ProductType = 1, HasBatch = true })["Id"];
            // Integer division names them: 10 / 10 gives B-1 and 20 / 10 gives B-2, and B-1
            // expires ten days sooner.
            foreach (var days in new[] { 10, 20 })
            {
                AppSession.Post("batches", new { ProductId = ink, BatchDisplayName = "B-" + days / 10, ExpiryDate = DateTime.Today.AddDays(days) });
            }
            Inventory.Warehouses("Main store", "Back store");
            Books.Masters();
            var list = (PurchaseInvoiceListViewModel)AppSession.Open<PurchaseInvoiceListView>("Purchase Invoices").BindingContext;
            AppSession.Menu(AppSession.Shown, "Add");
            var page = AppSession.WaitFor<PurchaseInvoiceFormView>();
            var form = (PurchaseInvoiceFormViewModel)page.BindingContext;
            Books.Fill(page, "Paper Mill", "Add Product Detail", (line, quantity) =>
            {
                AppSession.RunUntil(() => ((PurchaseInvoiceDetailFormViewModel)line.BindingContext).Flag == 0);
                AppSession.Choose(line, "Ink");
                // The 2 go into B-1 (the box's own pick), the 3 into B-2 and the Back store.
                AppSession.Choose(line, quantity == 2 ? "B-1" : "B-2");
                if (quantity == 3)
                {
                    AppSession.Choose(line, "Back store");
                }
                AppSession.Type(line, "Quantity", quantity);
                if (quantity == 2)
                {
                    // "%" switches the discount to a percentage: 2 × 30 = 60, less 10 % (6) gives
                    // the 54 the row shows.
                    AppSession.Choose(line, "%");
                    AppSession.Type(line, "Discount %", 10);
                }
            }, "Attachments", 2, 3);
            // The first line's row shows the 10 % taken off on its page.
            Books.Shows(form.PurchaseInvoice.PurchaseInvoiceDetails[0], "Ink", "30.00", "6", "54.00");
            // The second line, tapped, takes a 10 % tax on its price in its page's taxes popup: its row and the bill's footer show
            // the 9.00 tax and a total of 153.00; tapped again and the tax swiped off, the footer shows no tax and 144.00.
            var taxed = form.PurchaseInvoice.PurchaseInvoiceDetails[1];
            // This helper opens the taxed line's page, presses the given button and waits for the
            // taxes popup to open and its view model to stop being busy. It returns the popup's
            // tax list.
            SfListView Taxes(string button)
            {
                AppSession.TapRow(taxed);
                AppSession.RunUntil(() => (AppSession.Shown.BindingContext as PurchaseInvoiceDetailFormViewModel)?.Flag == 0);
                AppSession.Press(AppSession.Shown, button);
                var popup = AppSession.Shown.FindByName<Syncfusion.XForms.PopupLayout.SfPopupLayout>("purchaseTaxesPopupLayout");
                AppSession.RunUntil(() => popup.IsOpen && !((PurchaseInvoiceDetailFormViewModel)popup.BindingContext).IsBusy);
                return popup.PopupView.Descendants().OfType<SfListView>().Single();
            }
            // Save waits until the bill's own page is shown again.
            void Save()
            {
                AppSession.Menu(AppSession.Shown, "Save");
                AppSession.RunUntil(() => AppSession.Shown == page);
            }
            // The footer is read from the labels bound to the form's view model, not to a line.
            string[] Footer() => page.Descendants().OfType<Label>().Where(l => l.BindingContext == form).Select(l => l.FormattedText?.ToString() ?? l.Text).ToArray();
            // The second line is 3 × 30 = 90, so 10 % GST on its price is 9. The footer total is
            // 54 + 90 + 9 = 153.
            var taxes = Taxes("Add Tax");
            AppSession.Choose(taxes.Parent, "GST");
            AppSession.Choose(taxes.Parent, "Purchase Price");
            AppSession.Press(taxes.Parent, "Add");
            AppSession.RunUntil(() => taxed.Taxes.Count == 1);
            Assert.Equal(new[] { "GST", "(10%)", "On Purchase Price" }, taxes.Descendants().OfType<Label>().Select(l => l.Text));
            Save();
            Books.Shows(taxed, "Ink", "Tax Amount", "9.00");
            Assert.Contains("9.00", Footer());
            Assert.Contains("153.00", Footer());
            taxes = Taxes("Change Tax");
            // A swipe offset of -200 opens the row's swipe view, whose Delete then removes the
            // tax.
            taxes.SwipeItem(taxed.Taxes[0], -200);
            AppSession.TapText(taxes.SwipeView, "Delete");
            AppSession.RunUntil(() => taxed.Taxes.Count == 0);
            Save();
            Assert.DoesNotContain("9.00", Footer());
            // With the tax gone the total drops to 54 + 90 = 144.
            Assert.Contains("144.00", Footer());
            // The vendor id is kept now because form is replaced after the page closes.
            var vendor = form.SelectedVendor.Id;
            AppSession.Menu(page, "Save And Close");
            AppSession.RunUntil(() => AppSession.Shown != page);
            list = (PurchaseInvoiceListViewModel)AppSession.Open<PurchaseInvoiceListView>("Purchase Invoices").BindingContext;
            // Save And Close stores the bill without approving it, so it lists as Saved.
            AppSession.RunUntil(() => list.PurchaseInvoice.Count == 1 && list.PurchaseInvoice[0].Status == PurchaseInvoiceStatus.Saved);

            AppSession.TapRow(list.PurchaseInvoice[0]);
            page = AppSession.WaitFor<PurchaseInvoiceFormView>();
            form = (PurchaseInvoiceFormViewModel)page.BindingContext;
            // Approve is pressed only once the bill has loaded with its id and the form is idle.
            AppSession.RunUntil(() => form.PurchaseInvoice?.Id > 0 && !form.IsBusy);
            AppSession.Menu(page, "Approve");
            AppSession.WaitFor<PurchaseInvoiceListView>();
            AppSession.RunUntil(() => list.PurchaseInvoice.Count == 1 && list.PurchaseInvoice[0].Status == PurchaseInvoiceStatus.Approved && list.PurchaseInvoice[0].NetAmount == 144);
            Books.Held("PurchaseInvoices", list.PurchaseInvoice[0].Id, vendor, "PurchaseInvoiceDetails");
            // PI-00001 is the number the first purchase invoice gets.
            Books.Shows(list.PurchaseInvoice[0], "PI-00001", "Paper Mill", "PKR", "144.00");

            // The list's payment reminder (swipe, its tile) sends the bill's PDF.
            var bills = AppSession.Shown.Descendants().OfType<SfListView>().Single(l => l.ItemsSource == list.PurchaseInvoice);
            // Swiping the row by -200 shows its swipe tiles, among them the reminder.
            bills.SwipeItem(list.PurchaseInvoice[0], -200);
            AppSession.TapText(bills.SwipeView, "Payment Reminder");
            // The ISave service resolves to the host's FileSave, whose LastPath records the file
            // the reminder wrote.
            var phone = (LorroTix.Host.FileSave)DependencyService.Get<LorroTix.Models.ISave>();
            AppSession.RunUntil(() => phone.LastPath?.EndsWith("PurchaseInvoice-PI-00001-Paper Mill.pdf") == true);
            // A PDF file starts with the "%PDF" header.
            Assert.StartsWith("%PDF", System.IO.File.ReadAllText(phone.LastPath));

            // A sale line's stock of Ink: 2 in B-1 (its first pick), 3 in B-2, none of it in the Main store and 3 in the Back store.
            var sale = Sales.NewLine<SaleInvoiceListView, SaleInvoiceFormView, SaleInvoiceDetailFormView>("Sale Invoices", "Ink").Line;
            // Stock waits for the line's label to show that quantity of pcs.
            void Stock(string quantity) => AppSession.RunUntil(() => sale.Descendants().OfType<Label>().Any(l => l.FormattedText?.ToString() == "Available qty: " + quantity + " pcs"));
            // With no other pick made, the line starts on B-1, which holds the 2 pens.
            Stock("2.0");
            // Each pick changes the batch or the warehouse the figure is for. The 3 pens of B-2
            // all went to the Back store, so the Main store shows 0.
            foreach (var (box, quantity) in new[] { ("B-2", "3.0"), ("Main store", "0"), ("Back store", "3.0") })
            {
                AppSession.Choose(sale, box);
                Stock(quantity);
            }
        }

        [Fact]
        public void PurchaseOrderReceivedAndBilledFromItsReceiptIsCompleted()
        {
            AppSession.SignIn();
            Books.Masters();
            var orders = Books.PurchaseOrder(3);
            AppSession.TapRow(orders.PurchaseOrder.Single());
            var page = AppSession.WaitFor<PurchaseOrderFormView>();
            var order = (PurchaseOrderFormViewModel)page.BindingContext;
            // The order must be loaded with its id before its menu can create a receipt from it.
            AppSession.RunUntil(() => order.PurchaseOrder.Id > 0 && !order.IsBusy);
            AppSession.Menu(page, "Create Good Receiving");
            var receiptPage = AppSession.WaitFor<PurchaseReceiptFormView>();
            var receipt = (PurchaseReceiptFormViewModel)receiptPage.BindingContext;
            // The receipt page opens with an id already set and one line, which carries the
            // order's 3 pens.
            AppSession.RunUntil(() => receipt.PurchaseReceipt?.Id > 0 && receipt.PurchaseReceipt.PurchaseReceiptDetails?.Count == 1 && !receipt.IsBusy);
            AppSession.Menu(receiptPage, "Save And Approve");
            AppSession.RunUntil(() => AppSession.Shown != receiptPage);

            // The receipt's bill, priced from the order.
            var receipts = (PurchaseReceiptListViewModel)AppSession.Open<PurchaseReceiptListView>("Purchase Receipts").BindingContext;
            AppSession.RunUntil(() => receipts.PurchaseReceipt.Count == 1 && receipts.PurchaseReceipt[0].Status == PurchaseReceiptStatus.Approved);
            AppSession.TapRow(receipts.PurchaseReceipt[0]);
            receiptPage = AppSession.WaitFor<PurchaseReceiptFormView>();
            receipt = (PurchaseReceiptFormViewModel)receiptPage.BindingContext;
            // The reopened receipt must read Approved before the bill can be made from it.
            AppSession.RunUntil(() => receipt.PurchaseReceipt?.Status == PurchaseReceiptStatus.Approved && !receipt.IsBusy);
            AppSession.Menu(receiptPage, "Create Purchase Invoice");
            var billPage = AppSession.WaitFor<PurchaseInvoiceFormView>();
            var bill = (PurchaseInvoiceFormViewModel)billPage.BindingContext;
            AppSession.RunUntil(() => bill.PurchaseInvoice?.PurchaseInvoiceDetails?.Count == 1 && !bill.IsBusy);
            // The price comes from the order, not typed: 3 × 30 = 90.
            Assert.Equal(30m, bill.PurchaseInvoice.PurchaseInvoiceDetails[0].Price);
            Assert.Equal(90m, bill.PurchaseInvoice.NetAmount);
            AppSession.Menu(billPage, "Save And Approve");
            // Back on the receipt's page, as it was, a second bill is refused with the toast, and none is made.
            AppSession.RunUntil(() => AppSession.Shown == receiptPage);
            // The dialog count is taken before the second attempt, so only the toast it raises is
            // matched.
            var said = AppSession.Dialogs.Messages.Count;
            AppSession.Menu(receiptPage, "Create Purchase Invoice");
            AppSession.WaitForToast(said, "Nothing is left on this receipt to invoice.");
            var bills = (PurchaseInvoiceListViewModel)AppSession.Open<PurchaseInvoiceListView>("Purchase Invoices").BindingContext;
            // Exactly one bill exists, so the refused attempt made none.
            AppSession.RunUntil(() => bills.PurchaseInvoice.Count == 1 && bills.PurchaseInvoice[0].Status == PurchaseInvoiceStatus.Approved && bills.PurchaseInvoice[0].NetAmount == 90);

            // The receipt, all billed, is listed Invoiced; opened, it offers no second bill.
            receipts = (PurchaseReceiptListViewModel)AppSession.Open<PurchaseReceiptListView>("Purchase Receipts").BindingContext;
            AppSession.RunUntil(() => receipts.PurchaseReceipt.Count == 1 && receipts.PurchaseReceipt[0].Status == PurchaseReceiptStatus.Invoiced);
            Books.Shows(receipts.PurchaseReceipt[0], "Invoiced");
            AppSession.TapRow(receipts.PurchaseReceipt[0]);
            receiptPage = AppSession.WaitFor<PurchaseReceiptFormView>();
            receipt = (PurchaseReceiptFormViewModel)receiptPage.BindingContext;
            // Once fully invoiced, the receipt page drops the Create Purchase Invoice toolbar
            // item.
            AppSession.RunUntil(() => receipt.PurchaseReceipt?.Status == PurchaseReceiptStatus.Invoiced && !receipt.IsBusy && receiptPage.ToolbarItems.All(t => t.Text != "Create Purchase Invoice"));

            // The order, received, is offered and takes Completed.
            orders = (PurchaseOrderListViewModel)AppSession.Open<PurchaseOrderListView>("Purchase Orders").BindingContext;
            AppSession.RunUntil(() => orders.PurchaseOrder.Count == 1);
            AppSession.TapRow(orders.PurchaseOrder.Single());
            page = AppSession.WaitFor<PurchaseOrderFormView>();
            order = (PurchaseOrderFormViewModel)page.BindingContext;
            // The order reads Received and offers Completed only after its receipt.
            AppSession.RunUntil(() => order.PurchaseOrder.Status == PurchaseOrderStatus.Received && order.ShowCompletedButton && !order.IsBusy);
            // All received, its Create Good Receiving says so and makes none.
            var shown = AppSession.Dialogs.Messages.Count;
            AppSession.Menu(page, "Create Good Receiving");
            AppSession.WaitForToast(shown, "Nothing is left on this order to receive.");
            // The server still holds a single receipt, so the refused receiving made none.
            Assert.Single(AppSession.Send(HttpMethod.Get, "PurchaseReceipts?page=1&size=10")["ModelList"]);
            AppSession.Menu(page, "Completed");
            AppSession.WaitFor<PurchaseOrderListView>();
            AppSession.RunUntil(() => orders.PurchaseOrder.Count == 1 && orders.PurchaseOrder[0].Status == PurchaseOrderStatus.Completed);
        }

        [Fact]
        public void PurchaseInvoiceFromAnOrderOverTheCreditLimitIsApprovedOnceTheUserAccepts()
        {
            AppSession.SignIn();
            // Both masters get a credit limit of 50.
            Books.Masters(creditLimit: 50);
            // 2 pens at 30 make a 60 bill, 10 over the limit.
            var orders = Books.PurchaseOrder(2);
            AppSession.TapRow(orders.PurchaseOrder.Single());
            var orderPage = AppSession.WaitFor<PurchaseOrderFormView>();
            AppSession.RunUntil(() => ((PurchaseOrderFormViewModel)orderPage.BindingContext).PurchaseOrder.Id > 0);
            AppSession.Menu(orderPage, "Create Purchase Invoice");
            var page = AppSession.WaitFor<PurchaseInvoiceFormView>();
            var form = (PurchaseInvoiceFormViewModel)page.BindingContext;
            AppSession.RunUntil(() => form.PurchaseInvoice?.PurchaseInvoiceDetails?.Count == 1 && form.PurchaseInvoice.NetAmount == 60);

            // 60 owed to a vendor with a limit of 50: the server refuses, the popup asks, the user accepts.
            AppSession.Menu(page, "Save And Approve");
            // The toolbar item carries the confirmation popup as its CommandParameter, which is
            // how the test finds it.
            var confirmation = (Syncfusion.XForms.PopupLayout.SfPopupLayout)page.ToolbarItems.First(t => t.Text == "Save And Approve").CommandParameter;
            AppSession.RunUntil(() => confirmation.IsOpen);
            Assert.Contains("greater than vendor credit limit 50", form.ConfirmationPopupContent);
            // Allow accepts the overrun, and the bill is saved and approved anyway.
            AppSession.Press(confirmation.PopupView, "Allow");
            AppSession.RunUntil(() => !(AppSession.Shown is PurchaseInvoiceFormView));
            var list = (PurchaseInvoiceListViewModel)AppSession.Open<PurchaseInvoiceListView>("Purchase Invoices").BindingContext;
            AppSession.RunUntil(() => list.PurchaseInvoice.Any(r => r.Status == PurchaseInvoiceStatus.Approved && r.NetAmount == 60));

            // Over its vendor's limit, the bill is marked sent from its page.
            AppSession.TapRow(list.PurchaseInvoice[0]);
            page = AppSession.WaitFor<PurchaseInvoiceFormView>();
            form = (PurchaseInvoiceFormViewModel)page.BindingContext;
            AppSession.RunUntil(() => form.PurchaseInvoice?.Id > 0 && !form.IsBusy);
            AppSession.Menu(page, "Mark As Sent");
            AppSession.WaitFor<PurchaseInvoiceListView>();

            // 20 of it paid on the web: the list's payment reminder names the 40 still owed.
            AppSession.Post("VendorPayments/SaveAndApprove", new { list.PurchaseInvoice[0].VendorId, Date = DateTime.Today, TotalAmount = 20m });
            list = (PurchaseInvoiceListViewModel)AppSession.Open<PurchaseInvoiceListView>("Purchase Invoices").BindingContext;
            AppSession.RunUntil(() => list.PurchaseInvoice.Count == 1);
            var output = new System.IO.StringWriter();
            var console = Console.Out;
            // The reminder's text is read from console output, so Console.Out is redirected to a
            // writer for the duration.
            Console.SetOut(output);
            try
            {
                var bills = AppSession.Shown.Descendants().OfType<SfListView>().Single(l => l.ItemsSource == list.PurchaseInvoice);
                bills.SwipeItem(list.PurchaseInvoice[0], -200);
                var reminder = bills.SwipeView.Descendants().OfType<Label>().Single(l => l.Text == "Payment Reminder");
                // The tile's tap recognizer is fired directly, so the reminder runs without any
                // other tap step.
                reminder.GestureRecognizers.OfType<TapGestureRecognizer>().Single().SendTapped(reminder);
                AppSession.RunUntil(() => output.ToString().Contains("You have owed"));
            }
            finally
            {
                // The original writer is restored in finally, so a failed wait does not leave the
                // console redirected for later tests.
                Console.SetOut(console);
            }
            // The pattern accepts 40 with or without trailing decimal zeros, such as "40" or
            // "40.00".
            Assert.Matches(@"owed the amount of PKR 40(\.0+)? against", output.ToString());
        }
    }
}
