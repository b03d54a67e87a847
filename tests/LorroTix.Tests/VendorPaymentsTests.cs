/*
 * Drives the running app through its pages to make and check vendor-side purchase documents.
 * Ledgers holds set-up steps: signing in and waiting for the first sync, and creating accounts and
 * vendors directly on the server through AppSession. Each test signs in and seeds the server.
 * Where the form needs local lists, it syncs. It then works the list and form pages through
 * AppSession and Books. Before asserting on the view models or on the server's copy, it waits with
 * RunUntil for the view models to catch up.
 */
using System.Linq;
using System.Net.Http;
using LorroTix.Helper;
using LorroTix.ViewModels;
using LorroTix.Views;
using Xunit;

namespace LorroTix.Tests
{
    /// <summary>Shared steps of the purchase and accounting tests.</summary>
    static class Ledgers
    {
        /// <summary>Signs in and waits for the sync the app starts after it.</summary>
        public static void SignIn()
        {
            AppSession.SignIn();
            // Waiting for the toast keeps later steps from running while the sync that follows
            // sign-in is still going.
            AppSession.WaitForToast(0, "Synchronization completed");
        }

        /// <summary>
        /// A ledger account of the company on the server, as the web app makes it (in the company's
        /// currency, linked to the branch); group 10 is transactional.
        /// </summary>
        public static int Account(string name, int type, int accountClass, int group = 10)
        {
            var settings = new SettingsService();
            // The path climbs out of the API base to the account endpoint, and company and branch
            // go in the query. The code is the name's first three letters upper-cased, so "Cash in
            // hand" gives "CAS", and a name shorter than three characters throws in Substring.
            return (int)AppSession.Send(HttpMethod.Post, "../../../Api/Common/Account/AddAccount?company=" + settings.ActiveCompanySetting + "&branchId=" + settings.BranchIdSetting,
                new
                {
                    Name = name, Code = name.Substring(0, 3).ToUpperInvariant(), AccountTypeId = type, AccountClass = accountClass, AccountGroup = group,
                    IsActive = true, CurrencyId = settings.CurrencyIdSetting, BranchIds = new[] { settings.BranchIdSetting }
                })["Id"];
        }

        /// <summary>A vendor on the server, as the vendor page or the web app makes it.</summary>
        public static int Vendor(string name) =>
            (int)AppSession.Post("vendors", new { Name = name, CurrencyId = new SettingsService().CurrencyIdSetting, IsActive = true })["Id"];
    }

