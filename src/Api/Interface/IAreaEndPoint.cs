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
        /// Areas are listed per company only; this route takes no branchId.
        /// </summary>
        [Get("/api/{company}/Areas")]
        Task<HttpResponseMessage> GetAreas(string company, CancellationToken cancellationToken = default);
    }
}
