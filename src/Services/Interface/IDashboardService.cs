/*
 * Dashboard data calls, each returning its own item type inside ResponseModel; most take an
 * integer id, while the receivables aging and money-in-hand calls take none.
 */
using Refit;
using LorroTix.Enumerations;
using LorroTix.Models;
using System.Threading.Tasks;
namespace LorroTix.Services.Interface
{
    public interface IDashboardService
    {
        Task<ResponseModel<SaleInvoiceKpiItem>> GetSaleInvoiceKpis();
        Task<ResponseModel<RevenueAndExpenseItem>> GetRevenueAndExpense(int id);
        Task<ResponseModel<IncomeItem>> GetIncome(int id);
        Task<ResponseModel<TopProductsItem>> GetTopProducts(int id);
        /// <summary>
        /// The only member that takes the AgingType enumeration instead of an int or nothing.
        /// </summary>
        Task<ResponseModel<AgedARColumnConfigItem>> GetAgedARColumnConfiguration(AgingType typeId);
        Task<ResponseModel<AccountReceivableAgingItem>> GetAccountReceivableAging();
        Task<ResponseModel<TopCustomersItem>> GetTopCustomers(int id);
        Task<ResponseModel<MoneyInHandItem>> GetMoneyInHand();
        Task<ResponseModel<ProfitAndLossItem>> GetProfitAndLoss(int id);
        Task<ResponseModel<ExpensesItem>> GetExpenses(int id);


    }
}
