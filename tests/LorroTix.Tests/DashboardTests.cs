using System;
using System.Linq;
using LorroTix.ViewModels;
using LorroTix.Views;
using Xunit;

namespace LorroTix.Tests
{
    /// <summary>Job B (12): the dashboard's figures, worked out by the server from the invoices saved.</summary>
    public class DashboardTests
    {
        [Fact]
        public void DashboardShowsTodaysInvoicedAmountAndTopCustomer()
        {
            var (customer, product) = Sales.SignInWithCustomerAndProduct();
            var today = DateTime.Today.ToString("yyyy-MM-dd");
            foreach (var (quantity, status) in new[] { (2m, "SaveAndApprove?allowOutOfStock=true"), (5m, "SaveAndApprove?allowOutOfStock=true"), (7m, "") })
            {
                AppSession.Post("SaleInvoices" + (status == "" ? "" : "/" + status), new
                {
                    Date = today, DueDate = today, CustomerId = customer, CurrencyId = 1, ExchangeRate = 1m, NetAmount = quantity * 40m,
                    SaleInvoiceDetails = new[] { new { ProductId = product, Quantity = quantity, Price = 40m, GrossAmount = quantity * 40m, NetAmount = quantity * 40m } }
                });
            }

            var dashboard = (DashboardViewModel)AppSession.Open<DashboardView>("Dashboard").BindingContext;
            AppSession.RunUntil(() => dashboard.SaleInvoiceKpiItem?.Count > 0 && dashboard.TopCustomersItem?.Count > 0);
            // The draft (7 pens) is not invoiced yet: 2 + 5 pens at 40.
            Assert.Equal(280m, dashboard.SaleInvoiceKpiItem.Single(k => k.KpiType == "Today").Amount);
            Assert.Equal(280m, dashboard.TopCustomersItem.Single(c => c.Name == "Acme Traders").Amount);
        }
    }
}