    /// <summary>Purchase returns, vendor payments, vendor refunds, vendor settlements, debit notes.</summary>
    public class VendorPaymentsTests
    {
        [Fact]
        public void PurchaseReturnApprovedAfterTheUserAllowsNegativeStock()
        {
            Ledgers.SignIn();
            var vendor = Ledgers.Vendor("Paper Mills");
            // A default warehouse and a stock-tracked product bought at 20. The Sync after them
            // brings both into the app before the form opens.
            AppSession.Post("Warehouses", new { Name = "Main store", IsDefault = true, IsActive = true });
            AppSession.Post("Products", new { Name = "A4 paper", Code = "A4", IsForPurchase = true, IsForSale = true, IsActive = true, TrackInventory = true, PurchasePrice = 20m, SalePrice = 30m });
            AppSession.Sync();
            var list = (PurchaseReturnListViewModel)AppSession.Open<PurchaseReturnListView>("Purchase Returns").BindingContext;
            AppSession.Menu(AppSession.Shown, "Add");
            var page = AppSession.WaitFor<PurchaseReturnFormView>();
            var form = (PurchaseReturnFormViewModel)page.BindingContext;
            // Three lines with quantities 1, 5 and 2. Each line waits until its view model's Flag
            // is 0 before its product is chosen.
            Books.Fill(page, "Paper Mills", "Add Product Detail", (line, quantity) =>
            {
                AppSession.RunUntil(() => ((PurchaseReturnDetailFormViewModel)line.BindingContext).Flag == 0);
                AppSession.Choose(line, "A4 paper");
                AppSession.Type(line, "Quantity", quantity);
            }, "Upload Attachment", 1, 5, 2);
            // Backdated a day so the server's copy can be checked for this date at the end.
            page.Descendants().OfType<Xamarin.Forms.DatePicker>().Single().Date = System.DateTime.Today.AddDays(-1);
            AppSession.Type(page, "Reference", "RET-7");
            // Removing index 1 drops the quantity-5 line and leaves quantities 1 and 2 at 20 each,
            // so 3 × 20 = 60.
            AppSession.RemoveLine(page, form.PurchaseReturn.PurchaseReturnDetails, 1);
            AppSession.RunUntil(() => form.PurchaseReturn.NetAmount == 60m);
            // The kept line's row shows its product, price and net amount.
            Books.Shows(form.PurchaseReturn.PurchaseReturnDetails[1], "A4 paper", "20.00", "40.00");
            // The footer under the lines shows gross, discount (its Percent and Amount entries), tax, round off (its entry) and net;
            // 6 typed in its discount Amount entry comes off the net, 0.50 typed in its Round Off entry is added to it.
            string Footer() => string.Join(" | ", new[] { "Gross:", "Discount:", "Tax:", "Round Off:", "Net (PKR):" }.Select(caption => string.Join(" ",
                page.Descendants().OfType<Xamarin.Forms.Label>().FirstOrDefault(l => l.BindingContext == form && AppSession.Visible(l) && l.Text?.Trim() == caption)?.Parent.Descendants()
                    .Select(v => (v as Xamarin.Forms.Entry)?.Text ?? (v as Xamarin.Forms.Label)?.FormattedText?.ToString()).Where(t => t != null) ?? new string[0])));
            // Footer finds each caption's visible label and joins the entry texts and label texts
            // under that label's parent. A caption that isn't found gives an empty part, so the
            // string also checks that every caption is shown.
            AppSession.RunUntil(() => Footer() == "60.00 | 0 | 0.00 | 0 | 60.00");
            AppSession.Type(page, "Amount", 6);
            AppSession.RunUntil(() => Footer() == "60.00 | 6 | 0.00 | 0 | 54.00");
            AppSession.Type(page, "Round Off", 0.5);
            AppSession.RunUntil(() => Footer() == "60.00 | 6 | 0.00 | 0.5 | 54.50");

            // Nothing of the product is in stock: the server refuses and the app asks.
            AppSession.Menu(page, "Save And Approve");
            // The toolbar item's command parameter is the popup layout, which lets the test wait
            // on that popup directly.
            var popup = (Syncfusion.XForms.PopupLayout.SfPopupLayout)page.ToolbarItems.Single(t => t.Text == "Save And Approve").CommandParameter;
            AppSession.RunUntil(() => popup.IsOpen);
            // It shows why: its title and the paper's row, with the quantity available.
            Assert.Superset(new[] { "Quantity is out of stock", "A4 paper", "Main store" }.ToHashSet(), popup.PopupView.Descendants().OfType<Xamarin.Forms.Label>().Where(l => l.IsVisible).Select(l => l.Text).ToHashSet());
            // Answering Yes lets the approval go through despite the shortfall, and the app then
            // returns to the list.
            AppSession.Press(popup.PopupView, "Yes");
            AppSession.WaitFor<PurchaseReturnListView>();
            AppSession.RunUntil(() => list.PurchaseReturn.Count == 1);
            // 54.5 is 60, less the 6 discount, plus the 0.5 round off, kept through the save.
            Assert.Equal(54.5m, list.PurchaseReturn[0].NetAmount);
            Assert.Equal(LorroTix.Enumerations.PurchaseReturnStatus.Approved, list.PurchaseReturn[0].Status);
            // PR-00001 is the first number in the purchase return series.
            Books.Shows(list.PurchaseReturn[0], "PR-00001", "Paper Mills", "PKR", "54.50");
            Books.Held("PurchaseReturns", list.PurchaseReturn[0].Id, vendor, "PurchaseReturnDetails");
            // Read back from the server to check that the typed reference and the backdated date
            // were stored.
            var held = AppSession.Send(HttpMethod.Get, "PurchaseReturns/" + list.PurchaseReturn[0].Id);
            Assert.Equal(("RET-7", System.DateTime.Today.AddDays(-1)), ((string)held["Reference"], (System.DateTime)held["Date"]));
        }

