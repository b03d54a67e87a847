using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Refit;

namespace LorroTix.Api.Interface
{
    /// <summary>
    /// Stock movement routes; every call is scoped by company and branch, sent as query values.
    /// </summary>
    public interface IStockMovementEndPoint
    {
        /// <summary>
        /// A null status is left out of the query string, so the results are not filtered by
        /// status.
        /// </summary>
        [Get("/StockMovement/paginated")]
        Task<HttpResponseMessage> GetStockMovementPaginated(int page, int pageSize, string orderBy, bool sorting, string company, int branchId, string filter, Enumerations.StockMovementStatus? status, CancellationToken cancellationToken);

        [Get("/StockMovement/{id}")]
        Task<HttpResponseMessage> GetStockMovement(string company, int branchId, int id, CancellationToken cancellationToken);

        [Get("/StockMovement/proposedNumber")]
        Task<HttpResponseMessage> GetProposedNumber(string company, int branchId, CancellationToken cancellationToken);

        [Post("/StockMovement")]
        Task<HttpResponseMessage> AddStockMovement(Models.StockMovement request, string company, int branchId, CancellationToken cancellationToken);

        [Put("/StockMovement/{id}")]
        Task<HttpResponseMessage> EditStockMovement(Models.StockMovement request, int id, string company, int branchId, CancellationToken cancellationToken);

        [Delete("/StockMovement/{id}")]
        Task<HttpResponseMessage> DeleteStockMovement(string company, int branchId, int id, CancellationToken cancellationToken);
    }
}
