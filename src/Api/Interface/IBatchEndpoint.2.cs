using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Refit;

namespace LorroTix.Api.Interface
{
    public interface IBatchEndPoint
    {
        /// <summary>
        /// filter has no placeholder or alias, so Refit appends it as a query parameter named
        /// filter.
        /// </summary>
        [Get("/api/{company}/batches/{warehouseId}/{productId}/ByProductWarehouse")]
        Task<HttpResponseMessage> GetByProductWarehouse([AliasAs("company")] string company, [AliasAs("warehouseId")] int warehouseId, [AliasAs("productId")] int productId, string filter, CancellationToken cancellationToken);



        [Get("/api/{company}/batches/{productId}/BatchesByProductId")]
        Task<HttpResponseMessage> GetBatchesByProductId([AliasAs("company")] string company, [AliasAs("productId")] int productId,  string filter, CancellationToken cancellationToken);


        /// <summary>
        /// Unlike the two batch lookups above, this one takes no filter.
        /// </summary>
        [Get("/api/{company}/batches/{productId}/DefaultAllBatchesByProductId")]
        Task<HttpResponseMessage> GetDefaultBatchesByProductId([AliasAs("company")] string company, [AliasAs("productId")] int productId, CancellationToken cancellationToken);



    }

}
