using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using LorroTix.Helper;
using LorroTix.ViewModels;
using LorroTix.Views;
using Newtonsoft.Json.Linq;
using Syncfusion.ListView.XForms;
using Xunit;

namespace LorroTix.Tests
{
    /// <summary>Shared steps of the purchase and accounting job tests.</summary>
    static class Ledgers
    {
        static readonly HttpClient http = new HttpClient();

        public static Acr.UserDialogs.ConsoleUserDialogs Dialogs => (Acr.UserDialogs.ConsoleUserDialogs)Acr.UserDialogs.UserDialogs.Instance;

        /// <summary>
        /// Sends a request to the server as the signed-in app would, to the company's branch routes
        /// (~cb) or, with company: true, its company routes (~c); what other pages or the web app make.
        /// </summary>
        public static JObject Send(HttpMethod method, string route, object body = null, bool company = false)
        {
            var settings = new SettingsService();
            var url = AppSession.Server + "api/" + settings.ActiveCompanySetting + (company ? "" : "/" + settings.BranchIdSetting) + "/" + route;
            var request = new HttpRequestMessage(method, url);
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", settings.JWTTokenSetting);
            if (body != null)
            {
                request.Content = new StringContent(JObject.FromObject(body).ToString(), Encoding.UTF8, "application/json");
            }
            var answer = http.SendAsync(request).Result;
            Assert.True(answer.IsSuccessStatusCode, route + ": " + answer.StatusCode);
            var text = answer.Content.ReadAsStringAsync().Result;
            return text.StartsWith("{") ? JObject.Parse(text) : null;
        }

        /// <summary>Runs the app until it shows this toast after its first `from` messages.</summary>
        public static void WaitForToast(int from, string text) => AppSession.RunUntil(() => Dialogs.Messages.Skip(from).Contains("Toast: " + text));

        /// <summary>Signs in and waits for the sync the app starts after it.</summary>
        public static void SignIn()
        {
            AppSession.SignIn();
            WaitForToast(0, "Synchronization completed");
        }

        public static JObject Post(string route, object body, bool company = false) => Send(HttpMethod.Post, route, body, company);

        /// <summary>
        /// A ledger account of the company on the server, as the web app makes it (in the company's
        /// currency, linked to the branch); group 10 is transactional.
        /// </summary>
        public static int Account(string name, int type, int accountClass, int group = 10)
        {
            var settings = new SettingsService();
            return (int)Send(HttpMethod.Post, "../../../Api/Common/Account/AddAccount?company=" + settings.ActiveCompanySetting + "&branchId=" + settings.BranchIdSetting,
                new
                {
                    Name = name, Code = name.Substring(0, 3).ToUpperInvariant(), AccountTypeId = type, AccountClass = accountClass, AccountGroup = group,
                    IsActive = true, CurrencyId = settings.CurrencyIdSetting, BranchIds = new[] { settings.BranchIdSetting }
                })["Id"];
        }

        /// <summary>A vendor on the server, as the vendor page or the web app makes it.</summary>
        public static int Vendor(string name) =>
            (int)Post("vendors", new { Name = name, CurrencyId = new SettingsService().CurrencyIdSetting, IsActive = true })["Id"];

        /// <summary>Pulls what the server has into the app, as the Sync page's "Sync all" does.</summary>
        public static void Sync()
        {
            var sync = (SyncViewModel)AppSession.Open<LorroTix.Views.Sync.SyncView>("Sync").BindingContext;
            var from = Dialogs.Messages.Count;
            AppSession.Tap(sync.SyncProcess);
            WaitForToast(from, "Synchronization Completed");
        }

        /// <summary>Taps the page's toolbar item with this text, with its parameter.</summary>
        public static void Toolbar(Xamarin.Forms.Page page, string text)
        {
            var item = page.ToolbarItems.Single(t => t.Text == text);
            AppSession.Tap(item.Command, item.CommandParameter);
        }

        /// <summary>Swipes the row open, taps its delete button and waits for the toast.</summary>
        public static void SwipeDelete(dynamic viewModel, object row, string toast)
        {
            var from = Dialogs.Messages.Count;
            AppSession.Tap(viewModel.SwipeCommand, new SwipingEventArgs(row, 0, -100));
            AppSession.Tap(viewModel.DeleteCommand, null);
            WaitForToast(from, toast);
        }
    }

