/*
 * Declares a Refit client with one call that fetches the areas of a company and returns the raw
 * response.
 */
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Refit;

namespace LorroTix.Api.Interface
{
    [Headers("Content-Type: application/json")]
    public interface IAreaEndPoint
    {
        [Get("/api/{company}/Areas")]
        Task<HttpResponseMessage> GetAreas(string company, CancellationToken cancellationToken = default);
    }
}
