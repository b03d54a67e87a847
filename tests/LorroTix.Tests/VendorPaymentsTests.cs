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

        public static void WaitForToast(string text) => AppSession.RunUntil(() => Dialogs.Messages.Contains("Toast: " + text));

        public static JObject Post(string route, object body, bool company = false) => Send(HttpMethod.Post, route, body, company);

        /// <summary>
        /// Ledger accounts of the company on the server, as the web app makes them (transactional,
        /// in the company's currency, linked to the branch), then pulled into the app by the Sync page.
        /// kind: 111 cash, 112 bank, else the account class (5 expenses).
        /// </summary>
        public static int[] Accounts(params (string Name, int Kind)[] accounts)
        {
            var settings = new SettingsService();
            var ids = accounts.Select(a => (int)Send(HttpMethod.Post, "../../../Api/Common/Account/AddAccount?company=" + settings.ActiveCompanySetting + "&branchId=" + settings.BranchIdSetting,
                new
                {
                    a.Name, Code = a.Name.Substring(0, 3).ToUpperInvariant(), AccountGroup = 10, IsActive = true, CurrencyId = settings.CurrencyIdSetting,
                    AccountTypeId = a.Kind > 100 ? a.Kind : a.Kind * 100 + 1, AccountClass = a.Kind > 100 ? 1 : a.Kind, BranchIds = new[] { settings.BranchIdSetting }
                })["Id"]).ToArray();
            var sync = (SyncViewModel)AppSession.Open<LorroTix.Views.Sync.SyncView>("Sync").BindingContext;
            AppSession.Tap(sync.SyncProcess);
            WaitForToast("Synchronization Completed");
            return ids;
        }

        /// <summary>Taps the page's toolbar item with this text, with its parameter.</summary>
        public static void Toolbar(Xamarin.Forms.Page page, string text)
        {
            var item = page.ToolbarItems.Single(t => t.Text == text);
            AppSession.Tap(item.Command, item.CommandParameter);
        }

        /// <summary>Swipes the row open and taps its delete button; the user confirms.</summary>
        public static void SwipeDelete(dynamic viewModel, object row)
        {
            AppSession.Tap(viewModel.SwipeCommand, new SwipingEventArgs(row, 0, -100));
            AppSession.Tap(viewModel.DeleteCommand, null);
        }
    }

    /// <summary>Jobs D 30-34: purchase returns, vendor payments, vendor refunds, vendor settlements, debit notes.</summary>
    public class VendorPaymentsTests
    {
        [Fact]
        public void VendorSettlementsListAndDelete()
        {
            AppSession.SignIn();
            Ledgers.Post("VendorSettlements", new { Date = "2026-01-05", TotalAmount = 250m, Status = "Approved" });
            var list = (VendorSettlementListViewModel)AppSession.Open<VendorSettlementListView>("Vendor Settlements").BindingContext;
            AppSession.RunUntil(() => list.VendorSettlement.Count == 1);
            Assert.Equal(250m, list.VendorSettlement[0].TotalAmount);
            Assert.StartsWith("VS-", list.VendorSettlement[0].Number);

            Ledgers.SwipeDelete(list, list.VendorSettlement[0]);
            Ledgers.WaitForToast("Vendor settlement has been deleted successfully.");
            Assert.Empty(list.VendorSettlement);

            AppSession.Tap(list.AddCommand);
            AppSession.WaitFor<AccessMessageView>();
        }

        [Fact]
        public void DebitNotesListAndDelete()
        {
            AppSession.SignIn();
            Ledgers.Post("DebitNotes", new { Date = "2026-01-06", Amount = 75m, Status = "Approved" });
            var list = (DebitNoteListViewModel)AppSession.Open<DebitNoteListView>("Debit Notes").BindingContext;
            AppSession.RunUntil(() => list.DebitNote.Count == 1);
            Assert.Equal(75m, list.DebitNote[0].Amount);

            Ledgers.SwipeDelete(list, list.DebitNote[0]);
            Ledgers.WaitForToast("Debit note has been deleted successfully.");
            Assert.Empty(list.DebitNote);
        }
    }
}