        [Fact]
        public void VendorPaymentPaidInCashIsApproved()
        {
            Ledgers.SignIn();
            // The account must exist before the Sync so that the lines can pick it.
            Ledgers.Account("Cash in hand", 111, 1);
            var vendor = Ledgers.Vendor("Paper Mills");
            AppSession.Sync();
            var list = (VendorPaymentListViewModel)AppSession.Open<VendorPaymentListView>("Pay Money").BindingContext;
            AppSession.Menu(AppSession.Shown, "Add");
            var page = AppSession.WaitFor<VendorPaymentFormView>();
            var form = (VendorPaymentFormViewModel)page.BindingContext;
            // Three payment lines of 100, 20 and 50. After Cash is chosen, each line waits until
            // its account is filled in and only then types the amount.
            Books.Fill(page, "Paper Mills", "Add Payment Detail", (line, amount) =>
            {
                AppSession.Choose(line, "Cash");
                AppSession.RunUntil(() => ((VendorPaymentDetailFormViewModel)line.BindingContext).SelectedAccount != null);
                AppSession.Type(line, "Amount", amount);
            }, "Upload Attachment", 100, 20, 50);
            // Dropping index 1 removes the 20 and leaves 100 + 50 = 150.
            AppSession.RemoveLine(page, form.VendorPayment.VendorPaymentDetails, 1);
            AppSession.RunUntil(() => form.VendorPayment.TotalAmount == 150m);
            // The line's row shows its account, amount and mode.
            Books.Shows(form.VendorPayment.VendorPaymentDetails[1], "Cash in hand", "Amount:", "50.00", "Cash");
            // Tapped, the line opens on its page; its document number shows on its row, the total in the footer.
            var kept = form.VendorPayment.VendorPaymentDetails[1];
            AppSession.TapRow(kept);
            // Waits until the shown page edits this same detail object and the form is idle, so
            // the typing lands on the kept line.
            AppSession.RunUntil(() => (AppSession.Shown.BindingContext as VendorPaymentDetailFormViewModel)?.VendorPaymentDetail == kept && !form.IsBusy);
            AppSession.Type(AppSession.Shown, "Document No", "CHQ-7");
            AppSession.Menu(AppSession.Shown, "Save");
            AppSession.RunUntil(() => AppSession.Shown == page);
            // The row's text runs the account name and the document number together, hence "Cash
            // in handCHQ-7".
            Books.Shows(kept, "Cash in handCHQ-7", "50.00");
            Assert.Contains(page.Descendants().OfType<Xamarin.Forms.Label>(), l => l.BindingContext == form && l.FormattedText?.ToString() == "150.00");

            AppSession.Menu(page, "Save And Approve");
            AppSession.WaitFor<VendorPaymentListView>();
            AppSession.RunUntil(() => list.VendorPayment.Count == 1);
            Assert.Equal(150m, list.VendorPayment[0].TotalAmount);
            Assert.Equal(LorroTix.Enumerations.VendorPaymentStatus.Approved, list.VendorPayment[0].Status);
            Books.Held("VendorPayments", list.VendorPayment[0].Id, vendor, "VendorPaymentDetails");

            // Opened again, unlocked with Revise, dated a day earlier and revised.
            AppSession.TapRow(list.VendorPayment[0]);
            page = AppSession.WaitFor<VendorPaymentFormView>();
            form = (VendorPaymentFormViewModel)page.BindingContext;
            // The saved payment loads asynchronously, and Revise is looked for only once it has an
            // id and the form is idle.
            AppSession.RunUntil(() => form.VendorPayment?.Id > 0 && !form.IsBusy && page.ToolbarItems.Any(t => t.Text == "Revise"));
            // The first Revise unlocks the form and is replaced by a new Revise item that saves.
            // Holding on to the old item tells the two apart.
            var unlock = page.ToolbarItems.Single(t => t.Text == "Revise");
            AppSession.Menu(page, "Revise");
            AppSession.RunUntil(() => page.ToolbarItems.Any(t => t.Text == "Revise" && t != unlock) && !page.ToolbarItems.Contains(unlock));
            page.Descendants().OfType<Xamarin.Forms.DatePicker>().Single().Date = System.DateTime.Today.AddDays(-1);
            AppSession.Menu(page, "Revise");
            AppSession.WaitFor<VendorPaymentListView>();
            // Waits for the list to reload with the new date; revising leaves the status Approved.
            AppSession.RunUntil(() => list.VendorPayment.Count == 1 && list.VendorPayment[0].Date == System.DateTime.Today.AddDays(-1));
            Assert.Equal(LorroTix.Enumerations.VendorPaymentStatus.Approved, list.VendorPayment[0].Status);
        }

