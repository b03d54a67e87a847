using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Refit;
using LorroTix.Models;

namespace LorroTix.Api.Interface
{
    /// <summary>
    /// Every call returns the raw response, and the caller checks its status. The MarkAs routes are
    /// PATCH requests with no body, so the path id is their only reference to the refund.
    /// </summary>
    public interface ICustomerRefundEndPoint
    {
        /// <summary>
        /// Query placeholders bind by parameter name, so sorting becomes "ascending" and pageSize
        /// becomes "size". Renaming either parameter breaks the request.
        /// </summary>
        [Get("/api/{company}/{branchId}/CustomerRefunds?page={page}&size={pageSize}&orderBy={orderBy}&ascending={sorting}&filter={filter}")]
        Task<HttpResponseMessage> GetCustomerRefundPaginated(int page, int pageSize, string orderBy, bool sorting, [AliasAs("company")] string company, [AliasAs("branchId")] int branchId, string filter, CancellationToken cancellationToken);

        [Post("/api/{company}/{branchId}/CustomerRefunds")]
        Task<HttpResponseMessage> AddCustomerRefund([Body] CustomerRefund request, [AliasAs("company")] string company, [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);

        /// <summary>
        /// id comes before company and branchId here, but last in the MarkAs, Get and Delete calls.
        /// Both id and branchId are int, so swapped arguments compile and hit the wrong refund.
        /// </summary>
        [Put("/api/{company}/{branchId}/CustomerRefunds/{id}")]
        Task<HttpResponseMessage> EditCustomerRefund([Body] CustomerRefund request, [AliasAs("id")] int id, [AliasAs("company")] string company, [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);

        /// <summary>
        /// Saves and approves in one request instead of an add followed by
        /// MarkAsApprovedCustomerRefund.
        /// </summary>
        [Post("/api/{company}/{branchId}/CustomerRefunds/SaveAndApprove")]
        Task<HttpResponseMessage> AddAndApproveCustomerRefund([Body] CustomerRefund request, [AliasAs("company")] string company, [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);

        [Put("/api/{company}/{branchId}/CustomerRefunds/{id}/UpdateAndApprove")]
        Task<HttpResponseMessage> UpdateAndApproveCustomerRefund([Body] CustomerRefund request, [AliasAs("id")] int id, [AliasAs("company")] string company, [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);

        /// <summary>
        /// No id appears in this route, so the refund being revised is identified only by the
        /// CustomerRefund body.
        /// </summary>
        [Put("/api/{company}/{branchId}/CustomerRefunds/Revise")]
        Task<HttpResponseMessage> ReviseCustomerRefund([Body] CustomerRefund request, [AliasAs("company")] string company, [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);

        [Patch("/api/{company}/{branchId}/CustomerRefunds/{id}/MarkAsPending")]
        Task<HttpResponseMessage> MarkAsPendingCustomerRefund([AliasAs("company")] string company, [AliasAs("branchId")] int branchId, [AliasAs("id")] int id, CancellationToken cancellationToken);

        [Patch("/api/{company}/{branchId}/CustomerRefunds/{id}/MarkAsApproved")]
        Task<HttpResponseMessage> MarkAsApprovedCustomerRefund([AliasAs("company")] string company, [AliasAs("branchId")] int branchId, [AliasAs("id")] int id, CancellationToken cancellationToken);

        [Patch("/api/{company}/{branchId}/CustomerRefunds/{id}/MarkAsVoid")]
        Task<HttpResponseMessage> MarkAsVoidCustomerRefund([AliasAs("company")] string company, [AliasAs("branchId")] int branchId, [AliasAs("id")] int id, CancellationToken cancellationToken);

        [Get("/api/{company}/{branchId}/CustomerRefunds/GetProposedNumber")]
        Task<HttpResponseMessage> GetProposedNumber([AliasAs("company")] string company, [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);

        [Get("/api/{company}/{branchId}/CustomerRefunds/GetSeries")]
        Task<HttpResponseMessage> GetSeries([AliasAs("company")] string company, [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);

        [Get("/api/{company}/{branchId}/CustomerRefunds/{id}")]
        Task<HttpResponseMessage> GetCustomerRefund([AliasAs("company")] string company, [AliasAs("branchId")] int branchId, [AliasAs("id")] int id, CancellationToken cancellationToken);

        [Delete("/api/{company}/{branchId}/CustomerRefunds/{id}")]
        Task<HttpResponseMessage> DeleteCustomerRefund([AliasAs("company")] string company, [AliasAs("branchId")] int branchId, [AliasAs("id")] int id, CancellationToken cancellationToken);

    }
}
