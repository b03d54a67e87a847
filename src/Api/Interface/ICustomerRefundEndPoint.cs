using Refit;
using LorroTix.Models;
using System.Diagnostics.CodeAnalysis;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace LorroTix.Api.Interface
{
    /// <summary>
    /// Refit supplies the implementation, so there is no code here to measure for coverage.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public interface ICustomerRefundEndPoint
    {
        /// <summary>
        /// All segments, filter included, must be supplied. Values are bound by name and escaped,
        /// so a filter containing '/' cannot split the path.
        /// </summary>
        [Get("/v1/SplendidCashManagement/Company/{company}/Branch/{branchId}/CustomerRefund/GetCustomerRefundPaginated/{page}/{pageSize}/{orderBy}/{sorting}/{filter}")]
        Task<HttpResponseMessage> GetCustomerRefundPaginated(int page, int pageSize, string orderBy, bool sorting, string company, int branchId,
            string filter, CancellationToken cancellationToken = default);

        /// <summary>
        /// request has no route placeholder, so it is not sent as a path segment. The raw
        /// HttpResponseMessage comes back even on failure, so callers check the status.
        /// </summary>
        [Post("/v1/SplendidCashManagement/Company/{company}/Branch/{branchId}/CustomerRefund/AddCustomerRefund")]
        Task<HttpResponseMessage> AddCustomerRefund(CustomerRefund request, string company, int branchId, CancellationToken cancellationToken = default);

        /// <summary>
        /// This adds and approves in one request, so the refund never sits in Pending between them.
        /// </summary>
        [Post("/v1/SplendidCashManagement/Company/{company}/Branch/{branchId}/CustomerRefund/AddAndApproveCustomerRefund")]
        Task<HttpResponseMessage> AddAndApproveCustomerRefund(CustomerRefund request, string company, int branchId, CancellationToken cancellationToken = default);

        /// <summary>
        /// id comes before company here, the reverse of the route order. This is harmless because
        /// Refit matches placeholders by name.
        /// </summary>
        [Put("/v1/SplendidCashManagement/Company/{company}/Branch/{branchId}/CustomerRefund/EditCustomerRefund/{id}")]
        Task<HttpResponseMessage> EditCustomerRefund(CustomerRefund request, int id, string company, int branchId, CancellationToken cancellationToken = default);

        [Put("/v1/SplendidCashManagement/Company/{company}/Branch/{branchId}/CustomerRefund/UpdateAndApproveCustomerRefund/{id}")]
        Task<HttpResponseMessage> UpdateAndApproveCustomerRefund(CustomerRefund request, int id, string company, int branchId, CancellationToken cancellationToken = default);

        /// <summary>
        /// The route has no id. This differs from Edit, which puts the id in the URL.
        /// </summary>
        [Post("/v1/SplendidCashManagement/Company/{company}/Branch/{branchId}/CustomerRefund/ReviseCustomerRefund")]
        Task<HttpResponseMessage> ReviseCustomerRefund(CustomerRefund request, string company, int branchId, CancellationToken cancellationToken = default);

        /// <summary>
        /// The state changes send no body. Only company, branchId and id pick the refund.
        /// </summary>
        [Put("/v1/SplendidCashManagement/Company/{company}/Branch/{branchId}/CustomerRefund/MarkAsPendingCustomerRefund/{id}")]
        Task<HttpResponseMessage> MarkAsPendingCustomerRefund(string company, int branchId, int id, CancellationToken cancellationToken = default);

        [Put("/v1/SplendidCashManagement/Company/{company}/Branch/{branchId}/CustomerRefund/MarkAsApprovedCustomerRefund/{id}")]
        Task<HttpResponseMessage> MarkAsApprovedCustomerRefund(string company, int branchId, int id, CancellationToken cancellationToken = default);

        [Put("/v1/SplendidCashManagement/Company/{company}/Branch/{branchId}/CustomerRefund/MarkAsVoidCustomerRefund/{id}")]
        Task<HttpResponseMessage> MarkAsVoidCustomerRefund(string company, int branchId, int id, CancellationToken cancellationToken = default);

        [Get("/v1/SplendidCashManagement/Company/{company}/Branch/{branchId}/CustomerRefund/GetProposedNumber")]
        Task<HttpResponseMessage> GetProposedNumber(string company, int branchId, CancellationToken cancellationToken = default);

        [Get("/v1/SplendidCashManagement/Company/{company}/Branch/{branchId}/CustomerRefund/Series")]
        Task<HttpResponseMessage> GetSeries(string company, int branchId, CancellationToken cancellationToken = default);

        /// <summary>
        /// id is last here but sits at the end of the route as well. The order does not matter,
        /// since binding is by name.
        /// </summary>
        [Get("/v1/SplendidCashManagement/Company/{company}/Branch/{branchId}/CustomerRefund/GetCustomerRefund/{id}")]
        Task<HttpResponseMessage> GetCustomerRefund(string company, int branchId ,int id, CancellationToken cancellationToken = default);

        [Delete("/v1/SplendidCashManagement/Company/{company}/Branch/{branchId}/CustomerRefund/DeleteCustomerRefund/{id}")]
        Task<HttpResponseMessage> DeleteCustomerRefund(string company, int branchId, int id, CancellationToken cancellationToken = default);
    }
}