    /// <summary>Jobs D 30-34: purchase returns, vendor payments, vendor refunds, vendor settlements, debit notes.</summary>
    public class VendorPaymentsTests
    {
        [Fact]
        public void PurchaseReturnApprovedAfterTheUserAllowsNegativeStock()
        {
            Ledgers.SignIn();
            Ledgers.Vendor("Paper Mills");
            Ledgers.Post("Warehouses", new { Name = "Main store", IsDefault = true, IsActive = true });
            Ledgers.Post("Products", new { Name = "A4 paper", Code = "A4", IsForPurchase = true, IsForSale = true, IsActive = true, TrackInventory = true, PurchasePrice = 20m, SalePrice = 30m });
            Ledgers.Sync();
            var list = (PurchaseReturnListViewModel)AppSession.Open<PurchaseReturnListView>("Purchase Returns").BindingContext;
            AppSession.Tap(list.AddCommand);
            var page = AppSession.WaitFor<PurchaseReturnFormView>();
            var form = (PurchaseReturnFormViewModel)page.BindingContext;
            AppSession.RunUntil(() => form.VendorList?.Count == 1);
            form.SelectedVendor = form.VendorList[0];

            AppSession.Tap(form.PurchaseReturnDetailCommand, null);
            var line = (PurchaseReturnDetailFormViewModel)AppSession.WaitFor<PurchaseReturnDetailFormView>().BindingContext;
            AppSession.RunUntil(() => line.ProductList?.Count == 1 && line.Flag == 0);
            line.SelectedProduct = line.ProductList[0];
            AppSession.Tap(line.ProductChangeCommand, new Syncfusion.SfAutoComplete.XForms.SelectionChangedEventArgs(line.SelectedProduct));
            line.PurchaseReturnDetail.Quantity = 3m;
            AppSession.Tap(line.EntryChangeCommand);
            AppSession.Tap(line.SaveCommand);
            AppSession.WaitFor<PurchaseReturnFormView>();
            AppSession.RunUntil(() => form.PurchaseReturn.NetAmount == 60m);

            // Nothing of the product is in stock: the server refuses and the app asks.
            Ledgers.Toolbar(page, "Save And Approve");
            AppSession.RunUntil(() => form.ShowConfirmationPopupGrid);
            Assert.Equal("0", form.OutOfStockItems.Single().Message);

            var popup = (Syncfusion.XForms.PopupLayout.SfPopupLayout)page.ToolbarItems.Single(t => t.Text == "Save And Approve").CommandParameter;
            popup.PopupView.Accept();
            AppSession.WaitFor<PurchaseReturnListView>();
            AppSession.RunUntil(() => list.PurchaseReturn.Count == 1);
            Assert.Equal(60m, list.PurchaseReturn[0].NetAmount);
            Assert.Equal(LorroTix.Enumerations.PurchaseReturnStatus.Approved, list.PurchaseReturn[0].Status);
        }

        [Fact]
        public void VendorPaymentPaidInCashIsApproved()
        {
            Ledgers.SignIn();
            Ledgers.Account("Cash in hand", 111, 1);
            Ledgers.Vendor("Paper Mills");
            Ledgers.Sync();
            var list = (VendorPaymentListViewModel)AppSession.Open<VendorPaymentListView>("Pay Money").BindingContext;
            AppSession.Tap(list.AddCommand);
            var page = AppSession.WaitFor<VendorPaymentFormView>();
            var form = (VendorPaymentFormViewModel)page.BindingContext;
            AppSession.RunUntil(() => form.VendorList?.Count == 1);
            form.SelectedVendor = form.VendorList[0];

            AppSession.Tap(form.VendorPaymentDetailCommand, null);
            var line = (VendorPaymentDetailFormViewModel)AppSession.WaitFor<VendorPaymentDetailFormView>().BindingContext;
            AppSession.RunUntil(() => line.PaymentModeList != null);
            AppSession.Tap(line.PaymentModeChangeCommand, new Syncfusion.SfAutoComplete.XForms.SelectionChangedEventArgs(line.PaymentModeList.Single(m => m.Name == "Cash")));
            AppSession.RunUntil(() => line.SelectedAccount != null);
            line.VendorPaymentDetail.Amount = 150m;
            AppSession.Tap(line.SaveCommand);
            AppSession.WaitFor<VendorPaymentFormView>();
            AppSession.RunUntil(() => form.VendorPayment.TotalAmount == 150m);

            Ledgers.Toolbar(page, "Save And Approve");
            AppSession.WaitFor<VendorPaymentListView>();
            AppSession.RunUntil(() => list.VendorPayment.Count == 1);
            Assert.Equal(150m, list.VendorPayment[0].TotalAmount);
            Assert.Equal(LorroTix.Enumerations.VendorPaymentStatus.Approved, list.VendorPayment[0].Status);

            // Opened again, unlocked with Revise, dated a day earlier and revised.
            AppSession.Tap(list.VendorPaymentTappedCommand, new ItemTappedEventArgs(list.VendorPayment[0], ItemType.Record));
            page = AppSession.WaitFor<VendorPaymentFormView>();
            form = (VendorPaymentFormViewModel)page.BindingContext;
            AppSession.RunUntil(() => form.VendorPayment?.Id > 0 && !form.IsBusy && page.ToolbarItems.Any(t => t.Text == "Revise"));
            var unlock = page.ToolbarItems.Single(t => t.Text == "Revise");
            AppSession.Tap(unlock.Command);
            AppSession.RunUntil(() => page.ToolbarItems.Any(t => t.Text == "Revise" && t != unlock) && !page.ToolbarItems.Contains(unlock));
            form.VendorPayment.Date = System.DateTime.Today.AddDays(-1);
            Ledgers.Toolbar(page, "Revise");
            AppSession.WaitFor<VendorPaymentListView>();
            AppSession.RunUntil(() => list.VendorPayment.Count == 1 && list.VendorPayment[0].Date == System.DateTime.Today.AddDays(-1));
            Assert.Equal(LorroTix.Enumerations.VendorPaymentStatus.Approved, list.VendorPayment[0].Status);
        }

