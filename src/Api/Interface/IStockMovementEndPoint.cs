/*
 * Declares Refit calls for the stock movement records of a company branch: a paged and filtered
 * list, fetch by id, the proposed number, create, edit and delete. Route placeholders are filled
 * from the parameters of the same name, and request bodies are serialized StockMovement models.
 * Each call returns the raw response for the caller to check.
 */
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Refit;

namespace LorroTix.Api.Interface
{
    public interface IStockMovementEndPoint
    {
        /// <summary>
        /// Besides paging, sorting and the text filter, this list passes a nullable
        /// StockMovementStatus as the status query value.
        /// </summary>
        [Get("/api/{company}/{branchId}/stocksMovement?page={page}&size={pageSize}&orderBy={orderBy}&ascending={sorting}&filter={filter}&status={status}")]
        Task<HttpResponseMessage> GetStockMovementPaginated(int page, int pageSize, string orderBy, bool sorting, string company, int branchId, string filter, Enumerations.StockMovementStatus? status, CancellationToken cancellationToken);

        [Get("/api/{company}/{branchId}/stocksMovement/{id}")]
        Task<HttpResponseMessage> GetStockMovement(string company, int branchId, int id, CancellationToken cancellationToken);

        [Get("/api/{company}/{branchId}/stocksMovement/GetProposedNumber")]
        Task<HttpResponseMessage> GetProposedNumber(string company, int branchId, CancellationToken cancellationToken);

        [Post("/api/{company}/{branchId}/stocksMovement")]
        Task<HttpResponseMessage> AddStockMovement([Body] Models.StockMovement request, string company, int branchId, CancellationToken cancellationToken);

        /// <summary>
        /// The id goes in the route, while the edited model goes in the body.
        /// </summary>
        [Put("/api/{company}/{branchId}/stocksMovement/{id}")]
        Task<HttpResponseMessage> EditStockMovement([Body] Models.StockMovement request, int id, string company, int branchId, CancellationToken cancellationToken);

        [Delete("/api/{company}/{branchId}/stocksMovement/{id}")]
        Task<HttpResponseMessage> DeleteStockMovement(string company, int branchId, int id, CancellationToken cancellationToken);
    }
}
