using Refit;
using Newtonsoft.Json;
using LorroTix.Dto;
using LorroTix.Models;
using System.Threading;
using System.Net.Http;
using System.Threading.Tasks;
using LorroTix.Enumerations;

namespace LorroTix.Api.Interface
{
    /// <summary>
    /// Definitions of all methods will give rest service client code async method
    /// </summary>
    public interface IDashboardEndPoint
    {
        /// <summary>
        /// branchId is marked [Query] and appears in no template, so Refit appends it to the query
        /// string under the key branchId.
        /// </summary>
        [Get("/Dashboard/GetSaleInvoiceKpi")]
        Task<HttpResponseMessage> GetSaleInvoiceKpi([Header("Company")] string company,[Query]int branchId, CancellationToken cancellationToken);

        [Get("/Dashboard/GetRevenueAndExpense?id={id}")]
        Task<HttpResponseMessage> GetRevenueAndExpense([Header("Company")] string company, [Query]int branchId, int id, CancellationToken cancellationToken);

        [Get("/Dashboard/GetIncome?id={id}")]
        Task<HttpResponseMessage> GetIncome([Header("Company")] string company, [Query]int branchId, int id, CancellationToken cancellationToken);

        [Get("/Dashboard/GetTopProducts?id={id}")]
        Task<HttpResponseMessage> GetTopProducts([Header("Company")] string company, [Query]int branchId, int id, CancellationToken cancellationToken);

        /// <summary>
        /// agingType fills the AgingType placeholder as text through Refit's URL formatter, so
        /// renaming an AgingType member changes the request.
        /// </summary>
        [Get("/Dashboard/GetAgedARColumnConfig?AgingType={agingType}")]
        Task<HttpResponseMessage> GetAgedARColumnConfig([Header("Company")] string company,[Query]int branchId, AgingType agingType, CancellationToken cancellationToken);

        /// <summary>
        /// Here branchId fills the BranchId placeholder instead of being a [Query] parameter. Both
        /// forms end up in the query string, but the key casing differs.
        /// </summary>
        [Get("/Dashboard/GetAccountReceivableAging?BranchId={branchId}")]
        Task<HttpResponseMessage> GetAccountReceivableAging([Header("Company")] string company,int branchId, CancellationToken cancellationToken);

        [Get("/Dashboard/GetTopCustomers?id={id}")]
        Task<HttpResponseMessage> GetTopCustomers([Header("Company")] string company, [Query]int branchId, int id, CancellationToken cancellationToken);

        [Get("/Dashboard/GetMoneyInHand?BranchId={branchId}")]
        Task<HttpResponseMessage> GetMoneyInHand([Header("Company")] string company,int branchId,  CancellationToken cancellationToken);

        [Get("/Dashboard/GetProfitAndLoss?id={id}")]
        Task<HttpResponseMessage> GetProfitAndLoss([Header("Company")] string company, [Query]int branchId, int id, CancellationToken cancellationToken);

        [Get("/Dashboard/GetExpenses?id={id}")]
        Task<HttpResponseMessage> GetExpenses([Header("Company")] string company, [Query]int branchId, int id, CancellationToken cancellationToken);

    }
}
