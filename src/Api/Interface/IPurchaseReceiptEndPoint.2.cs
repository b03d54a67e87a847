using Refit;
using LorroTix.Models;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace LorroTix.Api.Interface
{
    /// <summary>
    /// Receipts follow the invoice lifecycle (pending, approved, sent, void), but no call carries
    /// stock or credit-limit overrides. Callers get the raw response and must check its status.
    /// </summary>
    public interface IPurchaseReceiptEndPoint
    {
        /// <summary>
        /// Paging: pageSize travels as "size" and sorting as "ascending". Renaming an alias without
        /// its matching placeholder makes Refit reject the interface.
        /// </summary>
        [Get("/api/{company}/{branchId}/PurchaseReceipts?page={page}&size={pageSize}&orderBy={orderBy}&ascending={sorting}&filter={filter}")]
        Task<HttpResponseMessage> GetPurchaseReceiptPaginated([AliasAs("page")] int page,
            [AliasAs("pageSize")] int pageSize, [AliasAs("orderBy")] string orderBy, [AliasAs("sorting")] bool sorting, [AliasAs("company")] string company,
            [AliasAs("branchId")] int branchId, [AliasAs("filter")] string filter, CancellationToken cancellationToken);

        [Post("/api/{company}/{branchId}/PurchaseReceipts")]
        Task<HttpResponseMessage> AddPurchaseReceipt([Body] PurchaseReceipt request, [AliasAs("company")] string company,
            [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);

        [Delete("/api/{company}/{branchId}/PurchaseReceipts/{id}")]
        Task<HttpResponseMessage> DeletePurchaseReceipt([AliasAs("company")] string company,
            [AliasAs("branchId")] int branchId, [AliasAs("id")] int id, CancellationToken cancellationToken);

        [Get("/api/{company}/{branchId}/PurchaseReceipts/GetProposedNumber")]
        Task<HttpResponseMessage> GetProposedNumber([AliasAs("company")] string company,
            [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);

        [Get("/api/{company}/{branchId}/PurchaseReceipts/GetSeries")]
        Task<HttpResponseMessage> GetSeries([AliasAs("company")] string company,
            [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);

        [Get("/api/{company}/{branchId}/PurchaseReceipts/{id}")]
        Task<HttpResponseMessage> GetPurchaseReceiptById([AliasAs("company")] string company,
            [AliasAs("branchId")] int branchId, [AliasAs("id")] int id, CancellationToken cancellationToken);

        [Put("/api/{company}/{branchId}/PurchaseReceipts/{id}")]
        Task<HttpResponseMessage> EditPurchaseReceipt([Body] PurchaseReceipt request, [AliasAs("id")] int id, [AliasAs("company")] string company,
            [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);

        [Post("/api/{company}/{branchId}/PurchaseReceipts/SaveAndApprove")]
        Task<HttpResponseMessage> AddAndApprovePurchaseReceipt([Body] PurchaseReceipt request, [AliasAs("company")] string company,
            [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);

        [Put("/api/{company}/{branchId}/PurchaseReceipts/{id}/UpdateAndApprove")]
        Task<HttpResponseMessage> UpdateAndApprovePurchaseReceipt([Body] PurchaseReceipt request, [AliasAs("id")] int id, [AliasAs("company")] string company,
            [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);

        /// <summary>
        /// The route has no id, so the receipt being revised is identified only by what the body
        /// carries.
        /// </summary>
        [Put("/api/{company}/{branchId}/PurchaseReceipts/Revise")]
        Task<HttpResponseMessage> RevisePurchaseReceipt([Body] PurchaseReceipt request, [AliasAs("company")] string company,
            [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);

        [Patch("/api/{company}/{branchId}/PurchaseReceipts/{id}/MarkAsPending")]
        Task<HttpResponseMessage> MarkAsPendingPurchaseReceipt([AliasAs("company")] string company,
            [AliasAs("branchId")] int branchId, [AliasAs("id")] int id, CancellationToken cancellationToken);

        [Patch("/api/{company}/{branchId}/PurchaseReceipts/{id}/MarkAsApproved")]
        Task<HttpResponseMessage> MarkAsApprovedPurchaseReceipt([AliasAs("company")] string company,
            [AliasAs("branchId")] int branchId, [AliasAs("id")] int id, CancellationToken cancellationToken);

        [Patch("/api/{company}/{branchId}/PurchaseReceipts/{id}/MarkAsSent")]
        Task<HttpResponseMessage> MarkAsSentPurchaseReceipt([AliasAs("company")] string company,
            [AliasAs("branchId")] int branchId, [AliasAs("id")] int id, CancellationToken cancellationToken);

        /// <summary>
        /// POST with no body. The id in the path is a receipt id, and the invoice is built from
        /// that receipt on the server.
        /// </summary>
        [Post("/api/{company}/{branchId}/PurchaseReceipts/{id}/PurchaseInvoice")]
        Task<HttpResponseMessage> CreatePurchaseInvoiceFromInvoice(
            [AliasAs("company")] string company,
            [AliasAs("branchId")] int branchId,
            [AliasAs("id")] int id,
            CancellationToken cancellationToken);

        [Patch("/api/{company}/{branchId}/PurchaseReceipts/{id}/MarkAsVoid")]
        Task<HttpResponseMessage> MarkAsVoidPurchaseReceipt([AliasAs("company")] string company,
            [AliasAs("branchId")] int branchId, [AliasAs("id")] int id, CancellationToken cancellationToken);

        /// <summary>
        /// The request sends no layout options, unlike the invoice PDF call. The caller owns the
        /// response holding the file and must dispose it.
        /// </summary>
        [Get("/api/{company}/{branchId}/PurchaseReceipts/{id}/Pdf")]
        Task<HttpResponseMessage> GetPurchaseReceiptPdf([AliasAs("company")] string company,
            [AliasAs("branchId")] int branchId, [AliasAs("id")] int id, CancellationToken cancellationToken);
    }
}
