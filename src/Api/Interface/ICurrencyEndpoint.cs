using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace LorroTix.Api.Interface
{
    public partial interface ICurrencyEndpoint
    {
        /// <summary>
        /// Unlike the brand listing, page and pageSize here accept null.
        /// </summary>
        Task<HttpResponseMessage> GetAllCurrencyPaginated(int? page, int? pageSize, string orderBy, bool sorting, string filter, CancellationToken cancellationToken);
        Task<HttpResponseMessage> GetAllCurrency(CancellationToken cancellationToken);
    }

}
