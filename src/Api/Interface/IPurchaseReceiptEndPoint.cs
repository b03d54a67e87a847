/*
 * Declares a Refit client for purchase receipts. Refit builds the implementation. It fills each
 * {placeholder} in a route from the parameter of the same name, serializes the [Body] argument and
 * passes the CancellationToken to the HTTP send. Every route is scoped by a company string and a
 * branch id in the path. Every call returns the raw HttpResponseMessage, so callers must check the
 * status code and deserialize the content themselves.
 */
using LorroTix.Models;
using System;
using System.Threading.Tasks;
using Refit;
using System.Net.Http;
using System.Threading;

namespace LorroTix.Api.Interface
{
    public interface IPurchaseReceiptEndPoint
    {
        /// <summary>
        /// Refit binds page, size, sort column, ascending flag and filter into the query template
        /// by name, not by position. So the signature's argument order is free, and sorting becomes
        /// ascending=true or ascending=false.
        /// </summary>
        [Get("/api/{company}/{branchId}/PurchaseReceipts?page={page}&size={pageSize}&orderBy={orderBy}&ascending={sorting}&filter={filter}")]
        Task<HttpResponseMessage> GetPurchaseReceiptPaginated(int page, int pageSize, string orderBy, bool sorting, string company, int branchId, string filter, CancellationToken cancellationToken);

        [Post("/api/{company}/{branchId}/PurchaseReceipts")]
        Task<HttpResponseMessage> AddPurchaseReceipt([Body] PurchaseReceipt request, string company, int branchId, CancellationToken cancellationToken);

        /// <summary>
        /// QueryUriFormat(UriFormat.Unescaped) sets how Refit renders the query part of the URI.
        /// This route builds no query string of its own, so the id in the path alone picks the
        /// receipt.
        /// </summary>
        [Delete("/api/{company}/{branchId}/PurchaseReceipts/{id}")]
        [QueryUriFormat(UriFormat.Unescaped)]
        Task<HttpResponseMessage> DeletePurchaseReceipt(string company, int branchId, int id, CancellationToken cancellationToken);

        /// <summary>
        /// Takes no id or body, so the answer depends only on the company and branch in the path.
        /// </summary>
        [Get("/api/{company}/{branchId}/PurchaseReceipts/GetProposedNumber")]
        [QueryUriFormat(UriFormat.Unescaped)]
        Task<HttpResponseMessage> GetProposedNumber(string company, int branchId, CancellationToken cancellationToken);

        [Get("/api/{company}/{branchId}/PurchaseReceipts/GetSeries")]
        [QueryUriFormat(UriFormat.Unescaped)]
        Task<HttpResponseMessage> GetSeries(string company, int branchId, CancellationToken cancellationToken);

        [Get("/api/{company}/{branchId}/PurchaseReceipts/{id}")]
        [QueryUriFormat(UriFormat.Unescaped)]
        Task<HttpResponseMessage> GetPurchaseReceiptById(string company, int branchId,int id, CancellationToken cancellationToken);
        
        /// <summary>
        /// The full receipt goes in the body and its id goes separately in the path. These are
        /// independent arguments, so the caller must pass the id of the receipt being updated.
        /// </summary>
        [Put("/api/{company}/{branchId}/PurchaseReceipts/{id}")]
        [QueryUriFormat(UriFormat.Unescaped)]
        Task<HttpResponseMessage> EditPurchaseReceipt([Body] PurchaseReceipt request, int id, string company, int branchId, CancellationToken cancellationToken);

        [Post("/api/{company}/{branchId}/PurchaseReceipts/SaveAndApprove")]
        Task<HttpResponseMessage> AddAndApprovePurchaseReceipt([Body] PurchaseReceipt request, string company, int branchId, CancellationToken cancellationToken);

        [Put("/api/{company}/{branchId}/PurchaseReceipts/{id}/UpdateAndApprove")]
        [QueryUriFormat(UriFormat.Unescaped)]
        Task<HttpResponseMessage> UpdateAndApprovePurchaseReceipt([Body] PurchaseReceipt request, int id, string company, int branchId, CancellationToken cancellationToken);

        /// <summary>
        /// Unlike the edit and update-and-approve calls, this PUT route has no {id} segment, so the
        /// receipt travels only as the body.
        /// </summary>
        [Put("/api/{company}/{branchId}/PurchaseReceipts/Revise")]
        Task<HttpResponseMessage> RevisePurchaseReceipt([Body] PurchaseReceipt request, string company, int branchId, CancellationToken cancellationToken);

        [Patch("/api/{company}/{branchId}/PurchaseReceipts/{id}/MarkAsPending")]
        [QueryUriFormat(UriFormat.Unescaped)]
        Task<HttpResponseMessage> MarkAsPendingPurchaseReceipt(string company, int branchId, int id, CancellationToken cancellationToken);
        
        [Patch("/api/{company}/{branchId}/PurchaseReceipts/{id}/MarkAsApproved")]
        [QueryUriFormat(UriFormat.Unescaped)]
        Task<HttpResponseMessage> MarkAsApprovedPurchaseReceipt(string company, int branchId, int id, CancellationToken cancellationToken);

        [Patch("/api/{company}/{branchId}/PurchaseReceipts/{id}/MarkAsSent")]
        [QueryUriFormat(UriFormat.Unescaped)]
        Task<HttpResponseMessage> MarkAsSentPurchaseReceipt(string company, int branchId, int id, CancellationToken cancellationToken);

        /// <summary>
        /// A POST with no body: only the company, branch and receipt id in the path are sent.
        /// </summary>
        [Post("/api/{company}/{branchId}/PurchaseReceipts/{id}/PurchaseInvoice")]
        [QueryUriFormat(UriFormat.Unescaped)]
        Task<HttpResponseMessage> CreatePurchaseInvoiceFromInvoice(string company, int branchId, int id, CancellationToken cancellationToken);

        [Patch("/api/{company}/{branchId}/PurchaseReceipts/{id}/MarkAsVoid")]
        [QueryUriFormat(UriFormat.Unescaped)]
        Task<HttpResponseMessage> MarkAsVoidPurchaseReceipt(string company, int branchId, int id, CancellationToken cancellationToken);

        /// <summary>
        /// The PDF comes back as the response content, and nothing here decodes it. The caller
        /// reads the bytes or stream from the HttpResponseMessage.
        /// </summary>
        [Get("/api/{company}/{branchId}/PurchaseReceipts/{id}/Pdf")]
        [QueryUriFormat(UriFormat.Unescaped)]
        Task<HttpResponseMessage> GetPurchaseReceiptPdf(string company, int branchId, int id, CancellationToken cancellationToken);

    }
}
