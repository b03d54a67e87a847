/*
 * Refit contract for vendor refunds under a company and branch, mirroring the vendor payment
 * contract route for route with a VendorRefund body. Records can be saved plainly through Add or
 * Edit, or saved and approved in one call through SaveAndApprove or UpdateAndApprove. The status
 * changes to pending, approved and void are bodiless PATCH calls keyed by the route id. Every call
 * returns the raw HttpResponseMessage, so status handling and parsing stay with the caller.
 */
using LorroTix.Models;
using Refit;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace LorroTix.Api.Interface
{
    public interface IVendorRefundEndPoint
    {
        /// <summary>
        /// pageSize goes out as the size query key and sorting as ascending, and company and
        /// branchId form the path prefix.
        /// </summary>
        [Get("/api/{company}/{branchId}/VendorRefunds?page={page}&size={pageSize}&orderBy={orderBy}&ascending={sorting}&filter={filter}")]
        Task<HttpResponseMessage> GetVendorRefundPaginated([AliasAs("page")] int page, [AliasAs("pageSize")] int pageSize, [AliasAs("orderBy")] string orderBy, [AliasAs("sorting")] bool sorting, [AliasAs("company")] string company, [AliasAs("branchId")] int branchId, [AliasAs("filter")] string filter, CancellationToken cancellationToken);

        [Post("/api/{company}/{branchId}/VendorRefunds")]
        Task<HttpResponseMessage> AddVendorRefund([Body] VendorRefund request, [AliasAs("company")] string company, [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);

        [Put("/api/{company}/{branchId}/VendorRefunds/{id}")]
        Task<HttpResponseMessage> EditVendorRefund([Body] VendorRefund request,[AliasAs("id")] int id, [AliasAs("company")] string company, [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);

        /// <summary>
        /// Posts the same VendorRefund body as AddVendorRefund but to the SaveAndApprove route, and
        /// carries no out-of-stock flag.
        /// </summary>
        [Post("/api/{company}/{branchId}/VendorRefunds/SaveAndApprove")]
        Task<HttpResponseMessage> AddAndApproveVendorRefund([Body] VendorRefund request, [AliasAs("company")] string company, [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);

        [Put("/api/{company}/{branchId}/VendorRefunds/{id}/UpdateAndApprove")]
        Task<HttpResponseMessage> UpdateAndApproveVendorRefund([Body] VendorRefund request,[AliasAs("id")] int id, [AliasAs("company")] string company, [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);

        /// <summary>
        /// Revise carries no {id} in its route, so only the body can identify which refund is
        /// revised.
        /// </summary>
        [Put("/api/{company}/{branchId}/VendorRefunds/Revise")]
        Task<HttpResponseMessage> ReviseVendorRefund([Body] VendorRefund request, [AliasAs("company")] string company, [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);

        /// <summary>
        /// These PATCH calls carry no body, and the route's company, branch and id are all the
        /// server receives.
        /// </summary>
        [Patch("/api/{company}/{branchId}/VendorRefunds/{id}/MarkAsPending")]
        Task<HttpResponseMessage> MarkAsPendingVendorRefund([AliasAs("company")] string company, [AliasAs("branchId")] int branchId, [AliasAs("id")] int id,CancellationToken cancellationToken);

        [Patch("/api/{company}/{branchId}/VendorRefunds/{id}/MarkAsApproved")]
        Task<HttpResponseMessage> MarkAsApprovedVendorRefund([AliasAs("company")] string company, [AliasAs("branchId")] int branchId, [AliasAs("id")] int id,CancellationToken cancellationToken);

        [Patch("/api/{company}/{branchId}/VendorRefunds/{id}/MarkAsVoid")]
        Task<HttpResponseMessage> MarkAsVoidVendorRefund([AliasAs("company")] string company, [AliasAs("branchId")] int branchId, [AliasAs("id")] int id,CancellationToken cancellationToken);

        /// <summary>
        /// Takes only company and branch, with no body or query string, as does GetSeries below.
        /// </summary>
        [Get("/api/{company}/{branchId}/VendorRefunds/GetProposedNumber")]
        Task<HttpResponseMessage> GetProposedNumber([AliasAs("company")] string company, [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);

        [Get("/api/{company}/{branchId}/VendorRefunds/GetSeries")]
        Task<HttpResponseMessage> GetSeries([AliasAs("company")] string company, [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);

        [Get("/api/{company}/{branchId}/VendorRefunds/{id}")]
        Task<HttpResponseMessage> GetVendorRefund([AliasAs("company")] string company, [AliasAs("branchId")] int branchId, [AliasAs("id")] int id, CancellationToken cancellationToken);

        /// <summary>
        /// Sends the id in the path only, and the caller must inspect the returned status itself.
        /// </summary>
        [Delete("/api/{company}/{branchId}/VendorRefunds/{id}")]
        Task<HttpResponseMessage> DeleteVendorRefund([AliasAs("company")] string company, [AliasAs("branchId")] int branchId, [AliasAs("id")]int id,CancellationToken cancellationToken);
    }
}
