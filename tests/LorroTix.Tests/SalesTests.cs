using System;
using System.Linq;
using LorroTix.ViewModels.Base;
using System.Text;
using LorroTix.Enumerations;
using Syncfusion.XForms.PopupLayout;
using Xamarin.Forms;
using LorroTix.Models;
using LorroTix.Services.Interface;
using LorroTix.ViewModels;
using LorroTix.Views;
using Syncfusion.ListView.XForms;
using Xunit;

namespace LorroTix.Tests
{
    /// <summary>Shared steps of the sales tests.</summary>
    static class Sales
    {
        /// <summary>
        /// Signs in; a customer, a product (none in stock) and a sale tax (ST, 5 %) are made on the server, and the Sync
        /// page pulls them into the app's local tables the document forms pick from.
        /// </summary>
        public static (int Customer, int Product) SignInWithCustomerAndProduct()
        {
            AppSession.SignIn();
            var customer = AppSession.Post("customers", new { Name = "Acme Traders", Code = "C-00001", IsActive = true, CurrencyId = 1 });
            var product = AppSession.Post("products", new { Name = "Pen", Code = "P-00001", SalePrice = 40m, PurchasePrice = 25m, Symbol = "pcs", ProductType = 1, IsForSale = true, IsForPurchase = true, IsActive = true });
            AppSession.Post("taxes", new { Name = "Sales Tax", Abbreviation = "ST", Rate = 5, In = true, Out = true, AccountInId = 1, AccountOutId = 1 }, company: true);
            var syncPage = AppSession.Open<LorroTix.Views.Sync.SyncView>("Sync");
            var sync = (SyncViewModel)syncPage.BindingContext;
            // The sign-in's own pull may still be under way: sync again until they and a sale tax are in the local tables.
            var customers = LorroTix.Bootstrap.AppContainer.Resolve<ICustomerService>();
            var products = LorroTix.Bootstrap.AppContainer.Resolve<IProductService>();
            var taxes = LorroTix.Bootstrap.AppContainer.Resolve<ITaxesService>();
            for (var tries = 0; ; tries++)
            {
                var local = customers.GetAllCustomers(null);
                var pens = products.GetProductForSale("Pen");
                AppSession.RunUntil(() => local.IsCompleted && pens.IsCompleted);
                if (local.Result.ModelList.Count == 1 && pens.Result.ModelList.Count == 1 && taxes.GetTaxesInForSale().Result.ModelList.Count == 1)
                {
                    break;
                }
                Assert.True(tries < 5, "the customer and the product did not come down");
                var done = AppSession.Dialogs.Messages.Count(m => m.StartsWith("Toast: Synchronization"));
                AppSession.Menu(syncPage, "Sync all");
                AppSession.RunUntil(() => !sync.IsBusy && AppSession.Dialogs.Messages.Count(m => m.StartsWith("Toast: Synchronization")) > done);
            }
            return ((int)customer["Id"], (int)product["Id"]);
        }

        /// <summary>
        /// Presses the form's "Add Product Detail"; on the line page picks the pen, types the quantity
        /// (and does what more is given) and taps Save, back to the form; returns the line page.
        /// </summary>
        public static Page AddPens<TLinePage>(ViewModelBase form, decimal quantity, Action<Page> more = null) where TLinePage : Page
        {
            var formPage = AppSession.Shown;
            AppSession.Press(formPage, "Add Product Detail");
            var linePage = AppSession.WaitFor<TLinePage>();
            dynamic line = linePage.BindingContext;
            // The form listens for the line once the line form has loaded.
            AppSession.RunUntil(() => !form.IsBusy && line.ProductList?.Count > 0);
            AppSession.Choose(linePage, "Pen");
            var detail = ((object)line).GetType().GetProperty(typeof(TLinePage).Name.Replace("FormView", ""));
            var priced = detail.PropertyType.GetProperty("Price") != null;
            AppSession.RunUntil(() => ((dynamic)detail.GetValue(line)).Quantity == 1m && (!priced || ((dynamic)detail.GetValue(line)).Price == 40m));
            AppSession.Type(linePage, "Quantity", quantity);
            more?.Invoke(linePage);
            AppSession.Menu(linePage, "Save");
            AppSession.RunUntil(() => AppSession.Shown == formPage);
            return linePage;
        }

        /// <summary>A new document's line page, the product chosen once the page heeds it.</summary>
        public static (Page Form, Page Line) NewLine<TList, TForm, TLine>(string menu, string product) where TList : Page where TForm : Page where TLine : Page
        {
            AppSession.Open<TList>(menu);
            AppSession.Menu(AppSession.Shown, "Add");
            var page = AppSession.WaitFor<TForm>();
            AppSession.Press(page, "Add Product Detail");
            var linePage = AppSession.WaitFor<TLine>();
            AppSession.RunUntil(() => ((dynamic)linePage.BindingContext).Flag == 0);
            AppSession.Choose(linePage, product);
            return (page, linePage);
        }

        /// <summary>On a line page: 10 % in its discount box, then 6 off (Trade) from its "+" page, back on the line page.</summary>
        public static void TwoDiscounts(Page linePage)
        {
            AppSession.Choose(linePage, "%");
            AppSession.Type(linePage, "Discount %", 10);
            TradeDiscount(linePage, "amt", "Discount in amount", 6);
        }

        /// <summary>On a line page, through its "+": the discount Trade of this type and value on the "+" page, back on the line page.</summary>
        public static void TradeDiscount(Page linePage, string type, string hint, decimal value)
        {
            AppSession.Press(linePage, "+");
            var discountPage = AppSession.WaitFor<LorroTix.Views.MultipleDiscounts.MultipleDiscountFormView>();
            AppSession.RunUntil(() => ((MultipleDiscountViewModel)discountPage.BindingContext).DiscountList?.Count == 2);
            AppSession.Choose(discountPage, "Trade");
            AppSession.Choose(discountPage, type);
            AppSession.Type(discountPage, hint, value);
            AppSession.Menu(discountPage, "Save and Close");
            AppSession.RunUntil(() => AppSession.Shown == linePage);
        }

