using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Refit;


namespace LorroTix.Api.Interface
{
    public interface ICurrencyEndpoint
    {
        /// <summary>
        /// This list has no company segment. Unlike the company-scoped paginated calls, page and
        /// pageSize are nullable here.
        /// </summary>
        [Get("/api/Currencies?page={page}&size={pageSize}&orderBy={orderBy}&ascending={sorting}&filter={filter}")]
        Task<HttpResponseMessage> GetAllCurrencyPaginated([AliasAs("page")] int? page, [AliasAs("pageSize")] int? pageSize, [AliasAs("orderBy")] string orderBy, [AliasAs("sorting")] bool sorting, [AliasAs("filter")] string filter, CancellationToken cancellationToken);


        [Get("/api/Currencies")]
        Task<HttpResponseMessage> GetAllCurrency(CancellationToken cancellationToken);


    }

}
