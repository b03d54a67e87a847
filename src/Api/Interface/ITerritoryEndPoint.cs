/*
 * Refit GET call listing a company's territories, with no branch in the route, returning the raw
 * response.
 */
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Refit;

namespace LorroTix.Api.Interface
{
    public interface ITerritoryEndPoint
    {
        [Get("/api/{company}/Territories")]
        Task<HttpResponseMessage> GetTerritories(string company, CancellationToken cancellationToken);
    }
}
