using System;
using System.Linq;
using LorroTix.ViewModels;
using LorroTix.Views;
using Xamarin.Forms;
using Xunit;

namespace LorroTix.Tests
{
    /// <summary>The dashboard's figures, worked out by the server from the invoices saved.</summary>
    public class DashboardTests
    {
        [Fact]
        public void DashboardShowsTodaysInvoicedAmountAndTopCustomer()
        {
            var (customer, product) = Sales.SignInWithCustomerAndProduct();
            var today = DateTime.Today.ToString("yyyy-MM-dd");
            var cash = Books.CashAccount();
            foreach (var (quantity, status) in new[] { (2m, "SaveAndApprove?allowOutOfStock=true"), (5m, "SaveAndApprove?allowOutOfStock=true"), (7m, "") })
            {
                AppSession.Post("SaleInvoices" + (status == "" ? "" : "/" + status), new
                {
                    Date = today, DueDate = today, CustomerId = customer, CurrencyId = 1, ExchangeRate = 1m, NetAmount = quantity * 40m,
                    AccountId = cash, ReceivedAmount = quantity * 40m,
                    SaleInvoiceDetails = new[] { new { ProductId = product, Quantity = quantity, Price = 40m, GrossAmount = quantity * 40m, NetAmount = quantity * 40m } }
                });
            }

            var page = AppSession.Open<DashboardView>("Dashboard");
            var dashboard = (DashboardViewModel)page.BindingContext;
            AppSession.RunUntil(() => dashboard.SaleInvoiceKpiItem?.Count > 0 && dashboard.TopCustomersItem?.Count > 0);
            // The draft (7 pens) is not invoiced yet: 2 + 5 pens at 40.
            Assert.Equal(280m, dashboard.SaleInvoiceKpiItem.Single(k => k.KpiType == "Today").Amount);
            Assert.Equal(280m, dashboard.TopCustomersItem.Single(c => c.Name == "Acme Traders").Amount);
            // The page's KPI card for today shows the company's currency (its code), Cash and Banks the 280 received into its cash account (the draft's is not).
            string[] shown = null;
            AppSession.RunUntil(() => (shown = page.Descendants().OfType<Label>().Select(l => l.Text).ToArray()).Contains("Rs 280"));
            var card = page.Descendants().OfType<Label>().First(l => l.Text == "Today").BindingContext;
            Assert.Superset(new[] { "PKR", "280" }.ToHashSet(), page.Descendants().OfType<Label>().Where(l => l.BindingContext == card).Select(l => l.Text).ToHashSet());
            Assert.Equal("Rs 280", shown[Array.IndexOf(shown, "Cash in hand") + 1]);
        }
    }
}
