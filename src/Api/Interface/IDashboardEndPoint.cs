/*
 * Declares Refit GET routes for dashboard and report data, each scoped to a company and a branch
 * in the path. Every method passes its cancellation token through and hands back the raw
 * HttpResponseMessage.
 */
using Refit;
using Newtonsoft.Json;
using LorroTix.Models;
using System.Threading;
using System.Net.Http;
using System.Threading.Tasks;
using LorroTix.Enumerations;

namespace LorroTix.Api.Interface
{
    public interface IDashboardEndPoint
    {
        [Get("/api/{company}/{branchId}/Dashboard/SaleInvoiceKpi")]
        Task<HttpResponseMessage> GetSaleInvoiceKpi(string company,int branchId, CancellationToken cancellationToken);

        /// <summary>
        /// id fills the last path segment. Income, TopProducts, TopCustomers, ProfitAndLoss and
        /// Expenses share this company/branch/id pattern, while SaleInvoiceKpi,
        /// AccountReceivableAging and MoneyInHand take no id.
        /// </summary>
        [Get("/api/{company}/{branchId}/Dashboard/RevenueAndExpense/{id}")]
        Task<HttpResponseMessage> GetRevenueAndExpense(string company, int branchId, int id, CancellationToken cancellationToken);

        /// <summary>
        /// For example, company c1, branch 3 and id 5 give /api/c1/3/Dashboard/Income/5.
        /// </summary>
        [Get("/api/{company}/{branchId}/Dashboard/Income/{id}")]
        Task<HttpResponseMessage> GetIncome(string company, int branchId, int id, CancellationToken cancellationToken);

        [Get("/api/{company}/{branchId}/Dashboard/TopProducts/{id}")]
        Task<HttpResponseMessage> GetTopProducts(string company, int branchId, int id, CancellationToken cancellationToken);

        /// <summary>
        /// Unlike its neighbours, this route sits under Reports rather than Dashboard. Refit's URL
        /// parameter formatter turns the AgingType value into text to fill {agingType}.
        /// </summary>
        [Get("/api/{company}/{branchId}/Reports/AgedARColumnConfig/{agingType}")]
        Task<HttpResponseMessage> GetAgedARColumnConfig(string company,int branchId, AgingType agingType, CancellationToken cancellationToken);

        [Get("/api/{company}/{branchId}/Dashboard/AccountReceivableAging")]
        Task<HttpResponseMessage> GetAccountReceivableAging(string company,int branchId, CancellationToken cancellationToken);

        [Get("/api/{company}/{branchId}/Dashboard/TopCustomers/{id}")]
        Task<HttpResponseMessage> GetTopCustomers(string company, int branchId, int id, CancellationToken cancellationToken);

        [Get("/api/{company}/{branchId}/Dashboard/MoneyInHand")]
        Task<HttpResponseMessage> GetMoneyInHand(string company,int branchId,  CancellationToken cancellationToken);

        [Get("/api/{company}/{branchId}/Dashboard/ProfitAndLoss/{id}")]
        Task<HttpResponseMessage> GetProfitAndLoss(string company, int branchId, int id, CancellationToken cancellationToken);

        [Get("/api/{company}/{branchId}/Dashboard/Expenses/{id}")]
        Task<HttpResponseMessage> GetExpenses(string company, int branchId, int id, CancellationToken cancellationToken);

    }
}