        /// <summary>Whether the line page's "+" and all that holds it are shown, as the user sees it.</summary>
        public static bool PlusShown(Page linePage) => AppSession.Visible(linePage.Descendants().OfType<Syncfusion.XForms.Buttons.SfButton>().Single(b => b.Text == "+"));

        /// <summary>The texts of the rows of the line's taxes list (saleTaxesListView) on the line page or in its taxes popup.</summary>
        public static string TaxRows(Element root) =>
            string.Join(" ", root.Descendants().OfType<SfListView>().Single(l => l.StyleId == "saleTaxesListView").Descendants().OfType<Label>().Select(l => l.Text));

        /// <summary>Signs in with the customer and the pen; a sale order of two pens (its line given what more is given, and a line of one pen given what second gives
        /// when given, the order coming to net) is made and approved from its form.</summary>
        public static SaleOrderListViewModel ApprovedSaleOrder(Action<Page> more = null, decimal net = 80m, Action<Page> second = null)
        {
            SignInWithCustomerAndProduct();
            var list = (SaleOrderListViewModel)AppSession.Open<SaleOrderListView>("Sale Orders").BindingContext;
            AppSession.Menu(AppSession.Shown, "Add");
            var page = AppSession.WaitFor<SaleOrderFormView>();
            var form = (SaleOrderFormViewModel)page.BindingContext;
            AppSession.RunUntil(() => form.CustomerList?.Count > 0);
            AppSession.Choose(page, "Acme Traders");
            AddPens<SaleOrderDetailFormView>(form, 2, more);
            if (second != null)
            {
                AddPens<SaleOrderDetailFormView>(form, 1, second);
            }
            AppSession.RunUntil(() => form.SaleOrder.NetAmount == net);
            AppSession.Menu(page, "Save And Approve");
            AppSession.WaitFor<SaleOrderListView>();
            AppSession.RunUntil(() => list.SaleOrder.Count == 1 && list.SaleOrder[0].Status == SaleOrderStatus.Approved && list.SaleOrder[0].NetAmount == net);
            return list;
        }

        /// <summary>Taps the page's "Download PDF" toolbar item and returns the PDF the phone saved, whose file name starts so, as text.</summary>
        public static string SavedPdf(Page page, string fileName)
        {
            var phone = (LorroTix.Host.FileSave)DependencyService.Get<ISave>();
            AppSession.Menu(page, "Download PDF");
            AppSession.RunUntil(() => System.IO.Path.GetFileName(phone.LastPath ?? "").StartsWith(fileName));
            return Encoding.Latin1.GetString(System.IO.File.ReadAllBytes(phone.LastPath));
        }
    }

    /// <summary>Customers, customer categories and the sale documents.</summary>
    public class SalesTests
    {
        /// <summary>Signs in and adds the customer Acme Traders in the customer form; the list shows it with its code.</summary>
        static CustomerListViewModel AddedCustomer()
        {
            AppSession.SignIn();
            var list = (CustomerListViewModel)AppSession.Open<CustomerListView>("Customers").BindingContext;
            AppSession.Menu(AppSession.Shown, "Add");
            var page = AppSession.WaitFor<CustomerFormView>();
            AppSession.RunUntil(() => ((CustomerFormViewModel)page.BindingContext).PageTitle == "Add Customer");
            AppSession.Type(page, "Customer Name", "Acme Traders");
            AppSession.Menu(page, "Save");
            AppSession.WaitFor<CustomerListView>();
            AppSession.RunUntil(() => list.Customers.Any(c => c.Name == "Acme Traders" && !string.IsNullOrEmpty(c.Code)));
            return list;
        }

        [Fact]
        public void CustomerIsAddedEditedAndDeleted()
        {
            var list = AddedCustomer();
            AppSession.TapRow(list.Customers.Single());
            var page = AppSession.WaitFor<CustomerFormView>();
            var form = (CustomerFormViewModel)page.BindingContext;
            AppSession.RunUntil(() => form.PageTitle == "Edit Customer" && form.Customer.Name == "Acme Traders");
            AppSession.Type(page, "Customer Name", "Acme Wholesale");
            AppSession.Menu(page, "Save");
            AppSession.WaitFor<CustomerListView>();
            AppSession.RunUntil(() => list.Customers.Count == 1 && list.Customers[0].Name == "Acme Wholesale");

            AppSession.RemoveLine(AppSession.Shown, list.Customers, 0);
            AppSession.RunUntil(() => AppSession.Dialogs.Messages.Contains("Toast: Customer has been deleted successfully."));
        }
    
        [Fact]
        public void CustomerAddedInTheFormIsPickedInAReport()
        {
            AddedCustomer();
            AppSession.Sync();

            var catalogue = (LorroTix.ViewModels.Reports.ReportListViewModel)AppSession.Open<ReportListView>("All Reports").BindingContext;
            AppSession.TapRow(catalogue.ReportList.Single(r => r.Title == "Customer Ledger Report"));
            AppSession.RunUntil(() => (AppSession.Shown.BindingContext as LorroTix.ViewModels.Reports.CustomerLedgerReportFormViewModel)?.CustomerList?.Any(c => c.Name == "Acme Traders") == true);
        }

        [Fact]
        public void CustomerCategoryIsAddedEditedAndDeleted()
        {
            AppSession.SignIn();
            var list = (CustomerCategoryListViewModel)AppSession.Open<CustomerCategoryListView>("Customer Categories").BindingContext;
            AppSession.Menu(AppSession.Shown, "Add");
            var page = AppSession.WaitFor<CustomerCategoryFormView>();
            var form = (CustomerCategoryFormViewModel)page.BindingContext;
            AppSession.RunUntil(() => form.PageTitle == "Add Customer Category");
            AppSession.Type(page, "Customer Category Name", "Retail");
            AppSession.Menu(page, "Save");
            AppSession.WaitFor<CustomerCategoryListView>();
            AppSession.RunUntil(() => list.CustomerCategory.Any(c => c.Name == "Retail"));

            AppSession.TapRow(list.CustomerCategory.Single(c => c.Name == "Retail"));
            page = AppSession.WaitFor<CustomerCategoryFormView>();
            form = (CustomerCategoryFormViewModel)page.BindingContext;
            AppSession.RunUntil(() => form.CustomerCategory?.Name == "Retail");
            AppSession.Type(page, "Customer Category Name", "Wholesale");
            AppSession.Menu(page, "Save");
            AppSession.WaitFor<CustomerCategoryListView>();
            AppSession.RunUntil(() => list.CustomerCategory.Any(c => c.Name == "Wholesale") && list.CustomerCategory.All(c => c.Name != "Retail"));

            AppSession.RemoveLine(AppSession.Shown, list.CustomerCategory, list.CustomerCategory.IndexOf(list.CustomerCategory.Single(c => c.Name == "Wholesale")));
            AppSession.RunUntil(() => AppSession.Dialogs.Messages.Contains("Toast: Customer category has been deleted successfully."));
            Assert.DoesNotContain(list.CustomerCategory, c => c.Name == "Wholesale");
        }
    
