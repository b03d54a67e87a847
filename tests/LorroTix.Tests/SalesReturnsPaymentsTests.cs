using System;
using System.IO;
using System.Linq;
using LorroTix.Enumerations;
using LorroTix.ViewModels;
using LorroTix.Views;
using Syncfusion.ListView.XForms;
using Xunit;

namespace LorroTix.Tests
{
    /// <summary>Jobs 19-24: sale returns, receive money, customer refunds, settlements, credit notes, recurring invoices.</summary>
    public class SalesReturnsPaymentsTests
    {
        [Fact]
        public void SaleReturnSavedAndApprovedShowsInTheList()
        {
            AppSession.SignIn();
            Books.Masters();
            var list = (SaleReturnListViewModel)AppSession.Open<SaleReturnListView>("Sale Returns").BindingContext;
            AppSession.Tap(list.AddCommand);
            var page = AppSession.WaitFor<SaleReturnFormView>();
            var form = (SaleReturnFormViewModel)page.BindingContext;
            AppSession.RunUntil(() => form.CustomerList?.Count == 1);
            form.SelectedCustomer = form.CustomerList[0];

            AppSession.Tap(form.SaleReturnDetailCommand, null);
            var line = (SaleReturnDetailFormViewModel)AppSession.WaitFor<SaleReturnDetailFormView>().BindingContext;
            AppSession.RunUntil(() => line.ProductList?.Count == 1 && line.DiscountList != null);
            line.SelectedProduct = line.ProductList[0];
            AppSession.Tap(line.ProductChangeCommand, new Syncfusion.SfAutoComplete.XForms.SelectionChangedEventArgs(line.SelectedProduct));
            AppSession.RunUntil(() => line.SaleReturnDetail.Price == 50);
            line.SaleReturnDetail.Quantity = 2;
            AppSession.Tap(line.EntryChangeCommand);
            AppSession.Tap(line.SaveCommand);
            AppSession.WaitFor<SaleReturnFormView>();
            Assert.Equal(100, form.SaleReturn.NetAmount);

            Books.Menu(page, "Save And Approve");
            AppSession.WaitFor<SaleReturnListView>();
            AppSession.RunUntil(() => list.SaleReturn.Any(r => r.Status == SaleReturnStatus.Approved && r.NetAmount == 100));
        }

        [Fact]
        public void SaleReturnWithoutLinesIsNotSaved()
        {
            AppSession.SignIn();
            Books.Masters();
            var list = (SaleReturnListViewModel)AppSession.Open<SaleReturnListView>("Sale Returns").BindingContext;
            AppSession.Tap(list.AddCommand);
            var page = AppSession.WaitFor<SaleReturnFormView>();
            var form = (SaleReturnFormViewModel)page.BindingContext;
            AppSession.RunUntil(() => form.CustomerList?.Count == 1);
            form.SelectedCustomer = form.CustomerList[0];
            Books.Menu(page, "Save And Approve");
            AppSession.RunUntil(() => form.SaleReturnDetailButtonBorderColor == "Red");
            Assert.Same(page, AppSession.Shown);
            Assert.Empty(Books.Web("SaleReturns?page=1&size=10", null, get: true)["ModelList"]);
        }

        [Fact]
        public void ReceiveMoneyInCashIsApprovedAndListed()
        {
            AppSession.SignIn();
            Books.CashAccount();
            Books.Masters();
            var list = (CustomerPaymentListViewModel)AppSession.Open<CustomerPaymentListView>("Receive Money").BindingContext;
            AppSession.Tap(list.AddCommand);
            var page = AppSession.WaitFor<CustomerPaymentPostView>();
            var form = (CustomerPaymentPostViewModel)page.BindingContext;
            AppSession.RunUntil(() => form.CustomerList?.Count == 1);
            form.SelectedCustomer = form.CustomerList[0];

            AppSession.Tap(form.CustomerPaymentDetailCommand, null);
            var line = (CustomerPaymentDetailPostViewModel)AppSession.WaitFor<CustomerPaymentDetailPostView>().BindingContext;
            AppSession.RunUntil(() => line.PaymentModeList != null);
            var cash = line.PaymentModeList.Single(m => m.Name == "Cash");
            AppSession.Tap(line.PaymentModeChangeCommand, new Syncfusion.SfAutoComplete.XForms.SelectionChangedEventArgs(cash));
            AppSession.RunUntil(() => line.SelectedAccount?.Name == "Cash in hand");
            line.CustomerPaymentDetail.Amount = 70;
            AppSession.Tap(line.SaveCommand);
            AppSession.WaitFor<CustomerPaymentPostView>();

            Books.Menu(page, "Save And Approve");
            AppSession.WaitFor<CustomerPaymentListView>();
            AppSession.RunUntil(() => list.CustomerPayment.Any(r => r.Status == CustomerPaymentStatus.Approved && r.Amount == 70));
        }

