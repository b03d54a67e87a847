using Refit;
using LorroTix.Models;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace LorroTix.Api.Interface
{
    public interface IRegionEndPoint
    {
        /// <summary>
        /// Scoped by company only; the route has no branch segment.
        /// </summary>
        [Get("/api/{company}/Regions")]
        Task<HttpResponseMessage> GetRegions([AliasAs("company")] string company, CancellationToken cancellationToken);
    }
}
