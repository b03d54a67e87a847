using System;
using System.IO;
using System.Linq;
using LorroTix.ViewModels;
using LorroTix.Views;
using Xamarin.Forms;
using Xunit;

namespace LorroTix.Tests
{
    /// <summary>Jobs E 35-41: expenses, bank accounts, bank deposits, fund transfers, journal entries, chart of accounts, taxes.</summary>
    public class AccountingTests
    {
        [Fact]
        public void BankDepositsListAndDelete()
        {
            AppSession.SignIn();
            Books.Post("BankDeposits", new { Date = "2026-02-01", TotalAmount = 1200m, FullBankInfo = "City Bank 0042", Status = "Approved" });
            var list = (BankDepositListViewModel)AppSession.Open<BankDepositListView>("Bank Deposits").BindingContext;
            AppSession.RunUntil(() => list.BankDeposit.Count == 1);
            Assert.Equal("City Bank 0042", list.BankDeposit[0].FullBankInfo);

            Books.SwipeDelete(list, list.BankDeposit[0]);
            Books.WaitForToast("Bank deposit has been deleted successfully.");
            Assert.Empty(list.BankDeposit);
        }

        [Fact]
        public void FundTransfersListAndDelete()
        {
            AppSession.SignIn();
            Books.Post("FundsTransfer", new { Date = "2026-02-02", Amount = 300m, Status = "Approved" });
            var list = (FundTransferListViewModel)AppSession.Open<FundTransferListView>("Fund Transfers").BindingContext;
            AppSession.RunUntil(() => list.FundTransfer.Count == 1);
            Assert.Equal(300m, list.FundTransfer[0].Amount);

            Books.SwipeDelete(list, list.FundTransfer[0]);
            Books.WaitForToast("Fund transfer has been deleted successfully.");
            Assert.Empty(list.FundTransfer);
        }

        [Fact]
        public void JournalEntriesListSearchAndDelete()
        {
            AppSession.SignIn();
            Books.Post("JournalEntries", new { Date = "2026-02-03", Amount = 40m, Reference = "Rent accrual", Status = "Approved" });
            Books.Post("JournalEntries", new { Date = "2026-02-04", Amount = 60m, Reference = "Depreciation", Status = "Approved" });
            var list = (JournalEntryListViewModel)AppSession.Open<JournalEntryListView>("Journal Entries").BindingContext;
            AppSession.RunUntil(() => list.JournalEntry.Count == 2);

            list.filter = "Rent";
            AppSession.RunUntil(() => list.JournalEntry.Count == 1);
            Assert.Equal(40m, list.JournalEntry[0].Amount);

            Books.SwipeDelete(list, list.JournalEntry[0]);
            Books.WaitForToast("Journal entry has been deleted successfully.");
            AppSession.RunUntil(() => list.JournalEntry.Count == 0);
        }

        [Fact]
        public void ChartOfAccountsOpensTheWebApp()
        {
            AppSession.SignIn();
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

        static System.Collections.Generic.IEnumerable<Element> Within(Element element) =>
            new[] { element }.Concat(((IElementController)element).LogicalChildren.SelectMany(Within));
    }
}
