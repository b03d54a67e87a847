/*
 * Declares the Refit contract for customer refunds, with the same route shapes as the payment
 * endpoint under CustomerRefunds. Each route is scoped by company and branch, and records are
 * listed, created, edited, revised, moved through pending, approved and void states, and deleted.
 * Route placeholders bind to parameters by name. Responses come back as raw HttpResponseMessage
 * for the caller to inspect.
 */
using Refit;
using LorroTix.Models;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace LorroTix.Api.Interface
{
    public interface ICustomerRefundEndPoint
    {
        /// <summary>
        /// The query sends pageSize as size and sorting as ascending. For example, (1, 10, "Date",
        /// true, "c1", 5, "y") requests
        /// /api/c1/5/CustomerRefunds?page=1&amp;size=10&amp;orderBy=Date&amp;ascending=true&amp;filter=y.
        /// </summary>
        [Get("/api/{company}/{branchId}/CustomerRefunds?page={page}&size={pageSize}&orderBy={orderBy}&ascending={sorting}&filter={filter}")]
        Task<HttpResponseMessage> GetCustomerRefundPaginated(int page, int pageSize, string orderBy, bool sorting, string company, int branchId,
            string filter, CancellationToken cancellationToken = default);

        [Post("/api/{company}/{branchId}/CustomerRefunds")]
        Task<HttpResponseMessage> AddCustomerRefund([Body] CustomerRefund request, string company, int branchId, CancellationToken cancellationToken = default);

        [Post("/api/{company}/{branchId}/CustomerRefunds/SaveAndApprove")]
        Task<HttpResponseMessage> AddAndApproveCustomerRefund([Body] CustomerRefund request, string company, int branchId, CancellationToken cancellationToken = default);

        /// <summary>
        /// In the edit and update-and-approve methods, id precedes company and branchId. This
        /// matters only to positional callers, because Refit fills {id} by name.
        /// </summary>
        [Put("/api/{company}/{branchId}/CustomerRefunds/{id}")]
        Task<HttpResponseMessage> EditCustomerRefund([Body] CustomerRefund request, int id, string company, int branchId, CancellationToken cancellationToken = default);

        [Put("/api/{company}/{branchId}/CustomerRefunds/{id}/UpdateAndApprove")]
        Task<HttpResponseMessage> UpdateAndApproveCustomerRefund([Body] CustomerRefund request, int id, string company, int branchId, CancellationToken cancellationToken = default);

        /// <summary>
        /// Revise has no {id} in its route, so only the body is sent with the company and branch.
        /// </summary>
        [Put("/api/{company}/{branchId}/CustomerRefunds/Revise")]
        Task<HttpResponseMessage> ReviseCustomerRefund([Body] CustomerRefund request, string company, int branchId, CancellationToken cancellationToken = default);

        [Patch("/api/{company}/{branchId}/CustomerRefunds/{id}/MarkAsPending")]
        Task<HttpResponseMessage> MarkAsPendingCustomerRefund(string company, int branchId, int id, CancellationToken cancellationToken = default);

        [Patch("/api/{company}/{branchId}/CustomerRefunds/{id}/MarkAsApproved")]
        Task<HttpResponseMessage> MarkAsApprovedCustomerRefund(string company, int branchId, int id, CancellationToken cancellationToken = default);

        [Patch("/api/{company}/{branchId}/CustomerRefunds/{id}/MarkAsVoid")]
        Task<HttpResponseMessage> MarkAsVoidCustomerRefund(string company, int branchId, int id, CancellationToken cancellationToken = default);

        [Get("/api/{company}/{branchId}/CustomerRefunds/GetProposedNumber")]
        Task<HttpResponseMessage> GetProposedNumber(string company, int branchId, CancellationToken cancellationToken = default);

        [Get("/api/{company}/{branchId}/CustomerRefunds/GetSeries")]
        Task<HttpResponseMessage> GetSeries(string company, int branchId, CancellationToken cancellationToken = default);

        /// <summary>
        /// Refit recognises the CancellationToken parameter and passes it to the HTTP call instead
        /// of placing it in the URL. At its default value, the request cannot be cancelled through
        /// it.
        /// </summary>
        [Get("/api/{company}/{branchId}/CustomerRefunds/{id}")]
        Task<HttpResponseMessage> GetCustomerRefund(string company, int branchId ,int id, CancellationToken cancellationToken = default);

        [Delete("/api/{company}/{branchId}/CustomerRefunds/{id}")]
        Task<HttpResponseMessage> DeleteCustomerRefund(string company, int branchId, int id, CancellationToken cancellationToken = default);
    }
}
