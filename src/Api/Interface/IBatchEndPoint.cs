using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Refit;
using System.Diagnostics.CodeAnalysis;

namespace LorroTix.Api.Interface
{
    [ExcludeFromCodeCoverage]
    [Headers("Content-Type: application/json")]
    public interface IBatchEndPoint
    {
        /// <summary>
        /// filter is not in the route, so it goes in the query string; warehouseId precedes
        /// productId in the path.
        /// </summary>
        [Get("/api/{company}/batches/get-by-product-warehouse/{warehouseId}/{productId}")]
        Task<HttpResponseMessage> GetByProductWarehouse(string company, int warehouseId, int productId, string filter, CancellationToken cancellationToken = default);

        [Get("/api/{company}/batches/get-by-product/{productId}")]
        Task<HttpResponseMessage> GetBatchesByProductId(string company, int productId, string filter, CancellationToken cancellationToken = default);

        /// <summary>
        /// Default batches take no filter; only company and productId are sent.
        /// </summary>
        [Get("/api/{company}/batches/get-default-by-product/{productId}")]
        Task<HttpResponseMessage> GetDefaultBatchesByProductId(string company, int productId, CancellationToken cancellationToken = default);
    }
}
