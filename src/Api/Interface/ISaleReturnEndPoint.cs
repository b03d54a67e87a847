/*
 * Declares the Refit client contract for sale return documents of one company and branch. It
 * covers a paged list, create, read, edit and delete, plus number and series lookups,
 * approval-state changes and a PDF download. Refit builds the implementation: it fills each {name}
 * in a route from the parameter of that name and serializes the [Body] argument as the request
 * content. Every method returns the raw HttpResponseMessage, so callers must check the status and
 * read the content themselves.
 */
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Refit;

namespace LorroTix.Api.Interface
{
    public interface ISaleReturnEndPoint
    {
        /// <summary>
        /// The ascending query value comes from sorting, so true asks for ascending order. The page
        /// and size values are passed through unchanged, so the server decides what base and limits
        /// it accepts.
        /// </summary>
        [Get("/api/{company}/{branchId}/SaleReturns?page={page}&size={pageSize}&orderBy={orderBy}&ascending={sorting}&filter={filter}")]
        Task<HttpResponseMessage> GetSaleReturnPaginated(int page, int pageSize, string orderBy, bool sorting, string company, int branchId, string filter, CancellationToken cancellationToken);

        [Post("/api/{company}/{branchId}/SaleReturns")]
        Task<HttpResponseMessage> AddSaleReturn([Body] Models.SaleReturn request, string company, int branchId, CancellationToken cancellationToken);

        [Delete("/api/{company}/{branchId}/SaleReturns/{id}")]
        Task<HttpResponseMessage> DeleteSaleReturn(string company, int branchId, int id, CancellationToken cancellationToken);

        [Get("/api/{company}/{branchId}/SaleReturns/GetProposedNumber")]
        Task<HttpResponseMessage> GetProposedNumber(string company, int branchId, CancellationToken cancellationToken);

        [Get("/api/{company}/{branchId}/SaleReturns/GetSeries")]
        Task<HttpResponseMessage> GetSeries(string company, int branchId, CancellationToken cancellationToken);

        [Get("/api/{company}/{branchId}/SaleReturns/{id}")]
        Task<HttpResponseMessage> GetSaleReturnById(string company, int branchId, int id, CancellationToken cancellationToken);

        [Put("/api/{company}/{branchId}/SaleReturns/{id}")]
        Task<HttpResponseMessage> EditSaleReturn([Body]Models.SaleReturn request, int id, string company, int branchId, CancellationToken cancellationToken);

        #region Approval
        /// <summary>
        /// Unlike AddSaleReturn, which posts to the collection root, this posts the same model to
        /// SaveAndApprove, so the return is created and approved in one request.
        /// </summary>
        [Post("/api/{company}/{branchId}/SaleReturns/SaveAndApprove")]
        Task<HttpResponseMessage> AddAndApproveSaleReturn([Body] Models.SaleReturn request, string company, int branchId, CancellationToken cancellationToken);

        [Put("/api/{company}/{branchId}/SaleReturns/{id}/UpdateAndApprove")]
        Task<HttpResponseMessage> UpdateAndApproveSaleReturn([Body] Models.SaleReturn request, int id, string company, int branchId, CancellationToken cancellationToken);

        /// <summary>
        /// Revise has no id in its route, so the record being revised must be identified by the
        /// body alone.
        /// </summary>
        [Put("/api/{company}/{branchId}/SaleReturns/Revise")]
        Task<HttpResponseMessage> ReviseSaleReturn([Body] Models.SaleReturn request, string company, int branchId, CancellationToken cancellationToken);

        /// <summary>
        /// The four MarkAs calls are PATCH requests with no body: only the route id and the action
        /// segment say which state is requested.
        /// </summary>
        [Patch("/api/{company}/{branchId}/SaleReturns/{id}/MarkAsPending")]
        Task<HttpResponseMessage> MarkAsPendingSaleReturn(string company, int branchId, int id, CancellationToken cancellationToken);

        [Patch("/api/{company}/{branchId}/SaleReturns/{id}/MarkAsApproved")]
        Task<HttpResponseMessage> MarkAsApprovedSaleReturn(string company, int branchId, int id, CancellationToken cancellationToken);

        [Patch("/api/{company}/{branchId}/SaleReturns/{id}/MarkAsSent")]
        Task<HttpResponseMessage> MarkAsSentSaleReturn(string company, int branchId, int id, CancellationToken cancellationToken);

        [Patch("/api/{company}/{branchId}/SaleReturns/{id}/MarkAsVoid")]
        Task<HttpResponseMessage> MarkAsVoidSaleReturn(string company, int branchId, int id, CancellationToken cancellationToken);

        #endregion
        /// <summary>
        /// The response is returned unread, so the caller must take the PDF bytes from its content.
        /// </summary>
        [Get("/api/{company}/{branchId}/SaleReturns/{id}/Pdf")]
        Task<HttpResponseMessage> GetSaleReturnPdf(string company, int branchId, int id, CancellationToken cancellationToken);
    }
}
