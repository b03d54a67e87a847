using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Refit;
using System.Diagnostics.CodeAnalysis;

namespace LorroTix.Api.Interface
{
    [ExcludeFromCodeCoverage]
    [Headers("Content-Type: application/json")]
    public interface IAreaEndPoint
    {
        /// <summary>
        /// Areas are listed per company, with no paging, filter or branch parameter.
        /// </summary>
        [Get("/api/{company}/areas")]
        Task<HttpResponseMessage> GetAreas(string company, CancellationToken cancellationToken = default);
    }
}