        [Fact]
        public void VendorRefundReceivedInCashIsApproved()
        {
            Ledgers.SignIn();
            Ledgers.Account("Cash in hand", 111, 1);
            Ledgers.Vendor("Paper Mills");
            Ledgers.Sync();
            var list = (VendorRefundListViewModel)AppSession.Open<VendorRefundListView>("Vendor Refunds").BindingContext;
            AppSession.Tap(list.AddCommand);
            var page = AppSession.WaitFor<VendorRefundFormView>();
            var form = (VendorRefundFormViewModel)page.BindingContext;
            AppSession.RunUntil(() => form.VendorList?.Count == 1);
            form.SelectedVendor = form.VendorList[0];

            AppSession.Tap(form.VendorRefundDetailCommand, null);
            var line = (VendorRefundDetailFormViewModel)AppSession.WaitFor<VendorRefundDetailFormView>().BindingContext;
            AppSession.RunUntil(() => line.PaymentModeList != null);
            AppSession.Tap(line.PaymentModeChangeCommand, new Syncfusion.SfAutoComplete.XForms.SelectionChangedEventArgs(line.PaymentModeList.Single(m => m.Name == "Cash")));
            AppSession.RunUntil(() => line.SelectedAccount != null);
            line.VendorRefundDetail.Amount = 80m;
            AppSession.Tap(line.SaveCommand);
            AppSession.WaitFor<VendorRefundFormView>();
            AppSession.RunUntil(() => form.VendorRefund.TotalAmount == 80m);

            Ledgers.Toolbar(page, "Save And Approve");
            AppSession.WaitFor<VendorRefundListView>();
            AppSession.RunUntil(() => list.VendorRefund.Count == 1);
            Assert.Equal(80m, list.VendorRefund[0].TotalAmount);
            Assert.Equal(LorroTix.Enumerations.VendorRefundStatus.Approved, list.VendorRefund[0].Status);
        }

        [Fact]
        public void VendorSettlementsListAndDelete()
        {
            Ledgers.SignIn();
            Ledgers.Post("VendorSettlements", new { Date = "2026-01-05", TotalAmount = 250m, Status = "Approved" });
            var list = (VendorSettlementListViewModel)AppSession.Open<VendorSettlementListView>("Vendor Settlements").BindingContext;
            AppSession.RunUntil(() => list.VendorSettlement.Count == 1);
            Assert.Equal(250m, list.VendorSettlement[0].TotalAmount);
            Assert.StartsWith("VS-", list.VendorSettlement[0].Number);

            Ledgers.SwipeDelete(list, list.VendorSettlement[0], "Vendor settlement has been deleted successfully.");
            Assert.Empty(list.VendorSettlement);

            AppSession.Tap(list.AddCommand);
            AppSession.WaitFor<AccessMessageView>();
        }

        [Fact]
        public void DebitNotesListAndDelete()
        {
            Ledgers.SignIn();
            Ledgers.Post("DebitNotes", new { Date = "2026-01-06", Amount = 75m, Status = "Approved" });
            var list = (DebitNoteListViewModel)AppSession.Open<DebitNoteListView>("Debit Notes").BindingContext;
            AppSession.RunUntil(() => list.DebitNote.Count == 1);
            Assert.Equal(75m, list.DebitNote[0].Amount);

            Ledgers.SwipeDelete(list, list.DebitNote[0], "Debit note has been deleted successfully.");
            Assert.Empty(list.DebitNote);
        }
    }
}
