/*
 * Drives the accounting pages end to end through AppSession, as a user would. Each test starts
 * with Ledgers.SignIn, puts data on the server, opens a page from the side menu and then chooses,
 * types, presses and swipes on that page. It checks the view models and, through AppSession.Send,
 * what the server holds. Saves and list reloads finish on the app's main-thread queue, so every
 * check that follows a tap waits through RunUntil or WaitFor; a plain read right after the tap
 * would race them. TypeTax, Box and Within are shared helpers that fill in or read page controls
 * by their captions.
 */
using System;
using System.IO;
using System.Linq;
using LorroTix.ViewModels;
using LorroTix.Views;
using Xamarin.Forms;
using Xunit;

namespace LorroTix.Tests
{
    /// <summary>Expenses, bank accounts, bank deposits, fund transfers, journal entries, chart of accounts, taxes.</summary>
    public class AccountingTests
    {
        [Fact]
        public void ExpenseApprovedAfterTheUserAllowsANegativeBalance()
        {
            Ledgers.SignIn();
            Ledgers.Account("Cash in hand", 111, 1);
            Ledgers.Account("Office rent", 501, 5);
            var vendor = Ledgers.Vendor("Paper Mills");
            // The accounts and the vendor exist only on the server until Sync pulls them into the
            // app. Choose can find them in the drop-downs only after that.
            AppSession.Sync();
            // The list's view model is kept before adding, so later waits can count its rows as
            // saves land.
            var list = (ExpenseListViewModel)AppSession.Open<ExpenseListView>("Expenses").BindingContext;
            AppSession.Menu(AppSession.Shown, "Add");
            var page = AppSession.WaitFor<ExpensePostView>();
            var form = (ExpensePostViewModel)page.BindingContext;
            // A first expense saved with Save And New: the page starts again, its Pay From and Contact boxes empty.
            AppSession.Choose(page, "Cash in hand");
            AppSession.Choose(page, "Paper Mills - Vendor");
            AppSession.Press(page, "Add Expense Line");
            var first = AppSession.WaitFor<ExpenseDetailPostView>();
            AppSession.Choose(first, "Office rent");
            AppSession.Type(first, "Gross Amount", 10);
            AppSession.Menu(first, "Save");
            AppSession.WaitFor<ExpensePostView>();
            // Waits until the saved line reaches the form's total before Save And New, so the
            // first expense goes out with its line.
            AppSession.RunUntil(() => form.Expense.NetAmount == 10m);
            AppSession.Menu(page, "Save And New");
            AppSession.RunUntil(() => list.Expense.Count == 1);
            // Box turns a null text into "", so a box that was cleared and one never filled both
            // pass.
            Assert.Equal(("", ""), (Box(page, "Pay From"), Box(page, "Contact")));
            AppSession.Choose(page, "Cash in hand");
            // Two lines, the amount typed into the line page's field, which keeps the company's 2 decimals; the second is swiped away.
            Books.Fill(page, "Paper Mills - Vendor", "Add Expense Line", (line, amount) =>
            {
                AppSession.Choose(line, "Office rent");
                AppSession.Type(line, "Gross Amount", amount);
            }, "Upload Attachment", 3480.40m, 99m);
            // Both lines, 3480.40 and 99, are on the form before one is swiped away; the net is
            // 3579.40 at this point.
            AppSession.RunUntil(() => form.Expense.ExpenseDetails.Count == 2);
            AppSession.RemoveLine(page, form.Expense.ExpenseDetails, 1);
            // 3579.40 less the removed 99 line leaves 3480.40, which is the amount the server then
            // checks against the empty cash account.
            AppSession.RunUntil(() => form.Expense.NetAmount == 3480.40m);

            // The cash account holds nothing: the server refuses (417) and the app asks.
            AppSession.Menu(page, "Save And Approve");
            AppSession.RunUntil(() => form.ShowConfirmationPopupContent);
            Assert.Contains("less than net amount", form.ConfirmationPopupContent);
            // The refused save added nothing: the list still holds only the first expense.
            Assert.Single(list.Expense);

            // Press searches only the PopupView. Its buttons exist only after the popup opened and
            // built its templates. Single fails if the page holds more than one popup layout.
            AppSession.Press(page.Descendants().OfType<Syncfusion.XForms.PopupLayout.SfPopupLayout>().Single().PopupView, "Allow");
            AppSession.WaitFor<ExpenseListView>();
            AppSession.RunUntil(() => list.Expense.Count == 2);
            // Single also proves the first expense, saved with Save And New rather than approved,
            // is not Approved.
            var approved = list.Expense.Single(e => e.Status == LorroTix.Enumerations.ExpenseStatus.Approved);
            Assert.Equal(3480.40m, approved.NetAmount);
            // The vendor picked again after Save And New, the line left and the photo picked before the first save are the expense's on the server.
            var held = AppSession.Send(System.Net.Http.HttpMethod.Get, "Expenses/" + approved.Id);
            // ContactId must be the vendor's id, and the count must be 1 because the swiped 99
            // line is not sent.
            Assert.Equal((vendor, 1), ((int)held["ContactId"], held["ExpenseDetails"].Count()));
            // AppSession.UploadPhoto names its files "photo-" plus a new GUID, so the prefix shows
            // the attachment came from that upload.
            Assert.StartsWith("photo-", (string)held["Attachments"].Single()["Name"]);

            // Opened again, the approved expense shows its contact, and its head can't be changed: its boxes and date are locked.
            AppSession.TapRow(approved);
            page = AppSession.WaitFor<ExpensePostView>();
            form = (ExpensePostViewModel)page.BindingContext;
            // Expense is read with ?. because the opened form fills it in later; until then it is
            // null.
            AppSession.RunUntil(() => form.Expense?.Status == LorroTix.Enumerations.ExpenseStatus.Approved);
            Assert.Equal("Paper Mills - Vendor", Box(page, "Contact"));
            // Only disabled combo boxes are counted; any head box left enabled would bring the
            // count below 4.
            Assert.Equal(4, page.Descendants().OfType<Syncfusion.XForms.ComboBox.SfComboBox>().Count(b => !b.IsEnabled));
            Assert.False(page.Descendants().OfType<DatePicker>().Single().IsEnabled);
        }

