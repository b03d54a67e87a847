using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Refit;

namespace LorroTix.Api.Interface
{
    /// <summary>
    /// Scoped by company only; no branch is sent.
    /// </summary>
    public interface ITerritoryEndPoint
    {
        [Get("/Territory")]
        Task<HttpResponseMessage> GetTerritories(string company, CancellationToken cancellationToken);
    }
}
