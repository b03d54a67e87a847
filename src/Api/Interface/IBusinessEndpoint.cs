/*
 * Refit client with one call that fetches all businesses from a fixed, unscoped route and returns
 * the unparsed HTTP response.
 */
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Refit;

namespace LorroTix.Api.Interface
{
    public partial interface IBusinessEndpoint
    {
        [Get("/api/businesses")]
        Task<HttpResponseMessage> GetAllBusinesses(CancellationToken cancellationToken);
    }

}
