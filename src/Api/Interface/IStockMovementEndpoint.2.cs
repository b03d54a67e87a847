using Refit;
using LorroTix.Models;
using LorroTix.Enumerations;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace LorroTix.Api.Interface
{
    /// <summary>
    /// Stock movement routes for one company and branch. There are no series, approval or PDF
    /// calls, and responses come back raw without throwing on an error status.
    /// </summary>
    public interface IStockMovementEndPoint
    {
        /// <summary>
        /// Adds a "status" query key taking a StockMovementStatus, made nullable so a caller can
        /// pass none. As elsewhere, pageSize and sorting go out as "size" and "ascending".
        /// </summary>
        [Get("/api/{company}/{branchId}/stocksMovement?page={page}&size={pageSize}&orderBy={orderBy}&ascending={sorting}&filter={filter}&status={status}")]
        Task<HttpResponseMessage> GetStockMovementPaginated([AliasAs("page")] int page, [AliasAs("pageSize")] int pageSize, [AliasAs("orderBy")] string orderBy, [AliasAs("sorting")] bool sorting, [AliasAs("company")] string company, [AliasAs("branchId")] int branchId, [AliasAs("filter")] string filter, [AliasAs("status")] StockMovementStatus? status, CancellationToken cancellationToken);

        [Get("/api/{company}/{branchId}/stocksMovement/{id}")]
        Task<HttpResponseMessage> GetStockMovement([AliasAs("company")] string company, [AliasAs("branchId")] int branchId, [AliasAs("id")] int id, CancellationToken cancellationToken);

        [Get("/api/{company}/{branchId}/stocksMovement/GetProposedNumber")]
        Task<HttpResponseMessage> GetProposedNumber([AliasAs("company")] string company, [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);

        [Post("/api/{company}/{branchId}/stocksMovement")]
        Task<HttpResponseMessage> AddStockMovement([Body] StockMovement request, [AliasAs("company")] string company, [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);

        [Put("/api/{company}/{branchId}/stocksMovement/{id}")]
        Task<HttpResponseMessage> EditStockMovement([Body] StockMovement request, [AliasAs("id")] int id, [AliasAs("company")] string company, [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);

        [Delete("/api/{company}/{branchId}/stocksMovement/{id}")]
        Task<HttpResponseMessage> DeleteStockMovement([AliasAs("company")] string company, [AliasAs("branchId")] int branchId, [AliasAs("id")] int id, CancellationToken cancellationToken);


    }
}
