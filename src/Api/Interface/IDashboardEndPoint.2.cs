using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Refit;
using LorroTix.Enumerations;
using LorroTix.Models;

namespace LorroTix.Api.Interface
{
    /// <summary>
    /// Every route is scoped by company and branch and returns the raw response, so the caller
    /// checks the status and deserializes each figure.
    /// </summary>
    public interface IDashboardEndPoint
    {
        [Get("/api/{company}/{branchId}/Dashboard/SaleInvoiceKpi")]
        Task<HttpResponseMessage> GetSaleInvoiceKpi([AliasAs("company")] string company, [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);

        /// <summary>
        /// id is placed in the path unchanged. The client applies no range check to it.
        /// </summary>
        [Get("/api/{company}/{branchId}/Dashboard/RevenueAndExpense/{id}")]
        Task<HttpResponseMessage> GetRevenueAndExpense([AliasAs("company")] string company, [AliasAs("branchId")] int branchId, [AliasAs("id")] int id, CancellationToken cancellationToken);

        [Get("/api/{company}/{branchId}/Dashboard/Income/{id}")]
        Task<HttpResponseMessage> GetIncome([AliasAs("company")] string company, [AliasAs("branchId")] int branchId, [AliasAs("id")] int id, CancellationToken cancellationToken);

        [Get("/api/{company}/{branchId}/Dashboard/TopProducts/{id}")]
        Task<HttpResponseMessage> GetTopProducts([AliasAs("company")] string company, [AliasAs("branchId")] int branchId, [AliasAs("id")] int id, CancellationToken cancellationToken);

        /// <summary>
        /// This route sits under Reports, not Dashboard. Refit's URL parameter formatter turns the
        /// AgingType value into text in the path, so renaming an enum member changes the URL.
        /// </summary>
        [Get("/api/{company}/{branchId}/Reports/AgedARColumnConfig/{agingType}")]
        Task<HttpResponseMessage> GetAgedARColumnConfig([AliasAs("company")] string company, [AliasAs("branchId")] int branchId, [AliasAs("agingType")] AgingType agingType, CancellationToken cancellationToken);

        /// <summary>
        /// Unlike most dashboard routes here, this one takes no id.
        /// </summary>
        [Get("/api/{company}/{branchId}/Dashboard/AccountReceivableAging")]
        Task<HttpResponseMessage> GetAccountReceivableAging([AliasAs("company")] string company, [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);

        [Get("/api/{company}/{branchId}/Dashboard/TopCustomers/{id}")]
        Task<HttpResponseMessage> GetTopCustomers([AliasAs("company")] string company, [AliasAs("branchId")] int branchId, [AliasAs("id")] int id, CancellationToken cancellationToken);

        [Get("/api/{company}/{branchId}/Dashboard/MoneyInHand")]
        Task<HttpResponseMessage> GetMoneyInHand([AliasAs("company")] string company, [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);

        [Get("/api/{company}/{branchId}/Dashboard/ProfitAndLoss/{id}")]
        Task<HttpResponseMessage> GetProfitAndLoss([AliasAs("company")] string company, [AliasAs("branchId")] int branchId, [AliasAs("id")] int id, CancellationToken cancellationToken);

        [Get("/api/{company}/{branchId}/Dashboard/Expenses/{id}")]
        Task<HttpResponseMessage> GetExpenses([AliasAs("company")] string company, [AliasAs("branchId")] int branchId, [AliasAs("id")] int id, CancellationToken cancellationToken);
    }
}
