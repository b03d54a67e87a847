/*
 * Declares a Refit client that reads product batches for a company: for one product in one
 * warehouse, for a product alone, or as the default set for a product.
 */
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Refit;

namespace LorroTix.Api.Interface
{
    [Headers("Content-Type: application/json")]
    public interface IBatchEndPoint
    {
        /// <summary>
        /// The filter parameter has no placeholder in the route, so Refit sends it as a
        /// query-string value.
        /// </summary>
        [Get("/api/{company}/batches/{warehouseId}/{productId}/ByProductWarehouse")]
        Task<HttpResponseMessage> GetByProductWarehouse(string company, int warehouseId, int productId, string filter, CancellationToken cancellationToken = default);

        [Get("/api/{company}/batches/{productId}/BatchesByProductId")]
        Task<HttpResponseMessage> GetBatchesByProductId(string company, int productId, string filter, CancellationToken cancellationToken = default);

        [Get("/api/{company}/batches/{productId}/DefaultAllBatchesByProductId")]
        Task<HttpResponseMessage> GetDefaultBatchesByProductId(string company, int productId, CancellationToken cancellationToken = default);
    }
}