        /// <summary>The text the page's combo box captioned hint shows.</summary>
        static string Box(Page page, string hint) =>
            page.Descendants().OfType<Syncfusion.XForms.TextInputLayout.SfTextInputLayout>().First(l => l.Hint == hint).InputView.Descendants().OfType<Entry>().Single().Text ?? "";

        [Fact]
        public void ExpenseWithoutLinesOrDeclinedBalanceIsNotSaved()
        {
            Ledgers.SignIn();
            Ledgers.Account("Cash in hand", 111, 1);
            Ledgers.Account("Office rent", 501, 5);
            AppSession.Sync();
            AppSession.Open<ExpenseListView>("Expenses");
            AppSession.Menu(AppSession.Shown, "Add");
            var page = AppSession.WaitFor<ExpensePostView>();
            var form = (ExpensePostViewModel)page.BindingContext;
            AppSession.Choose(page, "Cash in hand");

            // No lines: the save stops in the app and marks the lines button.
            AppSession.Menu(page, "Save And Approve");
            // Checked with no wait, so this relies on the command setting the colour before it
            // returns, with no server call.
            Assert.Equal("Red", form.ExpenseDetailButtonBorderColor);

            AppSession.Press(page, "Add Expense Line");
            var line = AppSession.WaitFor<ExpenseDetailPostView>();
            AppSession.Choose(line, "Office rent");
            AppSession.Type(line, "Gross Amount", 90);
            AppSession.Menu(line, "Save");
            AppSession.WaitFor<ExpensePostView>();
            AppSession.RunUntil(() => form.Expense.NetAmount == 90m);

            // The balance refusal declined: nothing is resent, the form stays open.
            AppSession.Menu(page, "Save And Approve");
            AppSession.RunUntil(() => form.ShowConfirmationPopupContent);
            // Deny declines the popup. The check below then shows that the refused expense was
            // never stored, since the server's first page of expenses is empty.
            AppSession.Press(page.Descendants().OfType<Syncfusion.XForms.PopupLayout.SfPopupLayout>().Single().PopupView, "Deny");
            Assert.Same(page, AppSession.Shown);
            Assert.Empty(AppSession.Send(System.Net.Http.HttpMethod.Get, "Expenses?page=1&size=10")["ModelList"]);
        }

