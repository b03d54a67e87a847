using LorroTix.Models;
using System;
using System.Threading.Tasks;
using Refit;
using System.Net.Http;
using System.Threading;

namespace LorroTix.Api.Interface
{
    /// <summary>
    /// Same Refit rules as the receipt calls: parameter names are the query keys, the return body
    /// is the request body, and responses come back raw for status checks.
    /// </summary>
    public interface IPurchaseReturnEndPoint
    {
        [Get("/api/PurchaseReturn/GetPurchaseReturnPaginated")]
        Task<HttpResponseMessage> GetPurchaseReturnPaginated(int page, int pageSize, string orderBy, bool sorting, string company, int branchId, string filter, CancellationToken cancellationToken);

        [Put("/api/PurchaseReturn/AddPurchaseReturn")]
        Task<HttpResponseMessage> AddPurchaseReturn(PurchaseReturn request, string company, int branchId, CancellationToken cancellationToken);

        [Delete("/api/PurchaseReturn/DeletePurchaseReturn")]
        [QueryUriFormat(UriFormat.Unescaped)]
        Task<HttpResponseMessage> DeletePurchaseReturn(string company, int branchId, int id, CancellationToken cancellationToken);

        [Get("/api/PurchaseReturn/GetProposedNumber")]
        [QueryUriFormat(UriFormat.Unescaped)]
        Task<HttpResponseMessage> GetProposedNumber(string company, int branchId, CancellationToken cancellationToken);

        [Get("/api/PurchaseReturn/GetSeries")]
        [QueryUriFormat(UriFormat.Unescaped)]
        Task<HttpResponseMessage> GetSeries(string company, int branchId, CancellationToken cancellationToken);

        [Get("/api/PurchaseReturn/GetPurchaseReturnById")]
        [QueryUriFormat(UriFormat.Unescaped)]
        Task<HttpResponseMessage> GetPurchaseReturnById(string company, int branchId, int id, CancellationToken cancellationToken);

        [Put("/api/PurchaseReturn/EditPurchaseReturn")]
        [QueryUriFormat(UriFormat.Unescaped)]
        Task<HttpResponseMessage> EditPurchaseReturn(PurchaseReturn request, int id, string company, int branchId, CancellationToken cancellationToken);

        /// <summary>
        /// allowOutOfStock is a query value sent beside the body. It appears on add-and-approve,
        /// update-and-approve, revise and mark-approved, but not on plain add, edit or the other
        /// status changes.
        /// </summary>
        [Post("/api/PurchaseReturn/AddAndApprovePurchaseReturn")]
        [QueryUriFormat(UriFormat.Unescaped)]
        Task<HttpResponseMessage> AddAndApprovePurchaseReturn(PurchaseReturn request, bool allowOutOfStock, string company, int branchId, CancellationToken cancellationToken);
      
        [Put("/api/PurchaseReturn/UpdateAndApprovePurchaseReturn")]
        [QueryUriFormat(UriFormat.Unescaped)]
        Task<HttpResponseMessage> UpdateAndApprovePurchaseReturn(PurchaseReturn request, int id, bool allowOutOfStock, string company, int branchId, CancellationToken cancellationToken);
        
        [Post("/api/PurchaseReturn/RevisePurchaseReturn")]
        [QueryUriFormat(UriFormat.Unescaped)]
        Task<HttpResponseMessage> RevisePurchaseReturn(PurchaseReturn request, bool allowOutOfStock, string company, int branchId, CancellationToken cancellationToken);


        [Put("/api/PurchaseReturn/MarkAsPendingPurchaseReturn")]
        [QueryUriFormat(UriFormat.Unescaped)]
        Task<HttpResponseMessage> MarkAsPendingPurchaseReturn(string company, int branchId, int id, CancellationToken cancellationToken);

        /// <summary>
        /// Here allowOutOfStock follows id. Query values are matched by name, so this order does
        /// not change how the server reads them.
        /// </summary>
        [Put("/api/PurchaseReturn/MarkAsApprovedPurchaseReturn")]
        [QueryUriFormat(UriFormat.Unescaped)]
        Task<HttpResponseMessage> MarkAsApprovedPurchaseReturn(string company, int branchId, int id, bool allowOutOfStock, CancellationToken cancellationToken);

        [Put("/api/PurchaseReturn/MarkAsSentPurchaseReturn")]
        [QueryUriFormat(UriFormat.Unescaped)]
        Task<HttpResponseMessage> MarkAsSentPurchaseReturn(string company, int branchId, int id, CancellationToken cancellationToken);

        [Put("/api/PurchaseReturn/MarkAsVoidPurchaseReturn")]
        [QueryUriFormat(UriFormat.Unescaped)]
        Task<HttpResponseMessage> MarkAsVoidPurchaseReturn(string company, int branchId, int id, CancellationToken cancellationToken);

        [Get("/api/PurchaseReturn/GetPurchaseReturnPdf")]
        [QueryUriFormat(UriFormat.Unescaped)]
        Task<HttpResponseMessage> GetPurchaseReturnPdf(string company, int branchId, int id, CancellationToken cancellationToken);

    }
}
