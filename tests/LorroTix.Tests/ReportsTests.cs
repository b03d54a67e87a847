/*
 * Checks the app's reports against one fixed set of documents. ReportData creates a company, its
 * masters and approved documents through the server API, then runs the Sync page so the app's
 * local cache holds them. xUnit builds that fixture once and hands the same instance to every
 * ReportsTests test, and the tests only read it, so every figure they check follows from the
 * constructor's documents. Each test opens a report through Report and sets its filters with
 * Filter, which opens the sheet through Sheet and waits in Show for the run to end. It then
 * compares the view model's rows, or the grid texts read by Cells, with sums traced from those
 * documents.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using LorroTix.Bootstrap;
using LorroTix.Host;
using LorroTix.Models;
using LorroTix.Services.Interface;
using LorroTix.ViewModels.Reports;
using LorroTix.Views;
using LorroTix.Views.Sync;
using LorroTix.ViewModels.Base;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using Xunit;

namespace LorroTix.Tests
{
    /// <summary>
    /// The documents every report of the class reads: stored once through the server, for the
    /// company the app is signed in to, then pulled into the app's local cache by its Sync page.
    /// One customer buys 4 widgets at 150 (600), pays 250, returns 1 (150) and is refunded 50;
    /// 1 widget is delivered (to the North Site, on the Night Shift); an order of 2 (300); the vendor sold 10 widgets at 100 (1000);
    /// 80 of rent (North Site, Night Shift) is paid from cash. A second customer has bought nothing.
    /// </summary>
    public class ReportData
    {
        /// <summary>
        /// The company and branch are read from the settings service after sign-in; they go into
        /// the query string of the account route used by Account.
        /// </summary>
        readonly string company;
        readonly int branch;
        /// <summary>
        /// Ids of the masters that the tests filter or compare by, set once in the constructor.
        /// </summary>
        public readonly int CustomerId, VendorId, ProductId, WarehouseId, CashId, RentId;
        /// <summary>
        /// The number the server gave the approved sale invoice, read from the SaveAndApprove
        /// response. The ledger PDF, sale invoice, receive money and due invoice tests look for it.
        /// </summary>
        public readonly string InvoiceNumber;
        /// <summary>
        /// Formatted once as yyyy-MM-dd. Every document is dated with it, which is why the tests
        /// build their date ranges from DateTime.Today.
        /// </summary>
        public static readonly string Today = DateTime.Today.ToString("yyyy-MM-dd");

        public ReportData()
        {
            // The company keeps Detail A and B groups (turned on in the web app's settings), so the reports show their columns.
            var account = AppSession.Account();
            // The company is created with the account's email and then signed in to. The Site and
            // Shift captions set here become the column headers that the delivery and expense
            // tests look up in the grid.
            AppSession.Send("POST", "api/companies", "{\"Name\":\"Test Company\",\"CountryId\":1,\"CurrencyId\":1,\"Email\":\"" + account.Email + "\"," +
                "\"EnableDetailAGroups\":true,\"DetailAGroupCaption\":\"Site\",\"EnableDetailBGroups\":true,\"DetailBGroupCaption\":\"Shift\"}", AppSession.Token(account));
            AccessSteps.SignIn(account);
            var settings = AppContainer.Resolve<ISettingsService>();
            company = settings.ActiveCompanySetting;
            branch = settings.BranchIdSetting;
            // Categories, product categories and brands are posted with inBranch false, so Post
            // gets company: true, while customers, vendors, warehouses and products go through the
            // branch route. The Retail category lets the balance and aged reports filter on it,
            // and only the first customer has it.
            var category = Add("CustomerCategories", new { Name = "Retail" }, false);
            CustomerId = Add("customers", new { Name = "Alpha Traders", Code = "C-00001", CurrencyId = 1, CustomerCategoryId = category, IsActive = true });
            // The second customer has no category and no documents; the profit test filters on it
            // to get an empty report.
            Add("customers", new { Name = "Gamma Stores", Code = "C-00002", CurrencyId = 1, IsActive = true });
            VendorId = Add("vendors", new { Name = "Beta Supplies", Code = "V-00001", CurrencyId = 1, IsActive = true });
            WarehouseId = Add("warehouses", new { Name = "Main Store", IsDefault = true, IsActive = true });
            var productCategory = Add("ProductCategories", new { Name = "Gadgets" }, false);
            var brand = Add("Brands", new { Name = "Acme" }, false);
            // The sale price of 150 and the purchase price of 100 are what the profit, stock value
            // and ledger sums are traced from. TrackInventory puts the product's moves into stock
            // on hand and the product ledger.
            ProductId = Add("products", new { Name = "Widget", Code = "P-00001", SalePrice = 150, PurchasePrice = 100, Symbol = "pcs", ProductCategoryId = productCategory,
                BrandId = brand, IsForSale = true, IsForPurchase = true, IsActive = true, TrackInventory = true });
            // Accounts go through the common AddAccount route, resolved relative to the API base,
            // with the company and branch in the query. The cash account is given the branch's id
            // in BranchIds.
            CashId = Account(new { Name = "Cash in hand", Code = "10001", AccountTypeId = 111, AccountClass = 1, AccountGroup = 10, CurrencyId = 1, BranchIds = new[] { branch }, IsActive = true });
            // Rent has no BranchIds. It is only the expense line's account, and the profit report
            // counts its 80 as expense.
            RentId = Account(new { Name = "Rent", Code = "50001", AccountTypeId = 500, AccountClass = 5, AccountGroup = 10, CurrencyId = 1, IsActive = true });
            // The sale invoice is due yesterday, so the due invoice report finds it 1 day overdue.
            var yesterday = DateTime.Today.AddDays(-1).ToString("yyyy-MM-dd");
            // The purchase comes first because the product ledger expects its moves in the order
            // 10, -4, -1, +1, giving balances 10, 6, 5, 6.
            Approve("PurchaseInvoices", new { VendorId, Date = Today, WarehouseId, NetAmount = 1000, Reference = "Bill 7",
                PurchaseInvoiceDetails = new[] { new { ProductId, Quantity = 10, Price = 100, NetAmount = 1000, WarehouseId } } });
            // Approve returns the server's JSON for the saved invoice; its Number is kept for the
            // tests that look the invoice up by number.
            InvoiceNumber = (string)Approve("SaleInvoices", new { CustomerId, Date = Today, DueDate = yesterday, WarehouseId, NetAmount = 600,
                SaleInvoiceDetails = new[] { new { ProductId, Quantity = 4, Price = 150, NetAmount = 600, WarehouseId } } })["Number"];
            // The 250 received is allocated to the invoice, as the receive money report shows,
            // leaving 600 - 250 = 350 open before the return.
            Approve("CustomerPayments", new { CustomerId, Date = Today, TotalAmount = 250, CustomerPaymentDetails = new[] { new { AccountId = CashId, Amount = 250 } } });
            // The groups are added only now and go on the delivery and expense lines below; the
            // company's Detail A and B settings make their Site and Shift columns show.
            var site = Add("detailAGroups", new { Name = "North Site", IsActive = true });
            var shift = Add("detailbgroups", new { Name = "Night Shift", IsActive = true });
            // Delivers 1 widget from stock, which gives the -1 in the product ledger. It carries
            // no amount, so the customer ledger has no row for it.
            Approve("SaleDeliveries", new { CustomerId, Date = Today, WarehouseId,
                SaleDeliveryDetails = new[] { new { ProductId, Quantity = 1, WarehouseId, DetailAGroupId = site, DetailBGroupId = shift } } });
            // The order of 2 moves no stock and no money; it shows only in the sales order report.
            Approve("SaleOrders", new { CustomerId, Date = Today, NetAmount = 300, SaleOrderDetails = new[] { new { ProductId, Quantity = 2, Price = 150, NetAmount = 300 } } });
            // The return of 1 at 150 credits the customer, leaving 350 - 150 = 200 open, and puts
            // 1 back in stock.
            Approve("SaleReturns", new { CustomerId, Date = Today, WarehouseId, NetAmount = 150,
                SaleReturnDetails = new[] { new { ProductId, Quantity = 1, Price = 150, NetAmount = 150, WarehouseId } } });
            // The 50 refunded is debited to the customer again, so the balance ends at 200 + 50 =
            // 250.
            Approve("CustomerRefunds", new { CustomerId, Date = Today, TotalAmount = 50, CustomerRefundDetails = new[] { new { AccountId = CashId, Amount = 50 } } });
            // Rent of 80 is paid from cash with the vendor as contact. It lowers cash to 250 - 50
            // - 80 = 120, but it adds no row to the vendor or consolidated ledgers.
            Approve("Expenses", new { AccountId = CashId, ContactId = VendorId, Date = Today, NetAmount = 80,
                ExpenseDetails = new[] { new { AccountId = RentId, GrossAmount = 80, Description = "Office rent", DetailAGroupId = site, DetailBGroupId = shift } } });

            // The user pulls the new data into the phone with the Sync page.
            AppSession.Menu(AppSession.Open<SyncView>("Sync"), "Sync all");
            // Waits for the sync's completion message before any test runs, since the reports read
            // the local cache; the second argument sets how long RunUntil keeps trying.
            AppSession.RunUntil(() => AppSession.Dialogs.Messages.Any(m => m.Contains("Synchronization Completed")), 60);
        }

        /// <summary>
        /// Posts one master row and returns the Id the server assigned; inBranch false sends it
        /// through the company route instead.
        /// </summary>
        int Add(string resource, object row, bool inBranch = true) =>
            (int)AppSession.Post(resource, row, company: !inBranch)["Id"];

        /// <summary>
        /// Accounts use their own route, with the company and branch in the query string; returns
        /// the new account's Id.
        /// </summary>
        int Account(object row) =>
            (int)AppSession.Send(HttpMethod.Post, "../../../Api/Common/Account/AddAccount?company=" + company + "&branchId=" + branch, row)["Id"];

        /// <summary>
        /// Saves and approves in one call, so each document counts in the reports once it is
        /// synced; returns the server's JSON.
        /// </summary>
        JObject Approve(string resource, object document) =>
            AppSession.Post(resource + "/SaveAndApprove", document);
    }

    /// <summary>
    /// The report catalogue and each report, opened as the user opens it, its
    /// filters picked on its filter sheet and Apply Filter tapped, and the rows it shows checked
    /// against the documents of ReportData.
    /// </summary>
    public class ReportsTests : IClassFixture<ReportData>
    {
        /// <summary>
        /// The shared fixture; the tests read only its ids and invoice number.
        /// </summary>
        readonly ReportData data;

        public ReportsTests(ReportData data) => this.data = data;

        /// <summary>Opens the catalogue from the menu, taps the entry with this title and returns the report's view model once it has opened.</summary>
        static TViewModel Report<TViewModel>(string title) where TViewModel : class
        {
            // Every catalogue report is opened from this page, the same way the user opens it.
            var page = AppSession.Open<ReportListView>("All Reports");
            // Single fails the test if the title is absent or listed twice.
            var entry = ((ReportListViewModel)page.BindingContext).ReportList.Single(r => r.Title == title);
            // The number of Loading dialogs showing before the tap; the wait below needs the count
            // back at or under this value.
            var loading = AppSession.Dialogs.LoadingShowing;
            // Taps the entry in the catalogue's list view the way a user's tap does.
            page.Descendants().OfType<Syncfusion.ListView.XForms.SfListView>().Single().TapItem(entry);
            // The catalogue's Loading dialog stays until the report has opened and run with its defaults.
            AppSession.RunUntil(() => AppSession.Shown.BindingContext is TViewModel && AppSession.Dialogs.LoadingShowing <= loading);
            return (TViewModel)AppSession.Shown.BindingContext;
        }

        /// <summary>Taps (Apply Filter) and runs the app until the report's run is through (its last step clears IsBusy); returns the rows it shows.</summary>
        static T Show<T>(ViewModelBase report, Action tap, Func<T> rows)
        {
            var done = false;
            // Subscribed before the tap so the moment IsBusy turns false can't be missed; |= keeps
            // done true once it is set. Any IsBusy change to false counts, including one from a
            // run already under way.
            report.PropertyChanged += (s, e) => done |= e.PropertyName == nameof(ViewModelBase.IsBusy) && !report.IsBusy;
            tap();
            AppSession.RunUntil(() => done, 10);
            return rows();
        }

        /// <summary>Opens the report's filter sheet, picks these entries, sets its From and To pickers (when a day is given) and taps Apply Filter; returns the rows shown.</summary>
        static T Filter<T>(ViewModelBase report, Func<T> rows, DateTime? day, params string[] entries)
        {
            // Each call opens the sheet again. Earlier picks stay on it: the profit test's second
            // sheet still shows its Gamma Stores pick.
            var sheet = Sheet();
            foreach (var entry in entries)
            {
                AppSession.Choose(sheet, entry);
            }
            foreach (var picker in sheet.Descendants().OfType<DatePicker>())
            {
                // Both From and To get the same day, so a given day makes a one-day range;
                // tomorrow or yesterday falls outside every document's date. Null leaves each
                // picker's date as it is.
                picker.Date = day ?? picker.Date;
            }
            // Apply Filter runs the report, and Show waits for that run to finish.
            return Show(report, () => AppSession.Press(sheet, "Apply Filter"), rows);
        }

        /// <summary>The texts the shown report's grid shows, a row of them for each of its rows (the header row first), once the pager has shown a row with this text.</summary>
        static string[][] Cells(string text)
        {
            // Each report page holds one data grid.
            var grid = AppSession.Shown.Descendants().OfType<Syncfusion.SfDataGrid.XForms.SfDataGrid>().Single();
            string[][] rows = null;
            // Groups the grid's labels by their Grid row into one text array per row. GroupBy
            // keeps the rows in the order their first label appears. The whole array is rebuilt
            // until some row holds the text as an exact cell, because string[].Contains compares
            // whole elements.
            AppSession.RunUntil(() => (rows = grid.Descendants().OfType<Label>().GroupBy(Grid.GetRow).Select(r => r.Select(l => l.Text).ToArray()).ToArray()).Any(r => r.Contains(text)));
            return rows;
        }

        /// <summary>Taps the shown report's Show Filter and returns the sheet it opens.</summary>
        static Syncfusion.XForms.PopupLayout.PopupView Sheet()
        {
            AppSession.Press(AppSession.Shown, "Show Filter");
            // After the tap only one popup layout on the page is open; its PopupView holds the
            // filter controls.
            return AppSession.Shown.Descendants().OfType<Syncfusion.XForms.PopupLayout.SfPopupLayout>().Single(p => p.IsOpen).PopupView;
        }

        [Fact]
        public void CatalogueFiltersByTextAndOpensEachReport()
        {
            var page = AppSession.Open<ReportListView>("All Reports");
            var catalogue = (ReportListViewModel)page.BindingContext;
            Assert.Equal(18, catalogue.ReportList.Count);
            // Typing in the search bar filters ReportList itself, and the lower-case "ledger"
            // matches the capitalised titles, so the match ignores case.
            page.Descendants().OfType<SearchBar>().Single().Text = "ledger";
            Assert.Equal(new[] { "Customer Ledger Report", "Vendor Ledger Report", "Consolidated Ledger (Customer & Vendor) Report", "Product Ledger Report", "Account Ledger Report" },
                catalogue.ReportList.Select(r => r.Title));
        }

        [Fact]
        public void CustomerLedgerShowsTheCustomersDocumentsWithARunningBalance()
        {
            var report = Report<CustomerLedgerReportFormViewModel>("Customer Ledger Report");
            var rows = Filter(report, () => report.CustomerLedgerReportItems, null, "Alpha Traders");
            // The rows run invoice, payment, return, refund; the delivery and the order carry no
            // amount here. Debits are 600 and 50, credits 250 and 150.
            Assert.Equal(new decimal[] { 600, 0, 0, 50 }, rows.Select(r => r.Debit));
            Assert.Equal(new decimal[] { 0, 250, 150, 0 }, rows.Select(r => r.Credit));
            // 600 - 250 - 150 + 50 = 250.
            Assert.Equal(250, rows.Last().Balance);
        }

        [Fact]
        public void CustomerLedgerPdfIsSavedThroughTheHost()
        {
            var report = Report<CustomerLedgerReportFormViewModel>("Customer Ledger Report");
            Filter(report, () => report.CustomerLedgerReportItems, null, "Alpha Traders");
            // The host's ISave is the FileSave type, which records the path it last wrote.
            var save = (FileSave)DependencyService.Get<ISave>();
            AppSession.Menu(AppSession.Shown, "Download PDF");
            // The wait polls until a file with the report's name has been written and exists.
            AppSession.RunUntil(() => save.LastPath != null && save.LastPath.EndsWith("CustomerLedgerReport.pdf") && File.Exists(save.LastPath));
            var text = File.ReadAllText(save.LastPath);
            // The file is read as text: a PDF begins with %PDF, and the invoice's narration has to
            // appear in it.
            Assert.StartsWith("%PDF", text);
            Assert.Contains("Sale Invoice " + data.InvoiceNumber, text);
        }
        [Fact]
        public void CustomerLedgerPdfWithTheServerOutOfReachSaysSoAndEndsBusy()
        {
            var report = Report<CustomerLedgerReportFormViewModel>("Customer Ledger Report");
            Filter(report, () => report.CustomerLedgerReportItems, null, "Alpha Traders");
            // The phone loses the server: the address it uses answers nothing.
            var server = AppSession.PointServerAt();
            try
            {
                // Its PDF, downloaded or sent, is refused with a toast, and the report is not left busy.
                foreach (var action in new[] { "Download PDF", "Send" })
                {
                    // Counts the messages before the action so that WaitForToast looks only at the
                    // ones that follow.
                    var from = AppSession.Dialogs.Messages.Count;
                    AppSession.Menu(AppSession.Shown, action);
                    AppSession.WaitForToast(from, "Unable to get the PDF.");
                    // The second action starts only after the first has cleared IsBusy.
                    AppSession.RunUntil(() => !report.IsBusy);
                }
            }
            finally
            {
                AppSession.PointServerAt(server);
            }
        }
        [Fact]
        public void CustomerLedgerRunsOnlyForACustomerAndAnOrderedRange()
        {
            var report = Report<CustomerLedgerReportFormViewModel>("Customer Ledger Report");
            // Without a customer the command can't run, even though the report has opened with its
            // defaults.
            Assert.False(report.ShowReportCommand.CanExecute(null));
            var sheet = Sheet();
            AppSession.Choose(sheet, "Alpha Traders");
            Assert.True(report.ShowReportCommand.CanExecute(null));
            // Sets only the To picker, found by its input layout's hint, to two months back, so
            // the range is no longer in order and the command turns off again.
            sheet.Descendants().OfType<Syncfusion.XForms.TextInputLayout.SfTextInputLayout>().Single(l => l.Hint == "To Date").InputView.SetValue(DatePicker.DateProperty, DateTime.Today.AddMonths(-2));
            Assert.False(report.ShowReportCommand.CanExecute(null));
        }

        [Fact]
        public void CustomerLedgerAfterTheDocumentsOpensWithTheirBalance()
        {
            var report = Report<CustomerLedgerReportFormViewModel>("Customer Ledger Report");
            // A one-day range of tomorrow puts every document before it, so they fold into a
            // single opening row.
            var row = Filter(report, () => report.CustomerLedgerReportItems, DateTime.Today.AddDays(1), "Alpha Traders").Single();
            // 600 - 250 - 150 + 50 = 250, carried as the opening debit and the balance.
            Assert.Equal(("Opening Balance", 250m, 250m), (row.Narration, row.Debit, row.Balance));
        }

        [Fact]
        public void StockOnHandShowsWhatIsLeftInTheWarehouse()
        {
            var report = Report<InventoryDetailReportFormViewModel>("Stock On Hand Report");
            var row = Filter(report, () => report.InventoryDetailReportItems, null, "Widget", "Main Store").Single();
            // 10 bought, 4 invoiced, 1 delivered, 1 returned.
            Assert.Equal(("Widget", "Main Store", 6m), (row.ProductName, row.WarehouseName, row.Quantity));
        }

        [Fact]
        public void StockOnHandWithValueAddsTheTotalStockValue()
        {
            var report = Report<InventoryDetailWithValueReportFormViewModel>("Stock On Hand Report (With Value)");
            // Only the product is picked, so the rows cover every warehouse, followed by a total
            // row.
            var rows = Filter(report, () => report.InventoryDetailReportItems, null, "Widget");
            Assert.Equal(6, rows[0].Quantity);
            // The 6 left, at the purchase price of 100, give 600.
            Assert.Equal(("Total stock value:", 600m), (rows.Last().ProductName, rows.Last().StockValue));
        }

        [Fact]
        public void SaleInvoiceReportShowsWhatIsPaidAndOpen()
        {
            var report = Report<CustomerInvoiceReportFormViewModel>("Sale Invoice Report");
            var rows = Filter(report, () => report.CustomerInvoiceReportItems, null, "Alpha Traders");
            // The payment (250) and the return (150) settle 400 of the 600.
            Assert.Equal((data.InvoiceNumber, 600m, 400m, 200m), (rows[0].Number, rows[0].NetAmount, rows[0].PaidAmount, rows[0].Balance));
            // With only one invoice, the closing row's balance equals its 200.
            Assert.Equal(200m, rows.Last().Balance);
        }

        [Fact]
        public void SaleDeliveryReportListsTheDeliveredLines()
        {
            var report = Report<CustomerDeliveryReportFormViewModel>("Sale Delivery Report");
            // Today is the one-day range, with the customer, the warehouse and the Approved status
            // picked.
            var row = Filter(report, () => report.CustomerDeliveriesReportItems, DateTime.Today, "Alpha Traders", "Main Store", "Approved").Single();
            Assert.Equal(("Widget", 1m, "Main Store"), (row.ProductName, row.Quantity, row.WarehouseName));
            // The grid's Site and Shift columns show the line's groups.
            var cells = Cells("Widget"); // the header row, then the line's row
            // The columns are found by their header text, the company's Site and Shift captions,
            // not by position.
            Assert.Equal(("North Site", "Night Shift"), (cells[1][Array.IndexOf(cells[0], "Site")], cells[1][Array.IndexOf(cells[0], "Shift")]));
            // Run again for tomorrow, the report finds nothing.
            Assert.Empty(Filter(report, () => report.CustomerDeliveriesReportItems, DateTime.Today.AddDays(1)));
        }

        [Fact]
        public void ReceiveMoneyReportShowsThePaymentAllocatedToTheInvoice()
        {
            var report = Report<CustomerPaymentReportFormViewModel>("Receive Money Report");
            var rows = Filter(report, () => report.CustomerPaymentReportItems, null, "Alpha Traders");
            // The 250 received is allocated in full to the invoice.
            Assert.Equal((250m, 250m, data.InvoiceNumber), (rows[0].TotalAmount, rows[0].AllocatedAmount, rows[0].SourceNumber));
            // One payment row plus a total row.
            Assert.Equal((2, 250m), (rows.Count, rows.Last().TotalAmount));
        }

        [Fact]
        public void CustomerBalancesShowsWhatTheCustomerOwes()
        {
            var report = Report<CustomerBalancesReportFormViewModel>("Customer Balances Report");
            // Picking the Retail category keeps out the second customer, who has no category.
            var row = Filter(report, () => report.CustomerBalancesReportItems, null, "Retail").Single();
            Assert.Equal(("Alpha Traders", 250m), (row.CustomerName, row.Balance));
        }

        [Fact]
        public void ExpenseReportListsTheExpenseLines()
        {
            var report = Report<ExpenseDetailReportFormViewModel>("Expense Report");
            // The report is filtered by the paying account, not by the expense account.
            var row = Filter(report, () => report.ExpenseDetailReportItems, null, "Cash in hand").Single();
            Assert.Equal(("Rent", "Beta Supplies", 80m), (row.ExpenseAccountName, row.ContactName, row.NetAmount));
            // Finds the row by its description, then reads the groups by their headers.
            var cells = Cells("Office rent");
            Assert.Equal(("North Site", "Night Shift"), (cells[1][Array.IndexOf(cells[0], "Site")], cells[1][Array.IndexOf(cells[0], "Shift")]));
        }

        [Fact]
        public void AgedReceivableAgesWhatIsOpen()
        {
            var report = Report<AgedAccountReceivableReportFormViewModel>("Aged Account Receivable Report");
            // Filtered on the Retail category, as in the balances report.
            var rows = Filter(report, () => report.AgedAccountReceivableReportItems, null, "Retail");
            // The open 200 of the invoice and the 50 refunded, both due within 30 days; then the total row.
            Assert.Equal(("Alpha Traders", 250m, 250m), (rows[0].CustomerName, rows[0].TotalAmount, rows[0].Column0));
            // The second row is the total; it equals the customer's 250 because that customer is
            // the only one.
            Assert.Equal((2, 250m), (rows.Count, rows[1].TotalAmount));
            // The ageing columns are headed by the company's buckets.
            Assert.Equal(new[] { "0 - 30 Days", "31 - 60 Days", "61 - 90 Days", "91 - 120 Days", "Over 120 Days" }, Cells("Alpha Traders")[0].Skip(2));
        }

        [Fact]
        public void VendorLedgerShowsWhatIsOwedToTheVendor()
        {
            var report = Report<VendorLedgerReportFormViewModel>("Vendor Ledger Report");
            var row = Filter(report, () => report.VendorLedgerReportItems, null, "Beta Supplies").Single();
            // Only the purchase invoice touches the vendor; the expense that names the vendor as
            // contact adds no row.
            Assert.Equal((1000m, 1000m), (row.Credit, row.Balance));
        }

        [Fact]
        public void ConsolidatedLedgerJoinsCustomerAndVendor()
        {
            var report = Report<ConsolidatedLedgerReportFormViewModel>("Consolidated Ledger (Customer & Vendor) Report");
            var rows = Filter(report, () => report.ConsolidatedLedgerReportItems, null, "Alpha Traders", "Beta Supplies");
            // The customer's debits are 600 and 50. The credits are 250 and 150 for the customer
            // and 1000 for the vendor. The expense's 80 is not included.
            Assert.Equal(650m, rows.Sum(r => r.Debit));
            Assert.Equal(1400m, rows.Sum(r => r.Credit));
            var cells = Cells("Bill 7");
            // The purchase invoice's row, found by its narration, carries the bill's reference in
            // the Reference column; ?. skips cells that have no text.
            Assert.Equal("Bill 7", cells.Single(r => r.Any(t => t?.StartsWith("Purchase Invoice") == true))[Array.IndexOf(cells[0], "Reference")]);
        }

        [Fact]
        public void DueInvoiceReportListsTheOverdueInvoice()
        {
            var report = Report<DueInvoiceReportFormViewModel>("Due Invoice Report");
            var rows = Filter(report, () => report.DueInvoiceReportItems, null, "Alpha Traders");
            // Due yesterday, so 1 day has passed; 200 is what the payment and the return leave
            // open.
            Assert.Equal((data.InvoiceNumber, 200m, 1), (rows[0].Number, rows[0].Balance, rows[0].PassedDays));
            Assert.Equal((2, 200m), (rows.Count, rows[1].Balance));
            // The total row shows no date.
            var cells = Cells("Total (PKR)");
            // The total row's Date cell is empty text.
            Assert.Equal(("Total (PKR)", ""), (cells.Last()[0], cells.Last()[Array.IndexOf(cells[0], "Date")]));
        }

        [Fact]
        public void ProductLedgerShowsEachStockMove()
        {
            var report = Report<ProductLedgerReportFormViewModel>("Product Ledger Report");
            var rows = Filter(report, () => report.ProductLedgerReportItems, null, "Widget", "Main Store");
            // Bought 10, invoiced 4, delivered 1, returned 1.
            Assert.Equal(new decimal[] { 10, -4, -1, 1 }, rows.Select(r => r.Quantity));
            Assert.Equal(6, rows.Last().Balance);
            // After the header, the Balance column runs 10, 6, 5, 6; the rows are read once a cell
            // reading "1 pcs" is drawn.
            Assert.Equal(new[] { "Balance", "10 pcs", "6 pcs", "5 pcs", "6 pcs" }, Cells("1 pcs").Select(r => r.Last()));
            // A range that ends yesterday, before the moves, shows none.
            Assert.Empty(Filter(report, () => report.ProductLedgerReportItems, DateTime.Today.AddDays(-1)));
        }

        [Fact]
        public void SalesOrderReportListsTheOrder()
        {
            var report = Report<SaleOrderReportFormViewModel>("Sales Order Report");
            var row = Filter(report, () => report.SaleOrderReportItems, null, "Alpha Traders").Single();
            Assert.Equal(("Alpha Traders", 300m), (row.CustomerName, row.NetAmount));
        }

        [Fact]
        public void ProductWiseProfitTakesReturnsAndCostIntoAccount()
        {
            var report = Report<ProductWiseProfitReportFormViewModel>("Product Wise Profit Report");
            // The second customer bought nothing, so picking it empties the report.
            Assert.Empty(Filter(report, () => report.ProductWiseProfitReportItems, null, "Widget", "Acme", "Gamma Stores"));
            // The customer box cleared, the figures are all customers' again.
            var sheet = Sheet();
            // Clearing SelectedItem on the box still showing that pick drops the customer filter,
            // while the product and brand picks stay on the sheet.
            sheet.Descendants().OfType<Syncfusion.SfAutoComplete.XForms.SfAutoComplete>().Single(b => b.Text == "Gamma Stores").SelectedItem = null;
            // Show is called directly because the sheet is already open and nothing more needs
            // picking.
            var row = Show(report, () => AppSession.Press(sheet, "Apply Filter"), () => report.ProductWiseProfitReportItems).Single();
            // Sold 4 less 1 returned at 150, bought at 100: the view model shows the margin on cost.
            Assert.Equal((450m, 300m, 50m), (row.Revenue, row.Cost, row.Percentage));
            // Under its category: 3 sold, costing 300, bringing 450, 150 of gross profit.
            Assert.Equal(new[] { "   Gadgets", "Widget 3 pcs 300 450 150 50.0%" }, Cells("50.0%").Skip(1).Select(r => string.Join(" ", r)));
        }

        [Fact]
        public void CustomerRefundReportListsTheRefund()
        {
            var report = Report<CustomerRefundReportFormViewModel>("Customer Refund Report");
            var row = Filter(report, () => report.CustomerRefundReportItems, null, "Alpha Traders").Single();
            // The refund's payment method shows the cash account's name.
            Assert.Equal((50m, "Cash in hand"), (row.TotalAmount, row.PaymentMethod));
        }

        [Fact]
        public void AccountLedgerShowsTheCashMoves()
        {
            var report = Report<AccountLedgerReportFormViewModel>("Account Ledger Report");
            var rows = Filter(report, () => report.AccountLedgerReportItems, null, "Cash in hand");
            // Cash takes in the 250 payment, then pays out the 50 refund and the 80 rent.
            Assert.Equal(new decimal[] { 250, 0, 0 }, rows.Select(r => r.Debit));
            Assert.Equal(new decimal[] { 0, 50, 80 }, rows.Select(r => r.Credit));
            // 250 - 50 - 80 = 120.
            Assert.Equal(120m, rows.Last().Balance);
        }

        [Fact]
        public void SalesReturnReportListsTheReturn()
        {
            var report = Report<SaleReturnReportFormViewModel>("Sales Return Report");
            var row = Filter(report, () => report.SaleReturnReportItems, null, "Alpha Traders").Single();
            Assert.Equal(("Alpha Traders", 150m), (row.CustomerName, row.NetAmount));
        }

        [Fact]
        public void ProfitOrLossFromTheMenuShowsRevenueCostAndExpenses()
        {
            // Opened straight from the menu rather than through the catalogue, so Report's wait
            // isn't used; the item list filling shows that its first run is done.
            var report = (ProfitOrLossReportFormViewModel)AppSession.Open<Views.Reports.ProfitOrLossReport.ProfitOrLossReport>("Profit or Loss").BindingContext;
            AppSession.RunUntil(() => report.ProfitOrLossReportItemList.Count > 0);
            // With no entries and no day, Apply Filter runs the sheet's current period, which
            // includes today.
            var result = Filter(report, () => report.ProfitOrLossResultSet, null);
            // Revenue is 600 - 150 = 450, direct cost is 3 × 100 = 300, and the expense is the 80
            // of rent.
            Assert.Equal((450m, 300m, 80m), (result.Revenue.Value, result.DirectCost.Value, result.Expense.Value));
            // The top Revenue row has Indent 0; its children sit deeper.
            Assert.Equal(450m, report.ProfitOrLossReportItem.Single(r => r.GroupName == "1. Revenue" && r.Indent == 0).Total);
            // A period after the documents shows nothing earned.
            Filter(report, () => report.ProfitOrLossResultSet, DateTime.Today.AddDays(1));
            Assert.Equal(0m, report.ProfitOrLossReportItem.Single(r => r.GroupName == "1. Revenue" && r.Indent == 0).Total);
        }

        [Fact]
        public void ProfitOrLossPdfIsSavedThroughTheHost()
        {
            var report = (ProfitOrLossReportFormViewModel)AppSession.Open<Views.Reports.ProfitOrLossReport.ProfitOrLossReport>("Profit or Loss").BindingContext;
            var save = (FileSave)DependencyService.Get<ISave>();
            // Downloaded straight after opening, with no filter applied.
            AppSession.Menu(AppSession.Shown, "Download PDF");
            AppSession.RunUntil(() => save.LastPath != null && save.LastPath.EndsWith("ProfitOrLossReport.pdf") && File.Exists(save.LastPath));
            // The PDF's text has to include the cost of goods sold line.
            Assert.Contains("Cost of Goods Sold", File.ReadAllText(save.LastPath));
        }
    }
}