        [Fact]
        public void SaleInvoiceIsApprovedAfterTheUserAllowsOutOfStock()
        {
            Sales.SignInWithCustomerAndProduct();
            var list = (SaleInvoiceListViewModel)AppSession.Open<SaleInvoiceListView>("Sale Invoices").BindingContext;
            AppSession.Menu(AppSession.Shown, "Add");
            var page = AppSession.WaitFor<SaleInvoiceFormView>();
            var form = (SaleInvoiceFormViewModel)page.BindingContext;
            AppSession.RunUntil(() => form.CustomerList?.Count > 0);

            Sales.AddPens<SaleInvoiceDetailFormView>(form, 3);
            // A second line is kept beside the first.
            Sales.AddPens<SaleInvoiceDetailFormView>(form, 2);
            AppSession.RunUntil(() => form.SaleInvoice.NetAmount == 200m);
            Assert.Equal(2, form.SaleInvoice.SaleInvoiceDetails.Count);
            // Each line's row shows its product, quantity, price and amount.
            Books.Shows(form.SaleInvoice.SaleInvoiceDetails[0], "Pen", "3 pcs", "40.00", "120.00");
            // Opened again and saved, the line keeps its quantity (and goes to the end of the list).
            AppSession.TapRow(form.SaleInvoice.SaleInvoiceDetails[0]);
            var linePage = AppSession.WaitFor<SaleInvoiceDetailFormView>();
            AppSession.RunUntil(() => ((SaleInvoiceDetailFormViewModel)linePage.BindingContext).Flag == 0 && !form.IsBusy);
            AppSession.Menu(linePage, "Save");
            AppSession.RunUntil(() => AppSession.Shown == page);
            AppSession.RunUntil(() => form.SaleInvoice.SaleInvoiceDetails.Count == 2);
            Books.Shows(form.SaleInvoice.SaleInvoiceDetails[1], "Pen", "3 pcs", "40.00", "120.00");

            // Without a customer the page refuses it, its customer label saying why.
            AppSession.Menu(page, "Save And Approve");
            AppSession.RunUntil(() => page.Descendants().OfType<Label>().Any(l => l.Text == "Customer is required." && l.IsVisible));
            AppSession.Choose(page, "Acme Traders");

            // No pen in stock: the server refuses, the app asks, the user allows it.
            AppSession.Menu(page, "Save And Approve");
            var popup = page.FindByName<SfPopupLayout>("Confirmation");
            AppSession.RunUntil(() => popup.IsOpen);
            // It shows why: its title and the pen in its grid.
            Assert.Superset(new[] { "Quantity is out of stock", "Pen" }.ToHashSet(), popup.PopupView.Descendants().OfType<Label>().Where(l => l.IsVisible).Select(l => l.Text).ToHashSet());
            popup.PopupView.Accept();
            AppSession.WaitFor<SaleInvoiceListView>();
            AppSession.RunUntil(() => list.SaleInvoice.Any(i => i.Status == SaleInvoiceStatus.Approved && i.NetAmount == 200m));

            // The row's swipe offers the payment reminder beside the delete: its PDF is saved through the phone.
            var phone = (LorroTix.Host.FileSave)Xamarin.Forms.DependencyService.Get<LorroTix.Models.ISave>();
            var invoices = AppSession.Shown.Descendants().OfType<SfListView>().Single(l => l.ItemsSource == list.SaleInvoice);
            invoices.SwipeItem(list.SaleInvoice[0], -200);
            AppSession.TapText(invoices.SwipeView, "Payment Reminder");
            AppSession.RunUntil(() => System.IO.Path.GetFileName(phone.LastPath ?? "").StartsWith("SaleInvoice-"));
            var reminder = Encoding.Latin1.GetString(System.IO.File.ReadAllBytes(phone.LastPath));
            Assert.StartsWith("%PDF", reminder);
            Assert.EndsWith("-Acme Traders.pdf", phone.LastPath);

            // Its PDF, from the invoice's own page, is saved through the phone.
            AppSession.TapRow(list.SaleInvoice.First());
            page = AppSession.WaitFor<SaleInvoiceFormView>();
            form = (SaleInvoiceFormViewModel)page.BindingContext;
            AppSession.RunUntil(() => form.SaleInvoice?.Id > 0);
            AppSession.Menu(page, "Download PDF");
            AppSession.RunUntil(() => phone.LastPath?.Contains("SaleInvoice") == true && System.IO.File.ReadAllBytes(phone.LastPath).Length > 0);

            // Copied into a new invoice, saved; then the first one is marked sent and voided from its page.
            AppSession.Menu(page, "Copy");
            AppSession.RunUntil(() => form.SaleInvoice.Id == 0 && form.SaleInvoice.SaleInvoiceDetails.Count == 2);
            AppSession.Menu(page, "Save And Close");
            AppSession.WaitFor<SaleInvoiceListView>();
            AppSession.RunUntil(() => list.SaleInvoice.Count == 2 && list.SaleInvoice.Any(i => i.Status == SaleInvoiceStatus.Pending && i.NetAmount == 200m));
            foreach (var action in new[] { "Mark As Sent", "Void" })
            {
                AppSession.TapRow(list.SaleInvoice.Single(i => i.Status == SaleInvoiceStatus.Approved));
                page = AppSession.WaitFor<SaleInvoiceFormView>();
                form = (SaleInvoiceFormViewModel)page.BindingContext;
                AppSession.RunUntil(() => form.SaleInvoice?.Id > 0 && !form.IsBusy);
                AppSession.Menu(page, action);
                AppSession.WaitFor<SaleInvoiceListView>();
            }
            AppSession.RunUntil(() => list.SaleInvoice.Count(i => i.Status == SaleInvoiceStatus.Void) == 1);
            // The void one is listed with its net and no balance.
            Books.Shows(list.SaleInvoice.Single(i => i.Status == SaleInvoiceStatus.Void), "200.00", "0.00");
        }
    
