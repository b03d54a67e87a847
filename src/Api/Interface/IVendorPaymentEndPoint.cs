/*
 * Refit contract for vendor payments under a company and branch, covering paging, create, edit,
 * delete, lookup, number and series queries, and state changes. Saving comes in two forms that
 * post the same VendorPayment body to different routes: plain Add or Edit, and SaveAndApprove or
 * UpdateAndApprove. MarkAsPending, MarkAsApproved and MarkAsVoid are PATCH calls with no body,
 * identified only by the company, branch and id in the route. All methods return the raw response
 * for the caller to check.
 */
using LorroTix.Models;
using Refit;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace LorroTix.Api.Interface
{
    public interface IVendorPaymentEndPoint {
        /// <summary>
        /// The aliases map pageSize to the size query key and sorting to ascending, while company
        /// and branchId fill the path.
        /// </summary>
        [Get("/api/{company}/{branchId}/VendorPayments?page={page}&size={pageSize}&orderBy={orderBy}&ascending={sorting}&filter={filter}")]
        Task<HttpResponseMessage> GetVendorPaymentPaginated([AliasAs("page")] int page, [AliasAs("pageSize")] int pageSize, [AliasAs("orderBy")] string orderBy, [AliasAs("sorting")] bool sorting, [AliasAs("company")] string company, [AliasAs("branchId")]int branchId, [AliasAs("filter")]string filter, CancellationToken cancellationToken);

        [Post("/api/{company}/{branchId}/VendorPayments")]
        Task<HttpResponseMessage> AddVendorPayment([Body] VendorPayment request, [AliasAs("company")] string company, [AliasAs("branchId")]int branchId, CancellationToken cancellationToken);

        [Put("/api/{company}/{branchId}/VendorPayments/{id}")]
        Task<HttpResponseMessage> EditVendorPayment([Body] VendorPayment request, [AliasAs("id")] int id,[AliasAs("company")] string company, [AliasAs("branchId")]int branchId, CancellationToken cancellationToken);

        /// <summary>
        /// Unlike the transfer-out save-and-approve calls, neither approve route here takes an
        /// allowOutOfStock flag.
        /// </summary>
        [Post("/api/{company}/{branchId}/VendorPayments/SaveAndApprove")]
        Task<HttpResponseMessage> AddAndApproveVendorPayment([Body] VendorPayment request, [AliasAs("company")] string company, [AliasAs("branchId")]int branchId, CancellationToken cancellationToken);

        [Put("/api/{company}/{branchId}/VendorPayments/{id}/UpdateAndApprove")]
        Task<HttpResponseMessage> UpdateAndApproveVendorPayment([Body] VendorPayment request,[AliasAs("id")] int id, [AliasAs("company")] string company, [AliasAs("branchId")]int branchId, CancellationToken cancellationToken);

        /// <summary>
        /// The route has no {id}, so the payment being revised is identified only by the body.
        /// </summary>
        [Put("/api/{company}/{branchId}/VendorPayments/Revise")]
        Task<HttpResponseMessage> ReviseVendorPayment([Body] VendorPayment request, [AliasAs("company")] string company, [AliasAs("branchId")]int branchId, CancellationToken cancellationToken);

        /// <summary>
        /// Each of these three PATCH calls sends no body, so the id in the route alone selects the
        /// payment.
        /// </summary>
        [Patch("/api/{company}/{branchId}/VendorPayments/{id}/MarkAsPending")]
        Task<HttpResponseMessage> MarkAsPendingVendorPayment([AliasAs("company")] string company, [AliasAs("branchId")]int branchId, [AliasAs("id")] int id,CancellationToken cancellationToken);

        [Patch("/api/{company}/{branchId}/VendorPayments/{id}/MarkAsApproved")]
        Task<HttpResponseMessage> MarkAsApprovedVendorPayment([AliasAs("company")] string company, [AliasAs("branchId")]int branchId, [AliasAs("id")] int id,CancellationToken cancellationToken);

        [Patch("/api/{company}/{branchId}/VendorPayments/{id}/MarkAsVoid")]
        Task<HttpResponseMessage> MarkAsVoidVendorPayment([AliasAs("company")] string company, [AliasAs("branchId")]int branchId, [AliasAs("id")] int id, CancellationToken cancellationToken);

        /// <summary>
        /// GetProposedNumber and GetSeries take only company and branch and send no body or query
        /// string.
        /// </summary>
        [Get("/api/{company}/{branchId}/VendorPayments/GetProposedNumber")]
        Task<HttpResponseMessage> GetProposedNumber([AliasAs("company")] string company, [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);

        [Get("/api/{company}/{branchId}/VendorPayments/GetSeries")]
        Task<HttpResponseMessage> GetSeries([AliasAs("company")] string company, [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);

        [Get("/api/{company}/{branchId}/VendorPayments/{id}")]
        Task<HttpResponseMessage> GetVendorPayment([AliasAs("company")] string company, [AliasAs("branchId")] int branchId, [AliasAs("id")] int id, CancellationToken cancellationToken);

        /// <summary>
        /// The id travels in the path only, and the response status is returned to the caller
        /// unchecked.
        /// </summary>
        [Delete("/api/{company}/{branchId}/VendorPayments/{id}")]
        Task<HttpResponseMessage> DeleteVendorPayment([AliasAs("company")] string company, [AliasAs("branchId")] int branchId, [AliasAs("id")]int id, CancellationToken cancellationToken);

    }
}
