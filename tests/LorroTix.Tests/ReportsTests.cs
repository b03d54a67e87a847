using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using LorroTix.Bootstrap;
using LorroTix.Host;
using LorroTix.Models;
using LorroTix.Services.Interface;
using LorroTix.ViewModels;
using LorroTix.ViewModels.Reports;
using LorroTix.Views;
using LorroTix.Views.Sync;
using LorroTix.ViewModels.Base;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using Xunit;
using ItemTapped = Syncfusion.ListView.XForms.ItemTappedEventArgs;

namespace LorroTix.Tests
{
    /// <summary>
    /// The documents every report of the class reads: stored once through the server, for the
    /// company the app is signed in to, then pulled into the app's local cache by its Sync page.
    /// One customer buys 4 widgets at 150 (600), pays 250, returns 1 (150) and is refunded 50;
    /// 1 widget is delivered; an order of 2 (300); the vendor sold 10 widgets at 100 (1000);
    /// 80 of rent is paid from cash. A second customer has bought nothing.
    /// </summary>
    public class ReportData
    {
        readonly string company;
        readonly int branch;
        public readonly int CustomerId, VendorId, ProductId, WarehouseId, CashId, RentId;
        public readonly string InvoiceNumber;
        public static readonly string Today = DateTime.Today.ToString("yyyy-MM-dd");

        public ReportData()
        {
            AppSession.SignIn();
            var settings = AppContainer.Resolve<ISettingsService>();
            company = settings.ActiveCompanySetting;
            branch = settings.BranchIdSetting;
            var category = Add("CustomerCategories", new { Name = "Retail" }, false);
            CustomerId = Add("customers", new { Name = "Alpha Traders", Code = "C-00001", CurrencyId = 1, CustomerCategoryId = category, IsActive = true });
            Add("customers", new { Name = "Gamma Stores", Code = "C-00002", CurrencyId = 1, IsActive = true });
            VendorId = Add("vendors", new { Name = "Beta Supplies", Code = "V-00001", CurrencyId = 1, IsActive = true });
            WarehouseId = Add("warehouses", new { Name = "Main Store", IsDefault = true, IsActive = true });
            var productCategory = Add("ProductCategories", new { Name = "Gadgets" }, false);
            var brand = Add("Brands", new { Name = "Acme" }, false);
            ProductId = Add("products", new { Name = "Widget", Code = "P-00001", SalePrice = 150, PurchasePrice = 100, Symbol = "pcs", ProductCategoryId = productCategory,
                BrandId = brand, IsForSale = true, IsForPurchase = true, IsActive = true, TrackInventory = true });
            CashId = Account(new { Name = "Cash in hand", Code = "10001", AccountTypeId = 111, AccountClass = 1, AccountGroup = 10, CurrencyId = 1, BranchIds = new[] { branch }, IsActive = true });
            RentId = Account(new { Name = "Rent", Code = "50001", AccountTypeId = 500, AccountClass = 5, AccountGroup = 10, CurrencyId = 1, IsActive = true });
            var yesterday = DateTime.Today.AddDays(-1).ToString("yyyy-MM-dd");
            Approve("PurchaseInvoices", new { VendorId, Date = Today, WarehouseId, NetAmount = 1000,
                PurchaseInvoiceDetails = new[] { new { ProductId, Quantity = 10, Price = 100, NetAmount = 1000, WarehouseId } } });
            InvoiceNumber = (string)Approve("SaleInvoices", new { CustomerId, Date = Today, DueDate = yesterday, WarehouseId, NetAmount = 600,
                SaleInvoiceDetails = new[] { new { ProductId, Quantity = 4, Price = 150, NetAmount = 600, WarehouseId } } })["Number"];
            Approve("CustomerPayments", new { CustomerId, Date = Today, TotalAmount = 250, CustomerPaymentDetails = new[] { new { AccountId = CashId, Amount = 250 } } });
            Approve("SaleDeliveries", new { CustomerId, Date = Today, WarehouseId, SaleDeliveryDetails = new[] { new { ProductId, Quantity = 1, WarehouseId } } });
            Approve("SaleOrders", new { CustomerId, Date = Today, NetAmount = 300, SaleOrderDetails = new[] { new { ProductId, Quantity = 2, Price = 150, NetAmount = 300 } } });
            Approve("SaleReturns", new { CustomerId, Date = Today, WarehouseId, NetAmount = 150,
                SaleReturnDetails = new[] { new { ProductId, Quantity = 1, Price = 150, NetAmount = 150, WarehouseId } } });
            Approve("CustomerRefunds", new { CustomerId, Date = Today, TotalAmount = 50, CustomerRefundDetails = new[] { new { AccountId = CashId, Amount = 50 } } });
            Approve("Expenses", new { AccountId = CashId, ContactId = VendorId, Date = Today, NetAmount = 80,
                ExpenseDetails = new[] { new { AccountId = RentId, GrossAmount = 80, Description = "Office rent" } } });

            // The user pulls the new data into the phone with the Sync page.
            var sync = (SyncViewModel)AppSession.Open<SyncView>("Sync").BindingContext;
            AppSession.Tap(sync.SyncProcess);
            AppSession.RunUntil(() => AppSession.Dialogs.Messages.Any(m => m.Contains("Synchronization Completed")), 60);
        }

