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
    }
}
