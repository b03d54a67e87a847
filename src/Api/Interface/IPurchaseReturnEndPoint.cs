/*
 * Declares a Refit client for purchase returns. It mirrors the receipt routes under
 * PurchaseReturns, with the same company and branch scoping in the path and the same raw
 * HttpResponseMessage results that callers must check and deserialize. The approve-type calls
 * differ: they take an allowOutOfStock flag.
 */
using LorroTix.Models;
using System;
using System.Threading.Tasks;
using Refit;
using System.Net.Http;
using System.Threading;

namespace LorroTix.Api.Interface
{
    public interface IPurchaseReturnEndPoint
    {
        [Get("/api/{company}/{branchId}/PurchaseReturns?page={page}&size={pageSize}&orderBy={orderBy}&ascending={sorting}&filter={filter}")]
        Task<HttpResponseMessage> GetPurchaseReturnPaginated(int page, int pageSize, string orderBy, bool sorting, string company, int branchId, string filter, CancellationToken cancellationToken);

        /// <summary>
        /// The plain save sends no allowOutOfStock flag, unlike SaveAndApprove.
        /// </summary>
        [Post("/api/{company}/{branchId}/PurchaseReturns")]
        Task<HttpResponseMessage> AddPurchaseReturn([Body] PurchaseReturn request, string company, int branchId, CancellationToken cancellationToken);

        /// <summary>
        /// Deletion needs only the id in the path. Refit recognizes the CancellationToken as a
        /// special argument and does not send it.
        /// </summary>
        [Delete("/api/{company}/{branchId}/PurchaseReturns/{id}")]
        [QueryUriFormat(UriFormat.Unescaped)]
        Task<HttpResponseMessage> DeletePurchaseReturn(string company, int branchId, int id, CancellationToken cancellationToken);

        [Get("/api/{company}/{branchId}/PurchaseReturns/GetProposedNumber")]
        [QueryUriFormat(UriFormat.Unescaped)]
        Task<HttpResponseMessage> GetProposedNumber(string company, int branchId, CancellationToken cancellationToken);

        [Get("/api/{company}/{branchId}/PurchaseReturns/GetSeries")]
        [QueryUriFormat(UriFormat.Unescaped)]
        Task<HttpResponseMessage> GetSeries(string company, int branchId, CancellationToken cancellationToken);

        [Get("/api/{company}/{branchId}/PurchaseReturns/{id}")]
        [QueryUriFormat(UriFormat.Unescaped)]
        Task<HttpResponseMessage> GetPurchaseReturnById(string company, int branchId, int id, CancellationToken cancellationToken);

        [Put("/api/{company}/{branchId}/PurchaseReturns/{id}")]
        [QueryUriFormat(UriFormat.Unescaped)]
        Task<HttpResponseMessage> EditPurchaseReturn([Body] PurchaseReturn request, int id, string company, int branchId, CancellationToken cancellationToken);

        /// <summary>
        /// allowOutOfStock matches no route placeholder and is neither the Body nor the
        /// CancellationToken, so Refit appends it to the query string, e.g.
        /// .../SaveAndApprove?allowOutOfStock=true. QueryUriFormat(UriFormat.Unescaped) governs how
        /// that query is rendered.
        /// </summary>
        [Post("/api/{company}/{branchId}/PurchaseReturns/SaveAndApprove")]
        [QueryUriFormat(UriFormat.Unescaped)]
        Task<HttpResponseMessage> AddAndApprovePurchaseReturn([Body] PurchaseReturn request, bool allowOutOfStock, string company, int branchId, CancellationToken cancellationToken);
      
        /// <summary>
        /// Sends the same query-string flag as SaveAndApprove. The return's id goes in the path and
        /// the full return goes in the body, as separate arguments.
        /// </summary>
        [Put("/api/{company}/{branchId}/PurchaseReturns/{id}/UpdateAndApprove")]
        [QueryUriFormat(UriFormat.Unescaped)]
        Task<HttpResponseMessage> UpdateAndApprovePurchaseReturn([Body] PurchaseReturn request, int id, bool allowOutOfStock, string company, int branchId, CancellationToken cancellationToken);
        
        /// <summary>
        /// This PUT route has no {id}, so the return travels only in the body, and allowOutOfStock
        /// again goes into the query string.
        /// </summary>
        [Put("/api/{company}/{branchId}/PurchaseReturns/Revise")]
        [QueryUriFormat(UriFormat.Unescaped)]
        Task<HttpResponseMessage> RevisePurchaseReturn([Body] PurchaseReturn request, bool allowOutOfStock, string company, int branchId, CancellationToken cancellationToken);


        [Patch("/api/{company}/{branchId}/PurchaseReturns/{id}/MarkAsPending")]
        [QueryUriFormat(UriFormat.Unescaped)]
        Task<HttpResponseMessage> MarkAsPendingPurchaseReturn(string company, int branchId, int id, CancellationToken cancellationToken);

        /// <summary>
        /// The only status change here that takes an extra flag. allowOutOfStock is sent in the
        /// query, e.g. .../7/MarkAsApproved?allowOutOfStock=false, while the pending, sent and void
        /// calls use only the path.
        /// </summary>
        [Patch("/api/{company}/{branchId}/PurchaseReturns/{id}/MarkAsApproved")]
        [QueryUriFormat(UriFormat.Unescaped)]
        Task<HttpResponseMessage> MarkAsApprovedPurchaseReturn(string company, int branchId, int id, bool allowOutOfStock, CancellationToken cancellationToken);

        [Patch("/api/{company}/{branchId}/PurchaseReturns/{id}/MarkAsSent")]
        [QueryUriFormat(UriFormat.Unescaped)]
        Task<HttpResponseMessage> MarkAsSentPurchaseReturn(string company, int branchId, int id, CancellationToken cancellationToken);

        [Patch("/api/{company}/{branchId}/PurchaseReturns/{id}/MarkAsVoid")]
        [QueryUriFormat(UriFormat.Unescaped)]
        Task<HttpResponseMessage> MarkAsVoidPurchaseReturn(string company, int branchId, int id, CancellationToken cancellationToken);

        /// <summary>
        /// The PDF is returned as raw response content for the caller to read.
        /// </summary>
        [Get("/api/{company}/{branchId}/PurchaseReturns/{id}/Pdf")]
        [QueryUriFormat(UriFormat.Unescaped)]
        Task<HttpResponseMessage> GetPurchaseReturnPdf(string company, int branchId, int id, CancellationToken cancellationToken);

    }
}
