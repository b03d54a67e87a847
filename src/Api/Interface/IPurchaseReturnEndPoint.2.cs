using Refit;
using LorroTix.Models;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace LorroTix.Api.Interface
{
    /// <summary>
    /// Returns take only allowOutOfStock, never allowCreditLimit, on save-and-approve,
    /// update-and-approve, revise and approve. Responses are raw, so check the status before
    /// reading.
    /// </summary>
    public interface IPurchaseReturnEndPoint
    {
        /// <summary>
        /// pageSize is sent as "size" and sorting as "ascending". The aliases must stay in step
        /// with the template placeholders.
        /// </summary>
        [Get("/api/{company}/{branchId}/PurchaseReturns?page={page}&size={pageSize}&orderBy={orderBy}&ascending={sorting}&filter={filter}")]
        Task<HttpResponseMessage> GetPurchaseReturnPaginated([AliasAs("page")] int page,
            [AliasAs("pageSize")] int pageSize, [AliasAs("orderBy")] string orderBy, [AliasAs("sorting")] bool sorting, [AliasAs("company")] string company,
            [AliasAs("branchId")] int branchId, [AliasAs("filter")] string filter, CancellationToken cancellationToken);

        [Post("/api/{company}/{branchId}/PurchaseReturns")]
        Task<HttpResponseMessage> AddPurchaseReturn([Body] PurchaseReturn request, [AliasAs("company")] string company,
            [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);

        [Delete("/api/{company}/{branchId}/PurchaseReturns/{id}")]
        Task<HttpResponseMessage> DeletePurchaseReturn([AliasAs("company")] string company,
            [AliasAs("branchId")] int branchId, [AliasAs("id")] int id, CancellationToken cancellationToken);

        [Get("/api/{company}/{branchId}/PurchaseReturns/GetProposedNumber")]
        Task<HttpResponseMessage> GetProposedNumber([AliasAs("company")] string company,
            [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);

        [Get("/api/{company}/{branchId}/PurchaseReturns/GetSeries")]
        Task<HttpResponseMessage> GetSeries([AliasAs("company")] string company,
            [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);

        [Get("/api/{company}/{branchId}/PurchaseReturns/{id}")]
        Task<HttpResponseMessage> GetPurchaseReturnById([AliasAs("company")] string company,
            [AliasAs("branchId")] int branchId, [AliasAs("id")] int id, CancellationToken cancellationToken);

        [Put("/api/{company}/{branchId}/PurchaseReturns/{id}")]
        Task<HttpResponseMessage> EditPurchaseReturn([Body] PurchaseReturn request, [AliasAs("id")] int id, [AliasAs("company")] string company,
            [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);

        /// <summary>
        /// allowOutOfStock has no placeholder or Body attribute, so Refit sends it as a query
        /// parameter of that name.
        /// </summary>
        [Post("/api/{company}/{branchId}/PurchaseReturns/SaveAndApprove")]
        Task<HttpResponseMessage> AddAndApprovePurchaseReturn([Body] PurchaseReturn request, bool allowOutOfStock, [AliasAs("company")] string company,
            [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);

        [Put("/api/{company}/{branchId}/PurchaseReturns/{id}/UpdateAndApprove")]
        Task<HttpResponseMessage> UpdateAndApprovePurchaseReturn([Body] PurchaseReturn request, [AliasAs("id")] int id, bool allowOutOfStock, [AliasAs("company")] string company,
            [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);

        /// <summary>
        /// There is no id segment, so the return to revise is identified by the body.
        /// </summary>
        [Put("/api/{company}/{branchId}/PurchaseReturns/Revise")]
        Task<HttpResponseMessage> RevisePurchaseReturn([Body] PurchaseReturn request, bool allowOutOfStock, [AliasAs("company")] string company,
            [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);

        [Patch("/api/{company}/{branchId}/PurchaseReturns/{id}/MarkAsPending")]
        Task<HttpResponseMessage> MarkAsPendingPurchaseReturn([AliasAs("company")] string company,
            [AliasAs("branchId")] int branchId, [AliasAs("id")] int id, CancellationToken cancellationToken);

        /// <summary>
        /// The override flag is a query parameter on a PATCH that otherwise sends no body.
        /// </summary>
        [Patch("/api/{company}/{branchId}/PurchaseReturns/{id}/MarkAsApproved")]
        Task<HttpResponseMessage> MarkAsApprovedPurchaseReturn([AliasAs("company")] string company,
            [AliasAs("branchId")] int branchId, [AliasAs("id")] int id, bool allowOutOfStock, CancellationToken cancellationToken);

        [Patch("/api/{company}/{branchId}/PurchaseReturns/{id}/MarkAsSent")]
        Task<HttpResponseMessage> MarkAsSentPurchaseReturn([AliasAs("company")] string company,
            [AliasAs("branchId")] int branchId, [AliasAs("id")] int id, CancellationToken cancellationToken);

        [Patch("/api/{company}/{branchId}/PurchaseReturns/{id}/MarkAsVoid")]
        Task<HttpResponseMessage> MarkAsVoidPurchaseReturn([AliasAs("company")] string company,
            [AliasAs("branchId")] int branchId, [AliasAs("id")] int id, CancellationToken cancellationToken);

        /// <summary>
        /// There are no print options in the route. The caller disposes the response carrying the
        /// file.
        /// </summary>
        [Get("/api/{company}/{branchId}/PurchaseReturns/{id}/Pdf")]
        Task<HttpResponseMessage> GetPurchaseReturnPdf([AliasAs("company")] string company,
            [AliasAs("branchId")] int branchId, [AliasAs("id")] int id, CancellationToken cancellationToken);
    }
}
