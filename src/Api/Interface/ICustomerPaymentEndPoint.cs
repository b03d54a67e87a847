using Refit;
using LorroTix.Models;
using System.Diagnostics.CodeAnalysis;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using static LorroTix.Api.CustomerPaymentEndPoint;

namespace LorroTix.Api.Interface
{
    /// <summary>
    /// Refit supplies the implementation of this interface, so there is no code here to measure for
    /// coverage.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public interface ICustomerPaymentEndPoint
    {
        /// <summary>
        /// Every placeholder is a required path segment, filter included. Refit binds them by name,
        /// not position, and escapes each value, so a filter containing '/' still stays one
        /// segment.
        /// </summary>
        [Get("/v1/SplendidCashManagement/Company/{company}/Branch/{branchId}/CustomerPayment/GetCustomerPaymentPaginated/{page}/{pageSize}/{orderBy}/{sorting}/{filter}")]
        Task<HttpResponseMessage> GetCustomerPaymentPaginated(int page, int pageSize, string orderBy, bool sorting, string company, int branchId,
            string filter, CancellationToken cancellationToken = default);

        /// <summary>
        /// The route has no slot for request, so it is not sent as a path segment. Every method
        /// returns the raw HttpResponseMessage, and callers must check its status code themselves.
        /// </summary>
        [Post("/v1/SplendidCashManagement/Company/{company}/Branch/{branchId}/CustomerPayment/AddCustomerPayment")]
        Task<HttpResponseMessage> AddCustomerPayment(CustomerPayment request, string company, int branchId, CancellationToken cancellationToken = default);

        /// <summary>
        /// This creates and approves in one call, so no Pending step happens between the two.
        /// </summary>
        [Post("/v1/SplendidCashManagement/Company/{company}/Branch/{branchId}/CustomerPayment/AddAndApproveCustomerPayment")]
        Task<HttpResponseMessage> AddAndApproveCustomerPayment(CustomerPayment request, string company, int branchId, CancellationToken cancellationToken = default);

        /// <summary>
        /// Here id comes before company in the method, the reverse of the route order. This works
        /// because binding is by name, so the parameters can be reordered safely.
        /// </summary>
        [Put("/v1/SplendidCashManagement/Company/{company}/Branch/{branchId}/CustomerPayment/EditCustomerPayment/{id}")]
        Task<HttpResponseMessage> EditCustomerPayment(CustomerPayment request, int id, string company, int branchId, CancellationToken cancellationToken = default);

        [Put("/v1/SplendidCashManagement/Company/{company}/Branch/{branchId}/CustomerPayment/UpdateAndApproveCustomerPayment/{id}")]
        Task<HttpResponseMessage> UpdateAndApproveCustomerPayment(CustomerPayment request, int id, string company, int branchId, CancellationToken cancellationToken = default);

        /// <summary>
        /// Unlike Edit, the route carries no id, so nothing in the URL says which payment is
        /// revised.
        /// </summary>
        [Post("/v1/SplendidCashManagement/Company/{company}/Branch/{branchId}/CustomerPayment/ReviseCustomerPayment")]
        Task<HttpResponseMessage> ReviseCustomerPayment(CustomerPayment request, string company, int branchId, CancellationToken cancellationToken = default);

        /// <summary>
        /// The three state changes send no body and differ only in the route segment. Only company,
        /// branchId and id identify the target.
        /// </summary>
        [Put("/v1/SplendidCashManagement/Company/{company}/Branch/{branchId}/CustomerPayment/MarkAsPendingCustomerPayment/{id}")]
        Task<HttpResponseMessage> MarkAsPendingCustomerPayment(string company, int branchId, int id, CancellationToken cancellationToken = default);

        [Put("/v1/SplendidCashManagement/Company/{company}/Branch/{branchId}/CustomerPayment/MarkAsApprovedCustomerPayment/{id}")]
        Task<HttpResponseMessage> MarkAsApprovedCustomerPayment(string company, int branchId, int id, CancellationToken cancellationToken = default);

        [Put("/v1/SplendidCashManagement/Company/{company}/Branch/{branchId}/CustomerPayment/MarkAsVoidCustomerPayment/{id}")]
        Task<HttpResponseMessage> MarkAsVoidCustomerPayment(string company, int branchId, int id, CancellationToken cancellationToken = default);

        /// <summary>
        /// This gives the number a new payment would take. Creating one afterward does not reserve
        /// it.
        /// </summary>
        [Get("/v1/SplendidCashManagement/Company/{company}/Branch/{branchId}/CustomerPayment/GetProposedNumber")]
        Task<HttpResponseMessage> GetProposedNumber(string company, int branchId, CancellationToken cancellationToken = default);

        [Get("/v1/SplendidCashManagement/Company/{company}/Branch/{branchId}/CustomerPayment/Series")]
        Task<HttpResponseMessage> GetSeries(string company, int branchId, CancellationToken cancellationToken = default);

        [Get("/v1/SplendidCashManagement/Company/{company}/Branch/{branchId}/CustomerPayment/GetCustomerPayment/{id}")]
        Task<HttpResponseMessage> GetCustomerPayment(string company, int branchId, int id, CancellationToken cancellationToken = default);

        [Delete("/v1/SplendidCashManagement/Company/{company}/Branch/{branchId}/CustomerPayment/DeleteCustomerPayment/{id}")]
        Task<HttpResponseMessage> DeleteCustomerPayment(string company, int branchId, int id, CancellationToken cancellationToken = default);
    }
}