        [Fact]
        public void TaxWithoutAnAccountIsNotSaved()
        {
            Ledgers.SignIn();
            Ledgers.Account("Sales tax payable", 303, 2);
            AppSession.Sync();
            AppSession.Open<TaxesListView>("Taxes");
            AppSession.Menu(AppSession.Shown, "Add");
            var page = AppSession.WaitFor<TaxesFormView>();
            var form = (TaxesFormViewModel)page.BindingContext;
            TypeTax(page);
            // The sales side ticked, its account picked, then unticked: the side stays off.
            AppSession.Press(page, "Tax collected on sales");
            AppSession.Choose(page, "Sales tax payable");
            // Choosing the sales account is what sets In, so the wait confirms the side is on
            // before it is unticked.
            AppSession.RunUntil(() => form.Tax.In == true);
            AppSession.Press(page, "Tax collected on sales");
            Assert.False(form.Tax.In);
            // The message count is taken before the save, so WaitForToast matches only toasts
            // shown after it and not an earlier one with the same text.
            var from = AppSession.Dialogs.Messages.Count;
            AppSession.Menu(page, "Save");
            AppSession.WaitForToast(from, "Please select at least 1 account.");
            Assert.IsType<TaxesFormView>(AppSession.Shown);
            // Taxes live under the company routes, so company: true leaves the branch id out of
            // the address.
            Assert.Empty(AppSession.Send(System.Net.Http.HttpMethod.Get, "taxes?page=1&size=10", company: true)["ModelList"]);
        }

        [Fact]
        public void BankAccountAddEditAndDelete()
        {
            Ledgers.SignIn();
            Ledgers.Account("Bank", 112, 1, 1);
            AppSession.Sync();
            var list = (BankAccountListViewModel)AppSession.Open<BankAccountListView>("Bank Accounts").BindingContext;
            AppSession.Menu(AppSession.Shown, "Add");
            var page = AppSession.WaitFor<BankAccountFormView>();
            AppSession.Choose(page, "Bank");
            AppSession.Type(page, "Account Name", "City Bank current");
            AppSession.Type(page, "Bank Account Number", "0042-7");
            AppSession.Type(page, "Bank Account Title", "Test Company");
            AppSession.Type(page, "Bank Name", "City Bank");
            AppSession.Type(page, "Branch Name", "Mall Road");
            AppSession.Menu(page, "Save");
            AppSession.WaitFor<BankAccountListView>();
            AppSession.RunUntil(() => list.BankAccount.Count == 1);
            Assert.Equal("0042-7", list.BankAccount[0].AccountNumber);

            AppSession.TapRow(list.BankAccount[0]);
            page = AppSession.WaitFor<BankAccountFormView>();
            var form = (BankAccountFormViewModel)page.BindingContext;
            // Waits for the saved account to load into the form before editing it.
            AppSession.RunUntil(() => form.BankAccount?.BankName == "City Bank");
            AppSession.Type(page, "Branch Name", "Gulberg");
            AppSession.Menu(page, "Save");
            AppSession.WaitFor<BankAccountListView>();
            // Still one row with the new branch, so the edit updated the account instead of adding
            // a second one.
            AppSession.RunUntil(() => list.BankAccount.Count == 1 && list.BankAccount[0].BranchName == "Gulberg");

            // RemoveLine itself waits until the list has one row fewer, so no assert follows it.
            AppSession.RemoveLine(AppSession.Shown, list.BankAccount, 0);
        }

        [Fact]
        public void TaxAddEditAndDelete()
        {
            Ledgers.SignIn();
            Ledgers.Account("Sales tax payable", 303, 2);
            AppSession.Sync();
            var list = (TaxesListViewModel)AppSession.Open<TaxesListView>("Taxes").BindingContext;
            AppSession.Menu(AppSession.Shown, "Add");
            var page = AppSession.WaitFor<TaxesFormView>();
            TypeTax(page);
            AppSession.Press(page, "Tax collected on sales");
            AppSession.Choose(page, "Sales tax payable");
            AppSession.Menu(page, "Save");
            AppSession.WaitFor<TaxesListView>();
            AppSession.RunUntil(() => list.Taxes.Count == 1);
            // 17 is the rate TypeTax typed.
            Assert.Equal(17m, list.Taxes[0].Rate);

            AppSession.TapRow(list.Taxes[0]);
            page = AppSession.WaitFor<TaxesFormView>();
            var form = (TaxesFormViewModel)page.BindingContext;
            // Waits until the form has loaded the saved tax's account before changing the rate.
            AppSession.RunUntil(() => form.SelectedAccountIn != null);
            AppSession.Type(page, "Rate", 18);
            AppSession.Menu(page, "Save");
            AppSession.WaitFor<TaxesListView>();
            AppSession.RunUntil(() => list.Taxes.Count == 1 && list.Taxes[0].Rate == 18m);

            AppSession.RemoveLine(AppSession.Shown, list.Taxes, 0);
        }