        [Fact]
        public void VendorRefundReceivedInCashIsApproved()
        {
            Ledgers.SignIn();
            Ledgers.Account("Cash in hand", 111, 1);
            var vendor = Ledgers.Vendor("Paper Mills");
            AppSession.Sync();
            var list = (VendorRefundListViewModel)AppSession.Open<VendorRefundListView>("Vendor Refunds").BindingContext;
            AppSession.Menu(AppSession.Shown, "Add");
            var page = AppSession.WaitFor<VendorRefundFormView>();
            var form = (VendorRefundFormViewModel)page.BindingContext;
            // Two refund lines of 50 and 30 make the total of 80.
            Books.Fill(page, "Paper Mills", "Add Refund Line", (line, amount) =>
            {
                AppSession.Choose(line, "Cash");
                AppSession.RunUntil(() => ((VendorRefundDetailFormViewModel)line.BindingContext).SelectedAccount != null);
                AppSession.Type(line, "Amount", amount);
            }, "Upload Attachment", 50, 30);
            AppSession.RunUntil(() => form.VendorRefund.TotalAmount == 80m);

            AppSession.Menu(page, "Save And Approve");
            AppSession.WaitFor<VendorRefundListView>();
            AppSession.RunUntil(() => list.VendorRefund.Count == 1);
            Assert.Equal(80m, list.VendorRefund[0].TotalAmount);
            Assert.Equal(LorroTix.Enumerations.VendorRefundStatus.Approved, list.VendorRefund[0].Status);
            Books.Held("VendorRefunds", list.VendorRefund[0].Id, vendor, "VendorRefundDetails");

            // Reopened once it is approved and loaded, so that Books.HeadLocked can check its
            // header.
            AppSession.TapRow(list.VendorRefund[0]);
            page = AppSession.WaitFor<VendorRefundFormView>();
            form = (VendorRefundFormViewModel)page.BindingContext;
            AppSession.RunUntil(() => form.VendorRefund?.Status == LorroTix.Enumerations.VendorRefundStatus.Approved && !form.IsBusy);
            Books.HeadLocked(page);
        }

        [Fact]
        public void VendorRefundDeletedOnTheWebStillOpensFromTheList()
        {
            Ledgers.SignIn();
            var vendor = Ledgers.Vendor("Paper Mills");
            AppSession.Sync();
            // Made on the server before the list opens, so the list's first load includes it.
            var made = VendorRefundOnTheWeb(vendor, null);
            var list = (VendorRefundListViewModel)AppSession.Open<VendorRefundListView>("Vendor Refunds").BindingContext;
            AppSession.RunUntil(() => list.VendorRefund.Count == 1);
            // Deleted on the web after the list loaded, it opens as the list shows it, which carries no attachment list.
            AppSession.Send(HttpMethod.Delete, "VendorRefunds/" + made["Id"]);
            // The row tapped is the list's own object, which still holds the deleted refund's
            // vendor and its single line.
            AppSession.TapRow(list.VendorRefund.Single());
            var form = (VendorRefundFormViewModel)AppSession.WaitFor<VendorRefundFormView>().BindingContext;
            // The list stays busy until the form has finished loading.
            AppSession.RunUntil(() => !list.IsBusy && form.SelectedVendor?.Name == "Paper Mills" && form.VendorRefund.VendorRefundDetails.Count == 1);
        }

