using Refit;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace LorroTix.Api.Interface
{
    public interface IZoneEndPoint
    {
        /// <summary>
        /// Scoped by company only, like regions, territories and areas.
        /// </summary>
        [Get("/api/{company}/Zones")]
        Task<HttpResponseMessage> GetZones([AliasAs("company")] string company, CancellationToken cancellationToken = default);
    }
}
