using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Refit;
using System.Diagnostics.CodeAnalysis;

namespace LorroTix.Api.Interface
{
    [ExcludeFromCodeCoverage]
    [Headers("Content-Type: application/json")]
    public interface IBranchEndPoint
    {
        /// <summary>
        /// Branches are listed per company only, with no paging or filter.
        /// </summary>
        [Get("/api/{company}/branch")]
        Task<HttpResponseMessage> GetAllBranch(string company, CancellationToken cancellationToken = default);
    }
}