        [Fact]
        public void CustomerRefundInCashIsApprovedAndListed()
        {
            AppSession.SignIn();
            Books.CashAccount();
            Books.Masters();
            var list = (CustomerRefundListViewModel)AppSession.Open<CustomerRefundListView>("Customer Refunds").BindingContext;
            AppSession.Tap(list.AddCommand);
            var page = AppSession.WaitFor<CustomerRefundPostView>();
            var form = (CustomerRefundPostViewModel)page.BindingContext;
            AppSession.RunUntil(() => form.CustomerList?.Count == 1);
            form.SelectedCustomer = form.CustomerList[0];

            AppSession.Tap(form.CustomerRefundDetailCommand, null);
            var line = (CustomerRefundDetailPostViewModel)AppSession.WaitFor<CustomerRefundDetailPostView>().BindingContext;
            AppSession.RunUntil(() => line.PaymentModeList != null);
            var cash = line.PaymentModeList.Single(m => m.Name == "Cash");
            AppSession.Tap(line.PaymentModeChangeCommand, new Syncfusion.SfAutoComplete.XForms.SelectionChangedEventArgs(cash));
            AppSession.RunUntil(() => line.SelectedAccount?.Name == "Cash in hand");
            line.CustomerRefundDetail.Amount = 40;
            AppSession.Tap(line.SaveCommand);
            AppSession.WaitFor<CustomerRefundPostView>();

            Books.Menu(page, "Save And Approve");
            AppSession.WaitFor<CustomerRefundListView>();
            AppSession.RunUntil(() => list.CustomerRefund.Any(r => r.Status == CustomerRefundStatus.Approved && r.Amount == 40));
        }

        [Fact]
        public void CustomerRefundSavedWithoutApprovalIsApprovedFromItsForm()
        {
            AppSession.SignIn();
            Books.CashAccount();
            Books.Masters();
            var list = (CustomerRefundListViewModel)AppSession.Open<CustomerRefundListView>("Customer Refunds").BindingContext;
            AppSession.Tap(list.AddCommand);
            var page = AppSession.WaitFor<CustomerRefundPostView>();
            var form = (CustomerRefundPostViewModel)page.BindingContext;
            AppSession.RunUntil(() => form.CustomerList?.Count == 1);
            form.SelectedCustomer = form.CustomerList[0];
            AppSession.Tap(form.CustomerRefundDetailCommand, null);
            var line = (CustomerRefundDetailPostViewModel)AppSession.WaitFor<CustomerRefundDetailPostView>().BindingContext;
            AppSession.RunUntil(() => line.PaymentModeList != null);
            AppSession.Tap(line.PaymentModeChangeCommand, new Syncfusion.SfAutoComplete.XForms.SelectionChangedEventArgs(line.PaymentModeList.Single(m => m.Name == "Cash")));
            AppSession.RunUntil(() => line.SelectedAccount?.Name == "Cash in hand");
            line.CustomerRefundDetail.Amount = 25;
            AppSession.Tap(line.SaveCommand);
            AppSession.WaitFor<CustomerRefundPostView>();
            Books.Menu(page, "Save And Close");
            AppSession.WaitFor<CustomerRefundListView>();
            AppSession.RunUntil(() => list.CustomerRefund.Count == 1 && list.CustomerRefund[0].Status == CustomerRefundStatus.Draft);

            AppSession.Tap(list.CustomerRefundTappedCommand, new ItemTappedEventArgs(list.CustomerRefund[0], ItemType.Record));
            page = AppSession.WaitFor<CustomerRefundPostView>();
            form = (CustomerRefundPostViewModel)page.BindingContext;
            AppSession.RunUntil(() => form.CustomerRefund?.Id > 0 && !form.IsBusy);
            Sales.Menu(page, "Approve");
            AppSession.WaitFor<CustomerRefundListView>();
            AppSession.RunUntil(() => list.CustomerRefund.Count == 1 && list.CustomerRefund[0].Status == CustomerRefundStatus.Approved && list.CustomerRefund[0].Amount == 25);
        }

        [Fact]
        public void CustomerSettlementsListAndDeleteOne()
        {
            AppSession.SignIn();
            Books.Web("CustomerSettlements", new { Number = "CS-00001", Date = DateTime.Today, TotalAmount = 120 });
            var list = (CustomerSettlementListViewModel)AppSession.Open<CustomerSettlementListView>("Customer Settlements").BindingContext;
            AppSession.RunUntil(() => list.CustomerSettlement.Any(r => r.Number == "CS-00001" && r.TotalAmount == 120));
            Books.SwipeDelete(list.SwipeCommand, list.DeleteCommand, list.CustomerSettlement.Single(), "Customer settlement has been deleted successfully.");
            AppSession.RunUntil(() => list.CustomerSettlement.Count == 0);
            AppSession.Tap(list.AddCommand);
            Assert.Equal("Customer Settlement", AppSession.WaitFor<AccessMessageView>().Title);
        }

        [Fact]
        public void CreditNotesListAndDeleteOne()
        {
            AppSession.SignIn();
            Books.Web("CreditNotes", new { Number = "CN-00001", Date = DateTime.Today, Amount = 35 });
            var list = (CreditNoteListViewModel)AppSession.Open<CreditNoteListView>("Credit Notes").BindingContext;
            AppSession.RunUntil(() => list.CreditNote.Any(r => r.Number == "CN-00001" && r.Amount == 35));
            Books.SwipeDelete(list.SwipeCommand, list.DeleteCommand, list.CreditNote.Single(), "Credit note has been deleted successfully.");
            AppSession.RunUntil(() => list.CreditNote.Count == 0 && list.NoRecordExist);
        }

        [Fact]
        public void RecurringInvoicesOpenTheWebApp()
        {
            AppSession.SignIn();
            var page = AppSession.Open<RecurringInvoiceListView>("Recurring Invoices");
            var output = new StringWriter();
            var console = Console.Out;
            Console.SetOut(output);
            try
            {
                AppSession.Tap(((RecurringInvoiceListViewModel)page.BindingContext).RedirectCommand, "https://app.bookkeeping.example");
            }
            finally
            {
                Console.SetOut(console);
            }
            Assert.Contains("open https://app.bookkeeping.example", output.ToString());
        }
    }
}