        [Fact]
        public void BankDepositsListAndDelete()
        {
            Ledgers.SignIn();
            // The deposit is posted straight to the server and no Sync runs, yet the list page is
            // expected to show it.
            AppSession.Post("BankDeposits", new { Date = "2026-02-01", TotalAmount = 1200m, FullBankInfo = "City Bank 0042", Status = "Approved" });
            var list = (BankDepositListViewModel)AppSession.Open<BankDepositListView>("Bank Deposits").BindingContext;
            AppSession.RunUntil(() => list.BankDeposit.Count == 1);
            Assert.Equal("City Bank 0042", list.BankDeposit[0].FullBankInfo);

            AppSession.RemoveLine(AppSession.Shown, list.BankDeposit, 0);
        }

        [Fact]
        public void FundTransfersListAndDelete()
        {
            Ledgers.SignIn();
            // Posted straight to the server, as the deposit test does, and shown by the list
            // without a Sync.
            AppSession.Post("FundsTransfer", new { Date = "2026-02-02", Amount = 300m, Status = "Approved" });
            var list = (FundTransferListViewModel)AppSession.Open<FundTransferListView>("Fund Transfers").BindingContext;
            AppSession.RunUntil(() => list.FundTransfer.Count == 1);
            Assert.Equal(300m, list.FundTransfer[0].Amount);

            AppSession.RemoveLine(AppSession.Shown, list.FundTransfer, 0);
        }

        [Fact]
        public void JournalEntriesListSearchAndDelete()
        {
            Ledgers.SignIn();
            AppSession.Post("JournalEntries", new { Date = "2026-02-03", Amount = 40m, Reference = "Rent accrual", Status = "Approved" });
            AppSession.Post("JournalEntries", new { Date = "2026-02-04", Amount = 60m, Reference = "Depreciation", Status = "Approved" });
            var list = (JournalEntryListViewModel)AppSession.Open<JournalEntryListView>("Journal Entries").BindingContext;
            AppSession.RunUntil(() => list.JournalEntry.Count == 2);

            // Setting the search bar's text filters the list; "Rent" matches only the 40 entry's
            // reference.
            AppSession.Shown.Descendants().OfType<SearchBar>().Single().Text = "Rent";
            AppSession.RunUntil(() => list.JournalEntry.Count == 1);
            Assert.Equal(40m, list.JournalEntry[0].Amount);

            AppSession.RemoveLine(AppSession.Shown, list.JournalEntry, 0);
        }

        [Fact]
        public void ChartOfAccountsOpensTheWebApp()
        {
            Ledgers.SignIn();
            var page = AppSession.Open<ChartOfAccountListView>("Chart of Accounts");
            // Finds the one tap recognizer on the page's formatted-text spans; Single fails if
            // there is none or more than one.
            var link = Within(page).OfType<Label>().Where(l => l.FormattedText != null).SelectMany(l => l.FormattedText.Spans)
                .SelectMany(s => s.GestureRecognizers).OfType<TapGestureRecognizer>().Single();
            // The tap's outcome is checked through the console, so output is captured only around
            // the tap and restored in finally even if the tap throws, leaving later tests writing
            // to the real console.
            var output = new StringWriter();
            var console = Console.Out;
            Console.SetOut(output);
            try
            {
                AppSession.Tap(link.Command, link.CommandParameter);
            }
            finally
            {
                Console.SetOut(console);
            }
            Assert.Contains("open https://app.ledgerportal.example", output.ToString());
        }

        /// <summary>Types the tax's name, abbreviation and rate (17) into the tax page's entries.</summary>
        static void TypeTax(Page page)
        {
            AppSession.Type(page, "Name", "Sales Tax");
            AppSession.Type(page, "Abbreviation", "ST");
            AppSession.Type(page, "Rate", 17);
        }

        /// <summary>
        /// Yields the element first, then every logical child's subtree in depth-first order; an
        /// element with no logical children yields only itself.
        /// </summary>
        internal static System.Collections.Generic.IEnumerable<Element> Within(Element element) =>
            new[] { element }.Concat(((IElementController)element).LogicalChildren.SelectMany(Within));
    }
}
