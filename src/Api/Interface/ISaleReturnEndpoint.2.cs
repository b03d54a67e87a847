using Refit;
using LorroTix.Models;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace LorroTix.Api.Interface
{
    /// <summary>
    /// Sale return routes for one company and branch. As with quotations, calls return the raw
    /// response, so a failed status does not throw.
    /// </summary>
    public interface ISaleReturnEndPoint
    {
        /// <summary>
        /// Through their aliases, pageSize and sorting are sent as the "size" and "ascending" query
        /// keys.
        /// </summary>
        [Get("/api/{company}/{branchId}/SaleReturns?page={page}&size={pageSize}&orderBy={orderBy}&ascending={sorting}&filter={filter}")]
        Task<HttpResponseMessage> GetSaleReturnPaginated([AliasAs("page")] int page, [AliasAs("pageSize")] int pageSize, [AliasAs("orderBy")] string orderBy, [AliasAs("sorting")] bool sorting, [AliasAs("company")] string company, [AliasAs("branchId")] int branchId, [AliasAs("filter")] string filter, CancellationToken cancellationToken);
        [Post("/api/{company}/{branchId}/SaleReturns")]
        Task<HttpResponseMessage> AddSaleReturn([Body] SaleReturn request, [AliasAs("company")] string company, [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);
        [Delete("/api/{company}/{branchId}/SaleReturns/{id}")]
        Task<HttpResponseMessage> DeleteSaleReturn([AliasAs("company")] string company, [AliasAs("branchId")] int branchId, [AliasAs("id")] int id, CancellationToken cancellationToken);

        [Get("/api/{company}/{branchId}/SaleReturns/GetProposedNumber")]
        Task<HttpResponseMessage> GetProposedNumber([AliasAs("company")] string company, [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);
        [Get("/api/{company}/{branchId}/SaleReturns/GetSeries")]
        Task<HttpResponseMessage> GetSeries([AliasAs("company")] string company, [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);

        [Get("/api/{company}/{branchId}/SaleReturns/{id}")]
        Task<HttpResponseMessage> GetSaleReturnById([AliasAs("company")] string company, [AliasAs("branchId")] int branchId, [AliasAs("id")] int id, CancellationToken cancellationToken);
        /// <summary>
        /// Here id comes before company and branchId, but in the get, delete and mark calls it
        /// comes after them. Both are int, so mixing up positions still compiles.
        /// </summary>
        [Put("/api/{company}/{branchId}/SaleReturns/{id}")]
        Task<HttpResponseMessage> EditSaleReturn([Body] SaleReturn request, [AliasAs("id")] int id, [AliasAs("company")] string company, [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);
        #region Approval
        [Post("/api/{company}/{branchId}/SaleReturns/SaveAndApprove")]
        Task<HttpResponseMessage> AddAndApproveSaleReturn([Body] SaleReturn request, [AliasAs("company")] string company, [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);
        [Put("/api/{company}/{branchId}/SaleReturns/{id}/UpdateAndApprove")]
        Task<HttpResponseMessage> UpdateAndApproveSaleReturn([Body] SaleReturn request, [AliasAs("id")] int id, [AliasAs("company")] string company, [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);
        /// <summary>
        /// There is no id in the route, so the body alone identifies the return being revised.
        /// </summary>
        [Put("/api/{company}/{branchId}/SaleReturns/Revise")]
        Task<HttpResponseMessage> ReviseSaleReturn([Body] SaleReturn request, [AliasAs("company")] string company, [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);
        [Patch("/api/{company}/{branchId}/SaleReturns/{id}/MarkAsPending")]
        Task<HttpResponseMessage> MarkAsPendingSaleReturn([AliasAs("company")] string company, [AliasAs("branchId")] int branchId, [AliasAs("id")] int id, CancellationToken cancellationToken);
        [Patch("/api/{company}/{branchId}/SaleReturns/{id}/MarkAsApproved")]
        Task<HttpResponseMessage> MarkAsApprovedSaleReturn([AliasAs("company")] string company, [AliasAs("branchId")] int branchId, [AliasAs("id")] int id, CancellationToken cancellationToken);
        /// <summary>
        /// Returns can be marked as sent, which quotations cannot. Unlike quotations, returns have
        /// no declined or accepted step.
        /// </summary>
        [Patch("/api/{company}/{branchId}/SaleReturns/{id}/MarkAsSent")]
        Task<HttpResponseMessage> MarkAsSentSaleReturn([AliasAs("company")] string company, [AliasAs("branchId")] int branchId, [AliasAs("id")] int id, CancellationToken cancellationToken);
        [Patch("/api/{company}/{branchId}/SaleReturns/{id}/MarkAsVoid")]
        Task<HttpResponseMessage> MarkAsVoidSaleReturn([AliasAs("company")] string company, [AliasAs("branchId")] int branchId, [AliasAs("id")] int id, CancellationToken cancellationToken);
        #endregion
        [Get("/api/{company}/{branchId}/SaleReturns/{id}/Pdf")]
        Task<HttpResponseMessage> GetSaleReturnPdf([AliasAs("company")] string company, [AliasAs("branchId")] int branchId, [AliasAs("id")] int id, CancellationToken cancellationToken);
    }
}