        int Add(string resource, object row, bool inBranch = true) =>
            (int)AppSession.Post(resource, row, company: !inBranch)["Id"];

        int Account(object row) =>
            (int)AppSession.Send(HttpMethod.Post, "../../../Api/Common/Account/AddAccount?company=" + company + "&branchId=" + branch, row)["Id"];

        JObject Approve(string resource, object document) =>
            AppSession.Post(resource + "/SaveAndApprove", document);
    }

    /// <summary>
    /// Jobs H (59-78): the report catalogue and each report, opened as the user opens it, its
    /// filters set in its view model and ShowReportCommand tapped, or picked on its filter sheet and
    /// Apply Filter tapped, and the rows it shows checked against the documents of ReportData.
    /// </summary>
    public class ReportsTests : IClassFixture<ReportData>
    {
        readonly ReportData data;

        public ReportsTests(ReportData data) => this.data = data;

        /// <summary>Opens the catalogue from the menu, taps the entry with this title and returns the report's view model.</summary>
        static TViewModel Report<TViewModel>(string title) where TViewModel : class
        {
            var catalogue = (ReportListViewModel)AppSession.Open<ReportListView>("All Reports").BindingContext;
            var entry = catalogue.ReportList.Single(r => r.Title == title);
            AppSession.Tap(catalogue.ReportTappedCommand, new ItemTapped(entry, Syncfusion.ListView.XForms.ItemType.Record));
            AppSession.RunUntil(() => AppSession.Shown.BindingContext is TViewModel);
            return (TViewModel)AppSession.Shown.BindingContext;
        }

        /// <summary>Runs the app until the view model's lookup list holds the entry, and returns it (the pickers load after the first run of the report).</summary>
        static T Pick<T>(Func<System.Collections.Generic.IEnumerable<T>> list, Func<T, bool> match)
        {
            AppSession.RunUntil(() => list()?.Any(match) == true, 10);
            return list().First(match);
        }

        /// <summary>Taps Show Report and runs the app until the command is through (its last step clears IsBusy); returns the rows it shows.</summary>
        static T Show<T>(ViewModelBase report, System.Windows.Input.ICommand showReport, Func<T> rows) => Show(report, () => AppSession.Tap(showReport), rows);

        static T Show<T>(ViewModelBase report, Action tap, Func<T> rows)
        {
            var done = false;
            report.PropertyChanged += (s, e) => done |= e.PropertyName == nameof(ViewModelBase.IsBusy) && !report.IsBusy;
            tap();
            AppSession.RunUntil(() => done, 10);
            return rows();
        }