        [Fact]
        public void SaleInvoiceWithAnUploadedPhotoIsApprovedAgainstStockReceivedInAWarehouse()
        {
            var (customer, pen) = Sales.SignInWithCustomerAndProduct();
            var warehouse = (int)AppSession.Post("warehouses", new { Name = "Main store", IsActive = true })["Id"];
            AppSession.Post("PurchaseReceipts/SaveAndApprove", new { Date = DateTime.Today, WarehouseId = warehouse, PurchaseReceiptDetails = new[] { new { ProductId = pen, Quantity = 5, WarehouseId = warehouse } } });
            var list = (SaleInvoiceListViewModel)AppSession.Open<SaleInvoiceListView>("Sale Invoices").BindingContext;
            AppSession.Menu(AppSession.Shown, "Add");
            var page = AppSession.WaitFor<SaleInvoiceFormView>();
            var form = (SaleInvoiceFormViewModel)page.BindingContext;
            AppSession.RunUntil(() => form.CustomerList?.Count > 0);
            AppSession.Choose(page, "Acme Traders");
            // Of three lines, the second is swiped open and deleted.
            foreach (var quantity in new[] { 3m, 1m, 2m })
            {
                Sales.AddPens<SaleInvoiceDetailFormView>(form, quantity);
            }
            AppSession.RemoveLine(page, form.SaleInvoice.SaleInvoiceDetails, 1);
            // Before the first save, two photos are uploaded; each row's "..." offers Download and Delete:
            // the first is downloaded, the second deleted.
            var photo = AppSession.UploadPhoto(page);
            var other = AppSession.UploadPhoto(page);
            AppSession.RunUntil(() => form.SaleInvoice.Attachments?.Count == 2);
            var attachments = page.Descendants().OfType<SfListView>().Single(l => l.ItemsSource == form.SaleInvoice.Attachments);
            foreach (var (name, action, toast) in new[] { (photo, "Download", "File downloaded."), (other, "Delete", "Attachment has been deleted successfully.") })
            {
                var from = AppSession.Dialogs.Messages.Count;
                LorroTix.Platform.PlatformServices.ActionSheetAnswers.Enqueue(action);
                attachments.Descendants().OfType<Grid>().Single(g => g.Children.OfType<Label>().Any(l => l.Text == name)).Children.OfType<Syncfusion.XForms.Buttons.SfButton>().Single().SendClicked();
                AppSession.WaitForToast(from, toast);
            }
            AppSession.Menu(page, "Save And Approve");
            AppSession.WaitFor<SaleInvoiceListView>();
            AppSession.RunUntil(() => list.SaleInvoice.Any(i => i.Status == SaleInvoiceStatus.Approved && i.NetAmount == 200m));
            var held = AppSession.Send(System.Net.Http.HttpMethod.Get, "SaleInvoices/" + list.SaleInvoice.Single().Id);
            Assert.Equal((customer, "Approved", "3,2", photo), ((int)held["CustomerId"], (string)held["Status"], string.Join(",", held["SaleInvoiceDetails"].Select(l => (int)l["Quantity"])), (string)held["Attachments"].Single()["Name"]));
        }

