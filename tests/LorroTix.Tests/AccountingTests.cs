using System;
using System.IO;
using System.Linq;
using LorroTix.ViewModels;
using LorroTix.Views;
using Syncfusion.ListView.XForms;
using Syncfusion.XForms.Buttons;
using Syncfusion.XForms.ComboBox;
using Xamarin.Forms;
using ItemTappedEventArgs = Syncfusion.ListView.XForms.ItemTappedEventArgs;
using SelectionChangedEventArgs = Syncfusion.XForms.ComboBox.SelectionChangedEventArgs;
using Xunit;

namespace LorroTix.Tests
{
    /// <summary>Jobs E 35-41: expenses, bank accounts, bank deposits, fund transfers, journal entries, chart of accounts, taxes.</summary>
    public class AccountingTests
    {
        [Fact]
        public void ExpenseApprovedAfterTheUserAllowsANegativeBalance()
        {
            Ledgers.SignIn();
            Ledgers.Account("Cash in hand", 111, 1);
            Ledgers.Account("Office rent", 501, 5);
            AppSession.Sync();
            var list = (ExpenseListViewModel)AppSession.Open<ExpenseListView>("Expenses").BindingContext;
            AppSession.Tap(list.AddCommand);
            var page = AppSession.WaitFor<ExpensePostView>();
            var form = (ExpensePostViewModel)page.BindingContext;
            AppSession.RunUntil(() => form.AccountList?.Count == 1);
            form.SelectedAccount = form.AccountList[0];

            AppSession.Tap(form.ExpenseDetailCommand, null);
            var linePage = AppSession.WaitFor<ExpenseDetailPostView>();
            var line = (ExpenseDetailPostViewModel)linePage.BindingContext;
            AppSession.RunUntil(() => line.AccountList?.Count == 1);
            line.SelectedAccount = line.AccountList[0];
            // Typed into the page's amount field, which keeps the company's 2 decimals.
            ((Entry)Within(linePage).OfType<Syncfusion.XForms.TextInputLayout.SfTextInputLayout>().Single(l => l.Hint == "Gross Amount").InputView).Text = "3480.40";
            AppSession.Tap(line.SaveCommand);
            AppSession.WaitFor<ExpensePostView>();
            AppSession.RunUntil(() => form.Expense.NetAmount == 3480.40m);
            var photo = AppSession.UploadPhoto(page);
            AppSession.RunUntil(() => form.Expense.Attachments?.Any(a => a.Name == photo) == true);

            // The cash account holds nothing: the server refuses (417) and the app asks.
            AppSession.Menu(page, "Save And Approve");
            AppSession.RunUntil(() => form.ShowConfirmationPopupContent);
            Assert.Contains("less than net amount", form.ConfirmationPopupContent);
            Assert.Empty(list.Expense);

            var popup = (Syncfusion.XForms.PopupLayout.SfPopupLayout)page.ToolbarItems.Single(t => t.Text == "Save And Approve").CommandParameter;
            popup.PopupView.Accept();
            AppSession.WaitFor<ExpenseListView>();
            AppSession.RunUntil(() => list.Expense.Count == 1);
            Assert.Equal(3480.40m, list.Expense[0].NetAmount);
            Assert.Equal(LorroTix.Enumerations.ExpenseStatus.Approved, list.Expense[0].Status);
            // The photo picked before the first save is the expense's on the server.
            Assert.Equal(photo, (string)AppSession.Send(System.Net.Http.HttpMethod.Get, "Expenses/" + list.Expense[0].Id)["Attachments"].Single()["Name"]);
        }

        [Fact]
        public void ExpenseWithoutLinesOrDeclinedBalanceIsNotSaved()
        {
            Ledgers.SignIn();
            Ledgers.Account("Cash in hand", 111, 1);
            Ledgers.Account("Office rent", 501, 5);
            AppSession.Sync();
            var list = (ExpenseListViewModel)AppSession.Open<ExpenseListView>("Expenses").BindingContext;
            AppSession.Tap(list.AddCommand);
            var page = AppSession.WaitFor<ExpensePostView>();
            var form = (ExpensePostViewModel)page.BindingContext;
            AppSession.RunUntil(() => form.AccountList?.Count == 1);
            form.SelectedAccount = form.AccountList[0];

            // No lines: the save stops in the app and marks the lines button.
            AppSession.Menu(page, "Save And Approve");
            Assert.Equal("Red", form.ExpenseDetailButtonBorderColor);

            AppSession.Tap(form.ExpenseDetailCommand, null);
            var line = (ExpenseDetailPostViewModel)AppSession.WaitFor<ExpenseDetailPostView>().BindingContext;
            AppSession.RunUntil(() => line.AccountList?.Count == 1);
            line.SelectedAccount = line.AccountList[0];
            line.ExpenseDetail.GrossAmount = 90m;
            AppSession.Tap(line.SaveCommand);
            AppSession.WaitFor<ExpensePostView>();
            AppSession.RunUntil(() => form.Expense.NetAmount == 90m);

            // The balance refusal declined: nothing is resent, the form stays open.
            AppSession.Menu(page, "Save And Approve");
            AppSession.RunUntil(() => form.ShowConfirmationPopupContent);
            ((Syncfusion.XForms.PopupLayout.SfPopupLayout)page.ToolbarItems.Single(t => t.Text == "Save And Approve").CommandParameter).PopupView.Decline();
            Assert.Same(page, AppSession.Shown);
            Assert.Empty(AppSession.Send(System.Net.Http.HttpMethod.Get, "Expenses?page=1&size=10")["ModelList"]);
        }