        /// <summary>Opens the report's filter sheet, picks these entries, sets its From and To pickers (when a day is given) and taps Apply Filter; returns the rows shown.</summary>
        static T Filter<T>(ViewModelBase report, Func<T> rows, DateTime? day, params string[] entries)
        {
            var sheet = Sheet();
            foreach (var entry in entries)
            {
                AppSession.Choose(sheet, entry);
            }
            foreach (var picker in sheet.Descendants().OfType<DatePicker>())
            {
                picker.Date = day ?? picker.Date;
            }
            return Show(report, () => AppSession.Press(sheet, "Apply Filter"), rows);
        }

        /// <summary>Taps the shown report's Show Filter and returns the sheet it opens.</summary>
        static Syncfusion.XForms.PopupLayout.PopupView Sheet()
        {
            AppSession.Press(AppSession.Shown, "Show Filter");
            return AppSession.Shown.Descendants().OfType<Syncfusion.XForms.PopupLayout.SfPopupLayout>().Single(p => p.IsOpen).PopupView;
        }

        [Fact]
        public void CatalogueFiltersByTextAndOpensEachReport()
        {
            var catalogue = (ReportListViewModel)AppSession.Open<ReportListView>("All Reports").BindingContext;
            Assert.Equal(18, catalogue.ReportList.Count);
            catalogue.filter = "ledger";
            Assert.Equal(new[] { "Customer Ledger Report", "Vendor Ledger Report", "Consolidated Ledger (Customer & Vendor) Report", "Product Ledger Report", "Account Ledger Report" },
                catalogue.ReportList.Select(r => r.Title));
        }

        [Fact]
        public void CustomerLedgerShowsTheCustomersDocumentsWithARunningBalance()
        {
            var report = Report<CustomerLedgerReportFormViewModel>("Customer Ledger Report");
            var rows = Filter(report, () => report.CustomerLedgerReportItems, null, "Alpha Traders");
            Assert.Equal(new decimal[] { 600, 0, 0, 50 }, rows.Select(r => r.Debit));
            Assert.Equal(new decimal[] { 0, 250, 150, 0 }, rows.Select(r => r.Credit));
            Assert.Equal(250, rows.Last().Balance);
        }

        [Fact]
        public void CustomerLedgerPdfIsSavedThroughTheHost()
        {
            var report = Report<CustomerLedgerReportFormViewModel>("Customer Ledger Report");
            report.SelectedCustomer = Pick(() => report.CustomerList, c => c.Id == data.CustomerId);
            var save = (FileSave)DependencyService.Get<ISave>();
            AppSession.Tap(report.PDFCommand);
            AppSession.RunUntil(() => save.LastPath != null && save.LastPath.EndsWith("CustomerLedgerReport.pdf") && File.Exists(save.LastPath));
            var text = File.ReadAllText(save.LastPath);
            Assert.StartsWith("%PDF", text);
            Assert.Contains("Sale Invoice " + data.InvoiceNumber, text);
        }
        [Fact]
        public void CustomerLedgerRunsOnlyForACustomerAndAnOrderedRange()
        {
            var report = Report<CustomerLedgerReportFormViewModel>("Customer Ledger Report");
            Assert.False(report.ShowReportCommand.CanExecute(null));
            report.SelectedCustomer = Pick(() => report.CustomerList, c => c.Id == data.CustomerId);
            Assert.True(report.ShowReportCommand.CanExecute(null));
            report.CustomerLedgerParams.To = report.CustomerLedgerParams.From.AddDays(-1);
            Assert.False(report.ShowReportCommand.CanExecute(null));
        }

        [Fact]
        public void CustomerLedgerAfterTheDocumentsOpensWithTheirBalance()
        {
            var report = Report<CustomerLedgerReportFormViewModel>("Customer Ledger Report");
            var row = Filter(report, () => report.CustomerLedgerReportItems, DateTime.Today.AddDays(1), "Alpha Traders").Single();
            Assert.Equal(("Opening Balance", 250m, 250m), (row.Narration, row.Debit, row.Balance));
        }