        [Fact]
        public void SaleQuotationIsApprovedAndMadeIntoAnOrder()
        {
            Sales.SignInWithCustomerAndProduct();
            // A sale tax, entered on the web, is pulled once the sign-in's sync is done.
            AppSession.Post("taxes", new { Name = "Value Added Tax", Abbreviation = "VAT", Rate = 10, In = true, Out = true, AccountInId = 1, AccountOutId = 1 }, company: true);
            AppSession.RunUntil(() => !(bool)typeof(LorroTix.SQLLIteDB.SQLLiteHelper).GetField("instanceLock", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null));
            AppSession.Sync();
            var list = (SaleQuotationListViewModel)AppSession.Open<SaleQuotationListView>("Sale Quotations").BindingContext;
            AppSession.Menu(AppSession.Shown, "Add");
            var page = AppSession.WaitFor<SaleQuotationFormView>();
            var form = (SaleQuotationFormViewModel)page.BindingContext;
            AppSession.RunUntil(() => form.CustomerList?.Count > 0);
            AppSession.Choose(page, "Acme Traders");
            // The line's page is titled.
            Assert.Equal("Add Product Detail", Sales.AddPens<SaleQuotationDetailFormView>(form, 4).Title);
            AppSession.RunUntil(() => form.SaleQuotation.NetAmount == 160m);
            // The line, opened again, takes VAT on its sale price in its taxes popup, and the quotation its 10 %;
            // opened once more, it loses the tax by its row's swipe and delete, and the quotation is as before.
            // A total of the quotation: the amount beside the last caption that begins so.
            string Total(string caption) => page.Descendants().OfType<Label>().Last(l => l.Text?.StartsWith(caption) == true).Parent.Descendants().OfType<Label>().Last().FormattedText?.ToString();
            foreach (var (button, row, tax, net) in new[] { ("Add Tax", "VAT (10%) - On Sale Price", "16.00", "176.00"), ("Change Tax", "", "0.00", "160.00") })
            {
                AppSession.TapRow(form.SaleQuotation.SaleQuotationDetails[0]);
                var linePage = AppSession.WaitFor<SaleQuotationDetailFormView>();
                AppSession.RunUntil(() => ((dynamic)linePage.BindingContext).Flag == 0);
                AppSession.Press(linePage, button);
                var popup = linePage.Descendants().OfType<SfPopupLayout>().Single();
                AppSession.RunUntil(() => popup.IsOpen);
                var taxes = popup.PopupView;
                if (button == "Add Tax")
                {
                    AppSession.Choose(taxes, "VAT");
                    AppSession.Choose(taxes, "Sale Price");
                    AppSession.Press(taxes, "Add");
                }
                else
                {
                    var rows = taxes.Descendants().OfType<SfListView>().Single();
                    rows.SwipeItem(((System.Collections.IList)rows.ItemsSource)[0], -200);
                    var delete = rows.SwipeView.Descendants().OfType<View>().Single(v => v.GestureRecognizers.Any());
                    ((TapGestureRecognizer)delete.GestureRecognizers.Single()).SendTapped(delete);
                }
                AppSession.RunUntil(() => Sales.TaxRows(taxes) == row);
                taxes.Accept();
                AppSession.Menu(linePage, "Save");
                AppSession.RunUntil(() => AppSession.Shown == page && Total("Tax: ") == tax && Total("Net (") == net);
            }
            AppSession.Menu(page, "Save And Approve");
            AppSession.WaitFor<SaleQuotationListView>();
            AppSession.RunUntil(() => list.SaleQuotation.Any(q => q.Status == SaleQuotationStatus.Approved && q.NetAmount == 160m));

            // A copy, saved and approved beside it, is voided from its page's "Void", then swiped to its delete and deleted.
            AppSession.TapRow(list.SaleQuotation[0]);
            page = AppSession.WaitFor<SaleQuotationFormView>();
            form = (SaleQuotationFormViewModel)page.BindingContext;
            AppSession.RunUntil(() => form.SaleQuotation.Status == SaleQuotationStatus.Approved && !form.IsBusy);
            AppSession.Menu(page, "Copy");
            AppSession.RunUntil(() => form.SaleQuotation.Id == 0 && form.SaleQuotation.SaleQuotationDetails.Count == 1);
            AppSession.Menu(page, "Save And Approve");
            AppSession.WaitFor<SaleQuotationListView>();
            AppSession.RunUntil(() => list.SaleQuotation.Count(q => q.Status == SaleQuotationStatus.Approved) == 2);
            var copy = list.SaleQuotation.Max(q => q.Id);
            AppSession.TapRow(list.SaleQuotation.Single(q => q.Id == copy));
            page = AppSession.WaitFor<SaleQuotationFormView>();
            form = (SaleQuotationFormViewModel)page.BindingContext;
            AppSession.RunUntil(() => form.SaleQuotation.Id == copy && !form.IsBusy);
            AppSession.Menu(page, "Void");
            AppSession.WaitFor<SaleQuotationListView>();
            AppSession.RunUntil(() => list.SaleQuotation.Any(q => q.Id == copy && q.Status == SaleQuotationStatus.Void));
            Assert.Equal("Void", (string)AppSession.Send(System.Net.Http.HttpMethod.Get, "SaleQuotations/" + copy)["Status"]);
            // Opened again, the void copy offers only its copy, PDF and sending, not its approval.
            AppSession.TapRow(list.SaleQuotation.Single(q => q.Id == copy));
            page = AppSession.WaitFor<SaleQuotationFormView>();
            form = (SaleQuotationFormViewModel)page.BindingContext;
            AppSession.RunUntil(() => form.SaleQuotation.Id == copy && !form.IsBusy);
            AppSession.RunUntil(() => string.Join(",", page.ToolbarItems.Select(t => t.Text).OrderBy(t => t)) == "Copy,Download PDF,Send");
            list = (SaleQuotationListViewModel)AppSession.Open<SaleQuotationListView>("Sale Quotations").BindingContext;
            // Each row shows its customer, number, amount and status.
            var quotations = AppSession.Shown.Descendants().OfType<SfListView>().Single(l => l.ItemsSource == list.SaleQuotation);
            string[] Shown() => quotations.Descendants().OfType<Label>().Select(l => l.Text).ToArray();
            AppSession.RunUntil(() => Shown().Count(t => t == "Acme Traders") == 2 && Shown().Contains("Void") && Shown().Contains("Approved"));
            Assert.Contains(list.SaleQuotation.Single(q => q.Id == copy).Number, Shown());
            AppSession.RemoveLine(AppSession.Shown, list.SaleQuotation, list.SaleQuotation.IndexOf(list.SaleQuotation.Single(q => q.Id == copy)));
            AppSession.RunUntil(() => AppSession.Dialogs.Messages.Contains("Toast: Sale quotation has been deleted successfully."));
            AppSession.RunUntil(() => Shown().Count(t => t == "Acme Traders") == 1 && !Shown().Contains("Void"));
            Assert.Single(AppSession.Send(System.Net.Http.HttpMethod.Get, "SaleQuotations?page=1&size=10")["ModelList"]);

            // The customer accepts it; then the order is made from it.
            foreach (var (action, status) in new[] { ("Accepted", SaleQuotationStatus.Approved), ("Create Order", SaleQuotationStatus.Accepted) })
            {
                AppSession.RunUntil(() => list.SaleQuotation.Count == 1 && list.SaleQuotation[0].Status == status);
                AppSession.TapRow(list.SaleQuotation[0]);
                page = AppSession.WaitFor<SaleQuotationFormView>();
                form = (SaleQuotationFormViewModel)page.BindingContext;
                AppSession.RunUntil(() => form.SaleQuotation.Status == status && !form.IsBusy);
                if (action == "Accepted")
                {
                    var pdf = Sales.SavedPdf(page, "SaleQuotation-");
                    Assert.StartsWith("%PDF", pdf);
                    Assert.Contains("Acme Traders", pdf);
                }
                AppSession.Menu(page, action);
                if (action == "Accepted")
                {
                    AppSession.WaitFor<SaleQuotationListView>();
                }
            }
            var order = (SaleOrderFormViewModel)AppSession.WaitFor<SaleOrderFormView>().BindingContext;
            AppSession.RunUntil(() => order.SaleOrder?.SaleOrderDetails?.Count == 1);
            Assert.Equal("Acme Traders", order.SelectedCustomer?.Name);
            Assert.Equal(4m, order.SaleOrder.SaleOrderDetails[0].Quantity);
            // Its page shows its own date (today) as its delivery date.
            AppSession.RunUntil(() => AppSession.Shown.Descendants().OfType<DatePicker>().Count(d => d.Date == DateTime.Today) == 2);
        }
    