        [Fact]
        public void TaxWithoutAnAccountIsNotSaved()
        {
            Ledgers.SignIn();
            Ledgers.Account("Sales tax payable", 303, 2);
            AppSession.Sync();
            var list = (TaxesListViewModel)AppSession.Open<TaxesListView>("Taxes").BindingContext;
            AppSession.Tap(list.AddCommand);
            var page = AppSession.WaitFor<TaxesFormView>();
            var form = (TaxesFormViewModel)page.BindingContext;
            AppSession.RunUntil(() => form.AccountInList?.Count == 1);
            form.Tax.Name = "Sales Tax";
            form.Tax.Abbreviation = "ST";
            form.Tax.Rate = 17m;
            // The sales side ticked, its account picked, then unticked: the side stays off.
            AppSession.Press(page, "Tax collected on sales");
            AppSession.Choose(page, "Sales tax payable");
            AppSession.RunUntil(() => form.Tax.In == true);
            AppSession.Press(page, "Tax collected on sales");
            Assert.False(form.Tax.In);
            var from = AppSession.Dialogs.Messages.Count;
            AppSession.Tap(form.SaveCommand);
            AppSession.WaitForToast(from, "Please select at least 1 account.");
            Assert.IsType<TaxesFormView>(AppSession.Shown);
            Assert.Empty(AppSession.Send(System.Net.Http.HttpMethod.Get, "taxes?page=1&size=10", company: true)["ModelList"]);
        }

        [Fact]
        public void BankAccountAddEditAndDelete()
        {
            Ledgers.SignIn();
            Ledgers.Account("Bank", 112, 1, 1);
            AppSession.Sync();
            var list = (BankAccountListViewModel)AppSession.Open<BankAccountListView>("Bank Accounts").BindingContext;
            AppSession.Tap(list.AddCommand);
            var form = (BankAccountFormViewModel)AppSession.WaitFor<BankAccountFormView>().BindingContext;
            AppSession.RunUntil(() => form.SelectedAccount != null && form.SelectedCurrency != null);
            form.Account.Name = "City Bank current";
            form.BankAccount.AccountNumber = "0042-7";
            form.BankAccount.AccountTitle = "Test Company";
            form.BankAccount.BankName = "City Bank";
            form.BankAccount.BranchName = "Mall Road";
            AppSession.Tap(form.SaveCommand);
            AppSession.WaitFor<BankAccountListView>();
            AppSession.RunUntil(() => list.BankAccount.Count == 1);
            Assert.Equal("0042-7", list.BankAccount[0].AccountNumber);

            AppSession.Tap(list.BankAccountTappedCommand, new ItemTappedEventArgs(list.BankAccount[0], ItemType.Record));
            form = (BankAccountFormViewModel)AppSession.WaitFor<BankAccountFormView>().BindingContext;
            AppSession.RunUntil(() => form.BankAccount?.BankName == "City Bank");
            form.BankAccount.BranchName = "Gulberg";
            AppSession.Tap(form.SaveCommand);
            AppSession.WaitFor<BankAccountListView>();
            AppSession.RunUntil(() => list.BankAccount.Count == 1 && list.BankAccount[0].BranchName == "Gulberg");

            AppSession.SwipeDelete(list, list.BankAccount[0], "Bank account has been deleted successfully.");
            AppSession.RunUntil(() => list.BankAccount.Count == 0);
        }