        [Fact]
        public void StockOnHandShowsWhatIsLeftInTheWarehouse()
        {
            var report = Report<InventoryDetailReportFormViewModel>("Stock On Hand Report");
            report.SelectedProduct = Pick(() => report.ProductList, p => p.Id == data.ProductId);
            report.SelectedWarehouse = Pick(() => report.WarehouseList, w => w.Id == data.WarehouseId);
            var row = Show(report, report.ShowReportCommand, () => report.InventoryDetailReportItems).Single();
            // 10 bought, 4 invoiced, 1 delivered, 1 returned.
            Assert.Equal(("Widget", "Main Store", 6m), (row.ProductName, row.WarehouseName, row.Quantity));
        }

        [Fact]
        public void StockOnHandWithValueAddsTheTotalStockValue()
        {
            var report = Report<InventoryDetailWithValueReportFormViewModel>("Stock On Hand Report (With Value)");
            report.SelectedProduct = Pick(() => report.ProductList, p => p.Id == data.ProductId);
            var rows = Show(report, report.ShowReportCommand, () => report.InventoryDetailReportItems);
            Assert.Equal(6, rows[0].Quantity);
            Assert.Equal(("Total stock value:", 600m), (rows.Last().ProductName, rows.Last().StockValue));
        }

        [Fact]
        public void SaleInvoiceReportShowsWhatIsPaidAndOpen()
        {
            var report = Report<CustomerInvoiceReportFormViewModel>("Sale Invoice Report");
            report.SelectedCustomer = Pick(() => report.CustomerList, c => c.Id == data.CustomerId);
            var rows = Show(report, report.ShowReportCommand, () => report.CustomerInvoiceReportItems);
            // The payment (250) and the return (150) settle 400 of the 600.
            Assert.Equal((data.InvoiceNumber, 600m, 400m, 200m), (rows[0].Number, rows[0].NetAmount, rows[0].PaidAmount, rows[0].Balance));
            Assert.Equal(200m, rows.Last().Balance);
        }

        [Fact]
        public void SaleDeliveryReportListsTheDeliveredLines()
        {
            var report = Report<CustomerDeliveryReportFormViewModel>("Sale Delivery Report");
            var row = Filter(report, () => report.CustomerDeliveriesReportItems, DateTime.Today, "Alpha Traders", "Main Store", "Approved").Single();
            Assert.Equal(("Widget", 1m, "Main Store"), (row.ProductName, row.Quantity, row.WarehouseName));
            Assert.Empty(Filter(report, () => report.CustomerDeliveriesReportItems, DateTime.Today.AddDays(1)));
        }

        [Fact]
        public void ReceiveMoneyReportShowsThePaymentAllocatedToTheInvoice()
        {
            var report = Report<CustomerPaymentReportFormViewModel>("Receive Money Report");
            report.SelectedCustomer = Pick(() => report.CustomerList, c => c.Id == data.CustomerId);
            var rows = Show(report, report.ShowReportCommand, () => report.CustomerPaymentReportItems);
            Assert.Equal((250m, 250m, data.InvoiceNumber), (rows[0].TotalAmount, rows[0].AllocatedAmount, rows[0].SourceNumber));
            Assert.Equal((2, 250m), (rows.Count, rows.Last().TotalAmount));
        }

        [Fact]
        public void CustomerBalancesShowsWhatTheCustomerOwes()
        {
            var report = Report<CustomerBalancesReportFormViewModel>("Customer Balances Report");
            report.SelectedCustomerCategory = Pick(() => report.CustomerCategoryList, c => c.Name == "Retail");
            var row = Show(report, report.ShowReportCommand, () => report.CustomerBalancesReportItems).Single();
            Assert.Equal(("Alpha Traders", 250m), (row.CustomerName, row.Balance));
        }

        [Fact]
        public void ExpenseReportListsTheExpenseLines()
        {
            var report = Report<ExpenseDetailReportFormViewModel>("Expense Report");
            report.SelectedAccount = Pick(() => report.AccountList, a => a.Id == data.CashId);
            var row = Show(report, report.ShowReportCommand, () => report.ExpenseDetailReportItems).Single();
            Assert.Equal(("Rent", "Beta Supplies", 80m), (row.ExpenseAccountName, row.ContactName, row.NetAmount));
        }