        [Fact]
        public void SaleOrderIsApprovedAndInvoiced()
        {
            var list = Sales.ApprovedSaleOrder();
            // Two warehouses entered on the web, the second the default, five pens received in the first and three
            // in the second; pulled into the app.
            var back = (int)AppSession.Post("warehouses", new { Name = "Back store", IsActive = true })["Id"];
            var main = (int)AppSession.Post("warehouses", new { Name = "Main store", IsDefault = true, IsActive = true })["Id"];
            var pen = (int)AppSession.Send(System.Net.Http.HttpMethod.Get, "products?page=1&size=1")["ModelList"][0]["Id"];
            AppSession.Post("PurchaseReceipts/SaveAndApprove", new { Date = DateTime.Today, PurchaseReceiptDetails = new[] { new { ProductId = pen, Quantity = 5, WarehouseId = back }, new { ProductId = pen, Quantity = 3, WarehouseId = main } } });
            AppSession.Sync();
            list = (SaleOrderListViewModel)AppSession.Open<SaleOrderListView>("Sale Orders").BindingContext;
            AppSession.RunUntil(() => list.SaleOrder.Count == 1);
            AppSession.TapRow(list.SaleOrder[0]);
            var page = AppSession.WaitFor<SaleOrderFormView>();
            var form = (SaleOrderFormViewModel)page.BindingContext;
            AppSession.RunUntil(() => form.SaleOrder.Status == SaleOrderStatus.Approved && !form.IsBusy);
            // With the server out of reach, its PDF, downloaded or sent, is refused with a toast, and the order is not left busy.
            var server = AppSession.PointServerAt();
            foreach (var action in new[] { "Download PDF", "Send" })
            {
                var from = AppSession.Dialogs.Messages.Count;
                AppSession.Menu(page, action);
                AppSession.WaitForToast(from, "Unable to get the PDF.");
                AppSession.RunUntil(() => !form.IsBusy);
            }
            AppSession.PointServerAt(server);
            AppSession.Menu(page, "Create Sale Invoice");
            var invoicePage = AppSession.WaitFor<SaleInvoiceFormView>();
            var invoice = (SaleInvoiceFormViewModel)invoicePage.BindingContext;
            AppSession.RunUntil(() => invoice.SaleInvoice?.SaleInvoiceDetails?.Count == 1 && invoice.SelectedCustomer != null);
            Assert.Equal("Acme Traders", invoice.SelectedCustomer?.Name);
            Assert.Equal(2m, invoice.SaleInvoice.SaleInvoiceDetails[0].Quantity);
            // Its line, tapped, opens on the default warehouse and the stock there.
            AppSession.TapRow(invoice.SaleInvoice.SaleInvoiceDetails[0]);
            var linePage = AppSession.WaitFor<SaleInvoiceDetailFormView>();
            AppSession.RunUntil(() => ((SaleInvoiceDetailFormViewModel)linePage.BindingContext).Flag == 0 && !invoice.IsBusy);
            AppSession.RunUntil(() => linePage.Descendants().OfType<Syncfusion.XForms.ComboBox.SfComboBox>().Any(b => b.Text == "Main store" && b.IsVisible)
                && linePage.Descendants().OfType<Label>().Any(l => l.FormattedText?.ToString() == "Available qty: 3 pcs"));
        }