        [Fact]
        public void VendorRefundWithAMasterGroupOpensWhileMasterGroupsAreOff()
        {
            Ledgers.SignIn();
            var vendor = Ledgers.Vendor("Paper Mills");
            AppSession.Sync();
            // Made on the web in a master group, when the company still had them turned on.
            var group = (int)AppSession.Post("masterGroups", new { Name = "North", IsActive = true })["Id"];
            // The refund carries the new group's id.
            VendorRefundOnTheWeb(vendor, group);
            var list = (VendorRefundListViewModel)AppSession.Open<VendorRefundListView>("Vendor Refunds").BindingContext;
            AppSession.RunUntil(() => list.VendorRefund.Count == 1);
            AppSession.TapRow(list.VendorRefund.Single());
            var form = (VendorRefundFormViewModel)AppSession.WaitFor<VendorRefundFormView>().BindingContext;
            AppSession.RunUntil(() => !list.IsBusy && form.SelectedVendor?.Name == "Paper Mills" && form.VendorRefund.TotalAmount == 80m);
            // The stored group id does not become a selected master group on the form.
            Assert.Null(form.SelectedMasterGroup);
        }

        /// <summary>A pending vendor refund of 80 received in cash, made on the server as the web app makes it.</summary>
        static Newtonsoft.Json.Linq.JObject VendorRefundOnTheWeb(int vendor, int? masterGroup)
        {
            var settings = new SettingsService();
            // Each call creates another "Cash in hand" account on the server and uses its id.
            var cash = Ledgers.Account("Cash in hand", 111, 1);
            // Vendor and account are sent both as ids and as nested objects; a null masterGroup
            // leaves MasterGroupId empty.
            return AppSession.Post("VendorRefunds", new
            {
                Date = System.DateTime.Today, VendorId = vendor, Vendor = new { Id = vendor, Name = "Paper Mills" }, CurrencyId = settings.CurrencyIdSetting,
                ExchangeRate = 1m, TotalAmount = 80m, MasterGroupId = masterGroup,
                VendorRefundDetails = new[] { new { AccountId = cash, Account = new { Id = cash, Name = "Cash in hand" }, Amount = 80m, PaymentMode = 1 } }
            });
        }

        [Fact]
        public void VendorSettlementsListAndDelete()
        {
            Ledgers.SignIn();
            // Posted straight to the server as Approved with a date string. No Sync runs before
            // the list opens, yet the list must show the row.
            AppSession.Post("VendorSettlements", new { Date = "2026-01-05", TotalAmount = 250m, Status = "Approved", VendorId = Ledgers.Vendor("Paper Mills") });
            var list = (VendorSettlementListViewModel)AppSession.Open<VendorSettlementListView>("Vendor Settlements").BindingContext;
            AppSession.RunUntil(() => list.VendorSettlement.Count == 1);
            Assert.Equal(250m, list.VendorSettlement[0].TotalAmount);
            Assert.Equal("Paper Mills", list.VendorSettlement[0].Vendor.Name);
            // Only the VS- prefix is checked, and the full number is then passed to Books.Shows.
            Assert.StartsWith("VS-", list.VendorSettlement[0].Number);
            Books.Shows(list.VendorSettlement[0], list.VendorSettlement[0].Number, "Paper Mills", "PKR", "250.00");

            // Deletes the only settlement from the list page.
            AppSession.RemoveLine(AppSession.Shown, list.VendorSettlement, 0);

            // On this list, Add leads to AccessMessageView instead of a form.
            AppSession.Menu(AppSession.Shown, "Add");
            AppSession.WaitFor<AccessMessageView>();
        }

        [Fact]
        public void DebitNotesListAndDelete()
        {
            Ledgers.SignIn();
            // Posted straight to the server as Approved, with no Sync before the list opens.
            AppSession.Post("DebitNotes", new { Date = "2026-01-06", Amount = 75m, Status = "Approved", VendorId = Ledgers.Vendor("Paper Mills") });
            var list = (DebitNoteListViewModel)AppSession.Open<DebitNoteListView>("Debit Notes").BindingContext;
            AppSession.RunUntil(() => list.DebitNote.Count == 1);
            Assert.Equal(75m, list.DebitNote[0].Amount);
            Assert.Equal("Paper Mills", list.DebitNote[0].Contact.Name);
            // DN-00001 is the first number in the debit note series, and the row shows the vendor
            // as its contact.
            Books.Shows(list.DebitNote[0], "DN-00001", "Paper Mills", "PKR", "75.00");

            // Deletes the only debit note from the list page.
            AppSession.RemoveLine(AppSession.Shown, list.DebitNote, 0);
        }
    }
}
