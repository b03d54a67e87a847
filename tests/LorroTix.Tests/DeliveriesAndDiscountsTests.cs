using System.Linq;
using LorroTix.Enumerations;
using LorroTix.ViewModels;
using LorroTix.Views;
using Xamarin.Forms;
using Xunit;

namespace LorroTix.Tests
{
    /// <summary>Jobs 17 (sale deliveries) and 52 (multiple discounts on a line).</summary>
    public class DeliveriesAndDiscountsTests
    {
        [Fact]
        public void SaleDeliverySavedAndApprovedShowsInTheList()
        {
            Sales.SignInWithCustomerAndProduct();
            var list = (SaleDeliveryListViewModel)AppSession.Open<SaleDeliveryListView>("Sale Deliveries").BindingContext;
            AppSession.Menu(AppSession.Shown, "Add");
            var page = AppSession.WaitFor<SaleDeliveryFormView>();
            var form = (SaleDeliveryFormViewModel)page.BindingContext;
            AppSession.RunUntil(() => form.CustomerList?.Count > 0);
            AppSession.Choose(page, "Acme Traders");
            Sales.AddPens<SaleDeliveryDetailFormView>(form, 5);
            Sales.AddPens<SaleDeliveryDetailFormView>(form, 2);
            AppSession.RunUntil(() => form.SaleDelivery.SaleDeliveryDetails?.Count == 2);

            // The second line, swiped open on the page, is deleted.
            AppSession.RemoveLine(page, form.SaleDelivery.SaleDeliveryDetails, 1);
            Assert.Equal(5m, form.SaleDelivery.SaleDeliveryDetails[0].Quantity);

            // No pen in stock: the user allows it when the server refuses.
            AppSession.Menu(page, "Save And Approve");
            var popup = page.FindByName<Syncfusion.XForms.PopupLayout.SfPopupLayout>("Confirmation");
            AppSession.RunUntil(() => popup.IsOpen);
            popup.PopupView.Accept();
            AppSession.WaitFor<SaleDeliveryListView>();
            AppSession.RunUntil(() => list.SaleDelivery.Any(d => d.Status == SaleDeliveryStatus.Approved && !string.IsNullOrEmpty(d.Number)));

            // Its PDF, from the delivery's own page, is saved through the phone and names the customer.
            AppSession.TapRow(list.SaleDelivery[0]);
            page = AppSession.WaitFor<SaleDeliveryFormView>();
            form = (SaleDeliveryFormViewModel)page.BindingContext;
            AppSession.RunUntil(() => form.SaleDelivery?.Status == SaleDeliveryStatus.Approved && !form.IsBusy);
            var pdf = Sales.SavedPdf(page, "SaleDeliveries-");
            Assert.StartsWith("%PDF", pdf);
            Assert.Contains("Acme Traders", pdf);
        }

        [Fact]
        public void DiscountsAddedOnThePurchaseOrderLineComeBackToTheLine()
        {
            AppSession.SignIn();
            AppSession.Post("Discounts", new { Name = "Trade", IsActive = true }, company: true);
            Books.Masters();
            AppSession.Open<PurchaseOrderListView>("Purchase Orders");
            AppSession.Menu(AppSession.Shown, "Add");
            var page = AppSession.WaitFor<PurchaseOrderFormView>();
            AppSession.RunUntil(() => ((PurchaseOrderFormViewModel)page.BindingContext).VendorList?.Count == 1);
            AppSession.Press(page, "Add Product Detail");
            var linePage = AppSession.WaitFor<PurchaseOrderDetailFormView>();
            var line = (PurchaseOrderDetailFormViewModel)linePage.BindingContext;
            AppSession.RunUntil(() => line.ProductList?.Count == 1 && line.Flag == 0);
            AppSession.Choose(linePage, "Pen");
            AppSession.Type(linePage, "Quantity", 4);
            AppSession.RunUntil(() => line.PurchaseOrderDetail.GrossAmount == 120);

            // Two discounts: 10% in the line's discount box, then 6 off from the discount button's form.
            AppSession.Choose(linePage, "%");
            AppSession.Type(linePage, "Discount %", 10);
            AppSession.Press(linePage, "+");
            var discountPage = AppSession.WaitFor<LorroTix.Views.MultipleDiscounts.MultipleDiscountFormView>();
            AppSession.RunUntil(() => ((MultipleDiscountViewModel)discountPage.BindingContext).DiscountList?.Count == 2);
            AppSession.Choose(discountPage, "Trade");
            AppSession.Choose(discountPage, "amt");
            AppSession.Type(discountPage, "Discount in amount", 6);
            AppSession.Menu(discountPage, "Save and Close");
            AppSession.RunUntil(() => AppSession.Shown == linePage);
            AppSession.RunUntil(() => line.PurchaseOrderDetail.Discounts.Count == 2);
            Assert.Equal(102, line.PurchaseOrderDetail.NetAmount);
        }
    }
}