        [Fact]
        public void SaleOrderDeliveredAndInvoicedIsCompleted()
        {
            // The order names the pen twice: its second line, of one pen, is given 10 % in its discount box (36).
            var orders = Sales.ApprovedSaleOrder(net: 116m, second: line => AppSession.Type(line, "Discount %", 10));

            // The order's delivery, approved though no pen is in stock.
            AppSession.TapRow(orders.SaleOrder[0]);
            var page = AppSession.WaitFor<SaleOrderFormView>();
            AppSession.RunUntil(() => ((SaleOrderFormViewModel)page.BindingContext).SaleOrder.Id > 0 && !((SaleOrderFormViewModel)page.BindingContext).IsBusy);
            AppSession.Menu(page, "Create Sale Delivery");
            var deliveryPage = AppSession.WaitFor<SaleDeliveryFormView>();
            var delivery = (SaleDeliveryFormViewModel)deliveryPage.BindingContext;
            AppSession.RunUntil(() => delivery.SaleDelivery?.Id > 0 && delivery.SaleDelivery.SaleDeliveryDetails?.Count == 2 && !delivery.IsBusy);
            AppSession.Menu(deliveryPage, "Save And Approve");
            var popup = deliveryPage.FindByName<SfPopupLayout>("Confirmation");
            AppSession.RunUntil(() => popup.IsOpen);
            popup.PopupView.Accept();
            AppSession.RunUntil(() => AppSession.Shown != deliveryPage);

            // The delivery's invoice, priced from the order.
            var deliveries = (SaleDeliveryListViewModel)AppSession.Open<SaleDeliveryListView>("Sale Deliveries").BindingContext;
            AppSession.RunUntil(() => deliveries.SaleDelivery.Count == 1 && deliveries.SaleDelivery[0].Status == SaleDeliveryStatus.Approved);
            AppSession.TapRow(deliveries.SaleDelivery[0]);
            deliveryPage = AppSession.WaitFor<SaleDeliveryFormView>();
            delivery = (SaleDeliveryFormViewModel)deliveryPage.BindingContext;
            AppSession.RunUntil(() => delivery.SaleDelivery?.Status == SaleDeliveryStatus.Approved && !delivery.IsBusy);
            AppSession.Menu(deliveryPage, "Create Sale Invoice");
            var invoicePage = AppSession.WaitFor<SaleInvoiceFormView>();
            var invoice = (SaleInvoiceFormViewModel)invoicePage.BindingContext;
            AppSession.RunUntil(() => invoice.SaleInvoice?.SaleInvoiceDetails?.Count == 2 && !invoice.IsBusy);
            // Each line shows its own order line's share: two pens 80.00; one pen 4.00 off, 36.00.
            Books.Shows(invoice.SaleInvoice.SaleInvoiceDetails[0], "2 pcs", "40.00", "80.00");
            Books.Shows(invoice.SaleInvoice.SaleInvoiceDetails[1], "1 pcs", "40.00", "4.00", "36.00");
            // Its line, tapped, opens on the stock the delivery left (no warehouse: all of them), and is saved back.
            AppSession.TapRow(invoice.SaleInvoice.SaleInvoiceDetails[0]);
            var linePage = AppSession.WaitFor<SaleInvoiceDetailFormView>();
            AppSession.RunUntil(() => ((SaleInvoiceDetailFormViewModel)linePage.BindingContext).Flag == 0 && !invoice.IsBusy);
            AppSession.RunUntil(() => linePage.Descendants().OfType<Label>().Any(l => l.FormattedText?.ToString() == "Available qty: -3.0 pcs"));
            AppSession.Menu(linePage, "Save");
            AppSession.RunUntil(() => AppSession.Shown == invoicePage && invoice.SaleInvoice.NetAmount == 116m);
            AppSession.Menu(invoicePage, "Save And Approve");
            AppSession.RunUntil(() => AppSession.Shown != invoicePage);
            var invoices = (SaleInvoiceListViewModel)AppSession.Open<SaleInvoiceListView>("Sale Invoices").BindingContext;
            AppSession.RunUntil(() => invoices.SaleInvoice.Count == 1 && invoices.SaleInvoice[0].Status == SaleInvoiceStatus.Approved);
            Books.Shows(invoices.SaleInvoice[0], "116.00");
            // The delivery, all invoiced, is listed Invoiced; opened, it offers no second invoice.
            deliveries = (SaleDeliveryListViewModel)AppSession.Open<SaleDeliveryListView>("Sale Deliveries").BindingContext;
            AppSession.RunUntil(() => deliveries.SaleDelivery.Count == 1 && deliveries.SaleDelivery[0].Status == SaleDeliveryStatus.Invoiced);
            Books.Shows(deliveries.SaleDelivery[0], "Invoiced");
            AppSession.TapRow(deliveries.SaleDelivery[0]);
            deliveryPage = AppSession.WaitFor<SaleDeliveryFormView>();
            delivery = (SaleDeliveryFormViewModel)deliveryPage.BindingContext;
            AppSession.RunUntil(() => delivery.SaleDelivery?.Status == SaleDeliveryStatus.Invoiced && !delivery.IsBusy && deliveryPage.ToolbarItems.All(t => t.Text != "Create Sale Invoice"));

            // The order, delivered, is offered and takes Completed.
            orders = (SaleOrderListViewModel)AppSession.Open<SaleOrderListView>("Sale Orders").BindingContext;
            AppSession.RunUntil(() => orders.SaleOrder.Count == 1);
            AppSession.TapRow(orders.SaleOrder[0]);
            page = AppSession.WaitFor<SaleOrderFormView>();
            var form = (SaleOrderFormViewModel)page.BindingContext;
            AppSession.RunUntil(() => form.SaleOrder.Status == SaleOrderStatus.Delivered && !form.IsBusy);
            AppSession.Menu(page, "Completed");
            AppSession.WaitFor<SaleOrderListView>();
            AppSession.RunUntil(() => orders.SaleOrder.Count == 1 && orders.SaleOrder[0].Status == SaleOrderStatus.Completed);
        }

        [Fact]
        public void SaleLineTaxRowsShowTheTaxNameAmountAndRate()
        {
            AppSession.SignIn();
            var vat = AppSession.Post("taxes", new { Name = "Value Added Tax", Abbreviation = "VAT", Rate = 10, In = true, Out = true, AccountInId = 1, AccountOutId = 1 }, company: true);
            AppSession.Post("Products", new { Name = "Ink", Code = "I-1", IsActive = true, IsForSale = true, SalePrice = 50, Symbol = "pcs", ProductType = 1, SaleTaxes = new[] { new { TaxId = (int)vat["Id"], AppliedOn = 1, Sort = 0 } } });
            AppSession.Post("taxes", new { Name = "Sales Tax", Abbreviation = "ST", Rate = 5, In = true, Out = true, AccountInId = 1, AccountOutId = 1 }, company: true);
            Books.Masters();
            TaxRow<SaleOrderListView, SaleOrderFormView, SaleOrderDetailFormView>("Sale Orders", "7.50", "5.00");
            TaxRow<SaleInvoiceListView, SaleInvoiceFormView, SaleInvoiceDetailFormView>("Sale Invoices", "7.50");
            TaxRow<SaleReturnListView, SaleReturnFormView, SaleReturnDetailFormView>("Sale Returns", "57.5");

            // A line of one ink is saved on a new document; the form works out its 10 % tax, and the line, opened again, shows it in
            // its taxes popup's row. There the user adds ST on the sale price: its row shows, and the form its tax of 7.50 (the return,
            // which shows no tax, its net); on the order the line, opened once more, loses ST by its row's swipe and delete, and the
            // form's tax is 5.00 again.
            static void TaxRow<TList, TForm, TLine>(string menu, string taxed, string untaxed = null) where TList : Page where TForm : Page where TLine : Page
            {
                var (page, linePage) = Sales.NewLine<TList, TForm, TLine>(menu, "Ink");
                // The line page's taxes popup, opened by its button (Change Tax once the line has a tax), under its title.
                PopupView Taxes()
                {
                    AppSession.Press(linePage, "Change Tax");
                    var popup = linePage.Descendants().OfType<SfPopupLayout>().Single();
                    AppSession.RunUntil(() => popup.IsOpen && !((dynamic)linePage.BindingContext).IsBusy && popup.PopupView.Descendants().OfType<Label>().Any(l => l.Text == "Sale Taxes"));
                    return popup.PopupView;
                }
                void Save(PopupView taxes)
                {
                    taxes.Accept();
                    AppSession.Menu(linePage, "Save");
                    AppSession.RunUntil(() => AppSession.Shown == page);
                }
                void Reopen()
                {
                    // The line's row, the one row of the page's lists, is tapped.
                    System.Collections.IList Lines() => page.Descendants().OfType<SfListView>().Select(l => l.ItemsSource as System.Collections.IList).FirstOrDefault(l => l?.Count == 1);
                    AppSession.RunUntil(() => Lines() != null);
                    AppSession.TapRow(Lines()[0]);
                    linePage = AppSession.WaitFor<TLine>();
                    AppSession.RunUntil(() => ((dynamic)linePage.BindingContext).Flag == 0);
                }
                var taxes = Taxes();
                AppSession.RunUntil(() => Sales.TaxRows(taxes) == "VAT SalePrice 0.00 0.00 Rate 10.00");
                Save(taxes);
                Reopen();
                taxes = Taxes();
                AppSession.RunUntil(() => Sales.TaxRows(taxes) == "VAT SalePrice 5.00 5.00 Rate 10.00");
                AppSession.Choose(taxes, "ST");
                AppSession.Choose(taxes, "Sale Price");
                AppSession.Press(taxes, "Add");
                // The rows' labels, read level by level: both rows' tax, applied-on and amounts, then their rates.
                AppSession.RunUntil(() => Sales.TaxRows(taxes) == "VAT SalePrice 5.00 5.00 ST SalePrice 0.00 0.00 Rate 10.00 Rate 5.00");
                Save(taxes);
                bool Shows(string text) => page.Descendants().OfType<Label>().Any(l => (l.FormattedText?.ToString() ?? l.Text) == text);
                AppSession.RunUntil(() => Shows(taxed));
                if (untaxed == null)
                    return;
                Reopen();
                taxes = Taxes();
                var rows = taxes.Descendants().OfType<SfListView>().Single();
                rows.SwipeItem(((System.Collections.IList)rows.ItemsSource)[1], -200);
                AppSession.TapText(rows.SwipeView, "Delete");
                AppSession.RunUntil(() => Sales.TaxRows(taxes) == "VAT SalePrice 5.00 5.00 Rate 10.00");
                Save(taxes);
                AppSession.RunUntil(() => Shows(untaxed) && !Shows(taxed));
            }
        }

