using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using LorroTix.Models;
using Refit;

namespace LorroTix.Api.Interface
{
    public interface IBrandEndPoint
    {
        [Post("/api/{company}/Brands")]
        Task<HttpResponseMessage> AddNewBrand([Body]  Brand request, [AliasAs("company")] string company, CancellationToken cancellationToken);


        /// <summary>
        /// Here filter comes before orderBy in the query. Binding is by alias name, so the argument
        /// order does not have to match the key order.
        /// </summary>
        [Get("/api/{company}/Brands?page={page}&size={pageSize}&filter={filter}&orderBy={orderBy}&ascending={sorting}")]
        Task<HttpResponseMessage> GetAllPaginatedBrands([AliasAs("page")] int page, [AliasAs("pageSize")] int pageSize, [AliasAs("orderBy")] string orderBy, [AliasAs("sorting")] bool sorting, [AliasAs("company")] string company, [AliasAs("filter")] string filter, CancellationToken cancellationToken);

        [Get("/api/{company}/Brands")]
        Task<HttpResponseMessage> GetAllBrands([AliasAs("company")] string company, CancellationToken cancellationToken);

    }

}
