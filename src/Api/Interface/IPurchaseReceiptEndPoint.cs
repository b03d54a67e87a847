using LorroTix.Models;
using System;
using System.Threading.Tasks;
using Refit;
using System.Net.Http;
using System.Threading;

namespace LorroTix.Api.Interface
{
    /// <summary>
    /// Refit builds the client from this interface. Every parameter except the receipt body and the
    /// token becomes a query key named after the parameter, so renaming a parameter changes the
    /// request. Calls return the raw HttpResponseMessage, so the caller must check the status code.
    /// </summary>
    public interface IPurchaseReceiptEndPoint
    {
        /// <summary>
        /// This call has no QueryUriFormat, so Refit escapes orderBy and filter as usual.
        /// </summary>
        [Get("/api/PurchaseReceipt/GetPurchaseReceiptPaginated")]
        Task<HttpResponseMessage> GetPurchaseReceiptPaginated(int page, int pageSize, string orderBy, bool sorting, string company, int branchId, string filter, CancellationToken cancellationToken);

        /// <summary>
        /// The receipt is the only complex parameter, so Refit sends it as the body and puts
        /// company and branchId in the query. Plain add uses PUT and add-and-approve uses POST.
        /// </summary>
        [Put("/api/PurchaseReceipt/AddPurchaseReceipt")]
        Task<HttpResponseMessage> AddPurchaseReceipt(PurchaseReceipt request, string company, int branchId, CancellationToken cancellationToken);

        /// <summary>
        /// Unescaped means company and the other query values are written into the URI exactly as
        /// passed.
        /// </summary>
        [Delete("/api/PurchaseReceipt/DeletePurchaseReceipt")]
        [QueryUriFormat(UriFormat.Unescaped)]
        Task<HttpResponseMessage> DeletePurchaseReceipt(string company, int branchId, int id, CancellationToken cancellationToken);

        [Get("/api/PurchaseReceipt/GetProposedNumber")]
        [QueryUriFormat(UriFormat.Unescaped)]
        Task<HttpResponseMessage> GetProposedNumber(string company, int branchId, CancellationToken cancellationToken);

        [Get("/api/PurchaseReceipt/GetSeries")]
        [QueryUriFormat(UriFormat.Unescaped)]
        Task<HttpResponseMessage> GetSeries(string company, int branchId, CancellationToken cancellationToken);

        [Get("/api/PurchaseReceipt/GetPurchaseReceiptById")]
        [QueryUriFormat(UriFormat.Unescaped)]
        Task<HttpResponseMessage> GetPurchaseReceiptById(string company, int branchId,int id, CancellationToken cancellationToken);
        
        /// <summary>
        /// id goes in the query alongside the body.
        /// </summary>
        [Put("/api/PurchaseReceipt/EditPurchaseReceipt")]
        [QueryUriFormat(UriFormat.Unescaped)]
        Task<HttpResponseMessage> EditPurchaseReceipt(PurchaseReceipt request, int id, string company, int branchId, CancellationToken cancellationToken);

        [Post("/api/PurchaseReceipt/AddAndApprovePurchaseReceipt")]
        Task<HttpResponseMessage> AddAndApprovePurchaseReceipt(PurchaseReceipt request, string company, int branchId, CancellationToken cancellationToken);

        [Put("/api/PurchaseReceipt/UpdateAndApprovePurchaseReceipt")]
        [QueryUriFormat(UriFormat.Unescaped)]
        Task<HttpResponseMessage> UpdateAndApprovePurchaseReceipt(PurchaseReceipt request, int id, string company, int branchId, CancellationToken cancellationToken);

        [Post("/api/PurchaseReceipt/RevisePurchaseReceipt")]
        Task<HttpResponseMessage> RevisePurchaseReceipt(PurchaseReceipt request, string company, int branchId, CancellationToken cancellationToken);

        [Put("/api/PurchaseReceipt/MarkAsPendingPurchaseReceipt")]
        [QueryUriFormat(UriFormat.Unescaped)]
        Task<HttpResponseMessage> MarkAsPendingPurchaseReceipt(string company, int branchId, int id, CancellationToken cancellationToken);
        
        [Put("/api/PurchaseReceipt/MarkAsApprovedPurchaseReceipt")]
        [QueryUriFormat(UriFormat.Unescaped)]
        Task<HttpResponseMessage> MarkAsApprovedPurchaseReceipt(string company, int branchId, int id, CancellationToken cancellationToken);

        [Put("/api/PurchaseReceipt/MarkAsSentPurchaseReceipt")]
        [QueryUriFormat(UriFormat.Unescaped)]
        Task<HttpResponseMessage> MarkAsSentPurchaseReceipt(string company, int branchId, int id, CancellationToken cancellationToken);

        [Post("/api/PurchaseReceipt/CreatePurchaseInvoiceFromInvoice")]
        [QueryUriFormat(UriFormat.Unescaped)]
        Task<HttpResponseMessage> CreatePurchaseInvoiceFromInvoice(string company, int branchId, int id, CancellationToken cancellationToken);

        [Put("/api/PurchaseReceipt/MarkAsVoidPurchaseReceipt")]
        [QueryUriFormat(UriFormat.Unescaped)]
        Task<HttpResponseMessage> MarkAsVoidPurchaseReceipt(string company, int branchId, int id, CancellationToken cancellationToken);

        /// <summary>
        /// The PDF arrives as the response content for the caller to read.
        /// </summary>
        [Get("/api/PurchaseReceipt/GetPurchaseReceiptPdf")]
        [QueryUriFormat(UriFormat.Unescaped)]
        Task<HttpResponseMessage> GetPurchaseReceiptPdf(string company, int branchId, int id, CancellationToken cancellationToken);

    }
}