        [Fact]
        public void SaleLineDiscountsComeToTheLineTotal()
        {
            AppSession.SignIn();
            AppSession.Post("Discounts", new { Name = "Trade", IsActive = true }, company: true);
            Books.Masters();
            // On a sale order line of four pens (200): 10 % in the line's discount box, then 6 off from its "+" page; the line's
            // discount list shows both.
            var (page, linePage) = Line<SaleOrderListView, SaleOrderFormView, SaleOrderDetailFormView>("Sale Orders");
            AppSession.Type(linePage, "Quantity", 4);
            Sales.TwoDiscounts(linePage);
            var discounts = linePage.Descendants().OfType<SfListView>().Single(l => l.StyleId == "discountListView");
            AppSession.RunUntil(() => discounts.IsVisible && string.Join(" ", discounts.Descendants().OfType<Label>().Select(l => l.Text)) == "Discount 20.0 Trade 6");
            // The list in the box's place, the "+" stays shown: a third, 5 % (10), comes to the list; the order's row shows the line's discount and net.
            Sales.TradeDiscount(linePage, "%", "Discount in %", 5);
            AppSession.RunUntil(() => string.Join(" ", discounts.Descendants().OfType<Label>().Select(l => l.Text)) == "Discount 20.0 Trade 6 Trade 10.00");
            Saved(page, linePage, "36.00", "164.00");
            // On the quotation, invoice and return a line of one pen (50) with 10 % typed has a net of 45.
            foreach (var (open, net) in new (Func<(Page, Page)>, string)[] { (() => Line<SaleQuotationListView, SaleQuotationFormView, SaleQuotationDetailFormView>("Sale Quotations"), "45.00"),
                (() => Line<SaleInvoiceListView, SaleInvoiceFormView, SaleInvoiceDetailFormView>("Sale Invoices"), "45.00"), (() => Line<SaleReturnListView, SaleReturnFormView, SaleReturnDetailFormView>("Sale Returns"), "45.0") })
            {
                var (form, line) = open();
                AppSession.Type(line, "Discount %", 10);
                Saved(form, line, net);
            }
            // The return's line (the last) opened again from its row: 5 off from its "+" comes to its list.
            AppSession.TapRow(((SaleReturnFormViewModel)AppSession.Shown.BindingContext).SaleReturn.SaleReturnDetails[0]);
            var returnLine = AppSession.WaitFor<SaleReturnDetailFormView>();
            AppSession.RunUntil(() => ((SaleReturnDetailFormViewModel)returnLine.BindingContext).Flags == 0);
            Sales.TradeDiscount(returnLine, "amt", "Discount in amount", 5);
            discounts = returnLine.Descendants().OfType<SfListView>().Single(l => l.StyleId == "discountListView");
            AppSession.RunUntil(() => discounts.IsVisible && string.Join(" ", discounts.Descendants().OfType<Label>().Select(l => l.Text)) == "Discount 5.0 Trade 5");
            // An invoice line of four pens (200) given 10 % and 6 off, then cut to two pens (100): its row shows 10 + 6 off and a net of 84.
            var (invoice, invoiceLine) = Line<SaleInvoiceListView, SaleInvoiceFormView, SaleInvoiceDetailFormView>("Sale Invoices");
            AppSession.Type(invoiceLine, "Quantity", 4);
            Sales.TwoDiscounts(invoiceLine);
            AppSession.Type(invoiceLine, "Quantity", 2);
            Saved(invoice, invoiceLine, "16.0", "84.00");

            // A new document's line page, with the pen chosen.
            static (Page, Page) Line<TList, TForm, TLine>(string menu) where TList : Page where TForm : Page where TLine : Page
            {
                var (page, linePage) = Sales.NewLine<TList, TForm, TLine>(menu, "Pen");
                AppSession.RunUntil(() => linePage.Descendants().OfType<Entry>().Any(e => e.Text == "50"));
                return (page, linePage);
            }
            // The line saved, the document's row of it shows these texts.
            static void Saved(Page page, Page linePage, params string[] texts)
            {
                AppSession.Menu(linePage, "Save");
                AppSession.RunUntil(() => AppSession.Shown == page);
                var row = page.Descendants().OfType<SfListView>().Select(l => l.ItemsSource as System.Collections.IList).First(l => l?.Count == 1 && l[0].GetType().Name.EndsWith("Detail"))[0];
                AppSession.RunUntil(() => !texts.Except(page.Descendants().OfType<Label>().Where(l => l.BindingContext == row).Select(l => l.FormattedText?.ToString() ?? l.Text)).Any());
            }
        }
    }
}