        [Fact]
        public void AgedReceivableAgesWhatIsOpen()
        {
            var report = Report<AgedAccountReceivableReportFormViewModel>("Aged Account Receivable Report");
            report.SelectedCustomerCategory = Pick(() => report.CustomerCategoryList, c => c.Name == "Retail");
            var rows = Show(report, report.ShowReportCommand, () => report.AgedAccountReceivableReportItems);
            // The open 200 of the invoice and the 50 refunded, both due within 30 days; then the total row.
            Assert.Equal(("Alpha Traders", 250m, 250m), (rows[0].CustomerName, rows[0].TotalAmount, rows[0].Column0));
            Assert.Equal((2, 250m), (rows.Count, rows[1].TotalAmount));
        }

        [Fact]
        public void VendorLedgerShowsWhatIsOwedToTheVendor()
        {
            var report = Report<VendorLedgerReportFormViewModel>("Vendor Ledger Report");
            report.SelectedVendor = Pick(() => report.VendorList, v => v.Id == data.VendorId);
            var row = Show(report, report.ShowReportCommand, () => report.VendorLedgerReportItems).Single();
            Assert.Equal((1000m, 1000m), (row.Credit, row.Balance));
        }

        [Fact]
        public void ConsolidatedLedgerJoinsCustomerAndVendor()
        {
            var report = Report<ConsolidatedLedgerReportFormViewModel>("Consolidated Ledger (Customer & Vendor) Report");
            report.SelectedCustomer = Pick(() => report.CustomerList, c => c.Id == data.CustomerId);
            report.SelectedVendor = Pick(() => report.VendorList, v => v.Id == data.VendorId);
            var rows = Show(report, report.ShowReportCommand, () => report.ConsolidatedLedgerReportItems);
            Assert.Equal(650m, rows.Sum(r => r.Debit));
            Assert.Equal(1400m, rows.Sum(r => r.Credit));
        }

        [Fact]
        public void DueInvoiceReportListsTheOverdueInvoice()
        {
            var report = Report<DueInvoiceReportFormViewModel>("Due Invoice Report");
            report.SelectedCustomer = Pick(() => report.CustomerList, c => c.Id == data.CustomerId);
            var rows = Show(report, report.ShowReportCommand, () => report.DueInvoiceReportItems);
            Assert.Equal((data.InvoiceNumber, 200m, 1), (rows[0].Number, rows[0].Balance, rows[0].PassedDays));
            Assert.Equal((2, 200m), (rows.Count, rows[1].Balance));
        }

        [Fact]
        public void ProductLedgerShowsEachStockMove()
        {
            var report = Report<ProductLedgerReportFormViewModel>("Product Ledger Report");
            report.SelectedProduct = Pick(() => report.ProductList, p => p.Id == data.ProductId);
            report.SelectedWarehouse = Pick(() => report.WarehouseList, w => w.Id == data.WarehouseId);
            var rows = Show(report, report.ShowReportCommand, () => report.ProductLedgerReportItems);
            Assert.Equal(new decimal[] { 10, -4, -1, 1 }, rows.Select(r => r.Quantity));
            Assert.Equal(6, rows.Last().Balance);
        }

        [Fact]
        public void SalesOrderReportListsTheOrder()
        {
            var report = Report<SaleOrderReportFormViewModel>("Sales Order Report");
            report.SelectedCustomer = Pick(() => report.CustomerList, c => c.Id == data.CustomerId);
            var row = Show(report, report.ShowReportCommand, () => report.SaleOrderReportItems).Single();
            Assert.Equal(("Alpha Traders", 300m), (row.CustomerName, row.NetAmount));
        }

