/*
 * Refit client for currencies on unscoped routes, with no company or branch. It offers a
 * paginated, filtered query and a call listing every currency.
 */
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Refit;

namespace LorroTix.Api.Interface
{
    public partial interface ICurrencyEndpoint
    {
        /// <summary>
        /// Page and pageSize are nullable. pageSize fills the size key and sorting fills ascending.
        /// </summary>
        [Get("/api/Currencies?page={page}&size={pageSize}&orderBy={orderBy}&ascending={sorting}&filter={filter}")]
        Task<HttpResponseMessage> GetAllCurrencyPaginated(int? page, int? pageSize, string orderBy, bool sorting, string filter, CancellationToken cancellationToken);
        [Get("/api/Currencies")]
        Task<HttpResponseMessage> GetAllCurrency(CancellationToken cancellationToken);
    }

}