        [Fact]
        public void TaxAddEditAndDelete()
        {
            Ledgers.SignIn();
            Ledgers.Account("Sales tax payable", 303, 2);
            AppSession.Sync();
            var list = (TaxesListViewModel)AppSession.Open<TaxesListView>("Taxes").BindingContext;
            AppSession.Tap(list.AddCommand);
            var form = (TaxesFormViewModel)AppSession.WaitFor<TaxesFormView>().BindingContext;
            AppSession.RunUntil(() => form.AccountInList?.Count == 1);
            form.Tax.Name = "Sales Tax";
            form.Tax.Abbreviation = "ST";
            form.Tax.Rate = 17m;
            AppSession.Tap(form.CheckBoxStateChange, new StateChangedEventArgs(true));
            form.SelectedAccountIn = form.AccountInList[0];
            AppSession.Tap(form.AccountInChangeCommand, new SelectionChangedEventArgs(form.SelectedAccountIn));
            AppSession.Tap(form.SaveCommand);
            AppSession.WaitFor<TaxesListView>();
            AppSession.RunUntil(() => list.Taxes.Count == 1);
            Assert.Equal(17m, list.Taxes[0].Rate);

            AppSession.Tap(list.TaxesTappedCommand, new ItemTappedEventArgs(list.Taxes[0], ItemType.Record));
            form = (TaxesFormViewModel)AppSession.WaitFor<TaxesFormView>().BindingContext;
            AppSession.RunUntil(() => form.SelectedAccountIn != null);
            form.Tax.Rate = 18m;
            AppSession.Tap(form.SaveCommand);
            AppSession.WaitFor<TaxesListView>();
            AppSession.RunUntil(() => list.Taxes.Count == 1 && list.Taxes[0].Rate == 18m);

            AppSession.SwipeDelete(list, list.Taxes[0], "Tax has been deleted successfully.");
            AppSession.RunUntil(() => list.Taxes.Count == 0);
        }

        [Fact]
        public void BankDepositsListAndDelete()
        {
            Ledgers.SignIn();
            AppSession.Post("BankDeposits", new { Date = "2026-02-01", TotalAmount = 1200m, FullBankInfo = "City Bank 0042", Status = "Approved" });
            var list = (BankDepositListViewModel)AppSession.Open<BankDepositListView>("Bank Deposits").BindingContext;
            AppSession.RunUntil(() => list.BankDeposit.Count == 1);
            Assert.Equal("City Bank 0042", list.BankDeposit[0].FullBankInfo);

            AppSession.SwipeDelete(list, list.BankDeposit[0], "Bank deposit has been deleted successfully.");
            Assert.Empty(list.BankDeposit);
        }

        [Fact]
        public void FundTransfersListAndDelete()
        {
            Ledgers.SignIn();
            AppSession.Post("FundsTransfer", new { Date = "2026-02-02", Amount = 300m, Status = "Approved" });
            var list = (FundTransferListViewModel)AppSession.Open<FundTransferListView>("Fund Transfers").BindingContext;
            AppSession.RunUntil(() => list.FundTransfer.Count == 1);
            Assert.Equal(300m, list.FundTransfer[0].Amount);

            AppSession.SwipeDelete(list, list.FundTransfer[0], "Fund transfer has been deleted successfully.");
            Assert.Empty(list.FundTransfer);
        }

        [Fact]
        public void JournalEntriesListSearchAndDelete()
        {
            Ledgers.SignIn();
            AppSession.Post("JournalEntries", new { Date = "2026-02-03", Amount = 40m, Reference = "Rent accrual", Status = "Approved" });
            AppSession.Post("JournalEntries", new { Date = "2026-02-04", Amount = 60m, Reference = "Depreciation", Status = "Approved" });
            var list = (JournalEntryListViewModel)AppSession.Open<JournalEntryListView>("Journal Entries").BindingContext;
            AppSession.RunUntil(() => list.JournalEntry.Count == 2);

            list.filter = "Rent";
            AppSession.RunUntil(() => list.JournalEntry.Count == 1);
            Assert.Equal(40m, list.JournalEntry[0].Amount);

            AppSession.SwipeDelete(list, list.JournalEntry[0], "Journal entry has been deleted successfully.");
            AppSession.RunUntil(() => list.JournalEntry.Count == 0);
        }

        [Fact]
        public void ChartOfAccountsOpensTheWebApp()
        {
            Ledgers.SignIn();
            var page = AppSession.Open<ChartOfAccountListView>("Chart of Accounts");
            var link = Within(page).OfType<Label>().Where(l => l.FormattedText != null).SelectMany(l => l.FormattedText.Spans)
                .SelectMany(s => s.GestureRecognizers).OfType<TapGestureRecognizer>().Single();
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

        internal static System.Collections.Generic.IEnumerable<Element> Within(Element element) =>
            new[] { element }.Concat(((IElementController)element).LogicalChildren.SelectMany(Within));
    }
}