        [Fact]
        public void ProductWiseProfitTakesReturnsAndCostIntoAccount()
        {
            var report = Report<ProductWiseProfitReportFormViewModel>("Product Wise Profit Report");
            report.SelectedProduct = Pick(() => report.ProductList, p => p.Id == data.ProductId);
            report.SelectedBrand = Pick(() => report.BrandList, b => b.Name == "Acme");
            Assert.Empty(Filter(report, () => report.ProductWiseProfitReportItems, null, "Gamma Stores"));
            // The customer box cleared, the figures are all customers' again.
            var sheet = Sheet();
            sheet.Descendants().OfType<Syncfusion.SfAutoComplete.XForms.SfAutoComplete>().Single(b => b.SelectedItem != null).SelectedItem = null;
            var row = Show(report, () => AppSession.Press(sheet, "Apply Filter"), () => report.ProductWiseProfitReportItems).Single();
            // Sold 4 less 1 returned at 150, bought at 100: the view model shows the margin on cost.
            Assert.Equal((450m, 300m, 50m), (row.Revenue, row.Cost, row.Percentage));
        }

        [Fact]
        public void CustomerRefundReportListsTheRefund()
        {
            var report = Report<CustomerRefundReportFormViewModel>("Customer Refund Report");
            report.SelectedCustomer = Pick(() => report.CustomerList, c => c.Id == data.CustomerId);
            var row = Show(report, report.ShowReportCommand, () => report.CustomerRefundReportItems).Single();
            Assert.Equal((50m, "Cash in hand"), (row.TotalAmount, row.PaymentMethod));
        }

        [Fact]
        public void AccountLedgerShowsTheCashMoves()
        {
            var report = Report<AccountLedgerReportFormViewModel>("Account Ledger Report");
            report.SelectedAccount = Pick(() => report.AccountList, a => a.Id == data.CashId);
            var rows = Show(report, report.ShowReportCommand, () => report.AccountLedgerReportItems);
            Assert.Equal(new decimal[] { 250, 0, 0 }, rows.Select(r => r.Debit));
            Assert.Equal(new decimal[] { 0, 50, 80 }, rows.Select(r => r.Credit));
            Assert.Equal(120m, rows.Last().Balance);
        }

        [Fact]
        public void SalesReturnReportListsTheReturn()
        {
            var report = Report<SaleReturnReportFormViewModel>("Sales Return Report");
            report.SelectedCustomer = Pick(() => report.CustomerList, c => c.Id == data.CustomerId);
            var row = Show(report, report.ShowReportCommand, () => report.SaleReturnReportItems).Single();
            Assert.Equal(("Alpha Traders", 150m), (row.CustomerName, row.NetAmount));
        }

        [Fact]
        public void ProfitOrLossFromTheMenuShowsRevenueCostAndExpenses()
        {
            var report = (ProfitOrLossReportFormViewModel)AppSession.Open<Views.Reports.ProfitOrLossReport.ProfitOrLossReport>("Profit or Loss").BindingContext;
            AppSession.RunUntil(() => report.ProfitOrLossReportItemList.Count > 0);
            var result = Show(report, report.ShowReportCommand, () => report.ProfitOrLossResultSet);
            Assert.Equal((450m, 300m, 80m), (result.Revenue.Value, result.DirectCost.Value, result.Expense.Value));
            Assert.Equal(450m, report.ProfitOrLossReportItem.Single(r => r.GroupName == "1. Revenue" && r.Indent == 0).Total);
            // A period after the documents shows nothing earned.
            report.ProfitOrLossReportParams.From = report.ProfitOrLossReportParams.To = DateTime.Today.AddDays(1);
            Show(report, report.ShowReportCommand, () => report.ProfitOrLossResultSet);
            Assert.Equal(0m, report.ProfitOrLossReportItem.Single(r => r.GroupName == "1. Revenue" && r.Indent == 0).Total);
        }

        [Fact]
        public void ProfitOrLossPdfIsSavedThroughTheHost()
        {
            var report = (ProfitOrLossReportFormViewModel)AppSession.Open<Views.Reports.ProfitOrLossReport.ProfitOrLossReport>("Profit or Loss").BindingContext;
            var save = (FileSave)DependencyService.Get<ISave>();
            AppSession.Menu(AppSession.Shown, "Download PDF");
            AppSession.RunUntil(() => save.LastPath != null && save.LastPath.EndsWith("ProfitOrLossReport.pdf") && File.Exists(save.LastPath));
            Assert.Contains("Cost of Goods Sold", File.ReadAllText(save.LastPath));
        }
    }
}
