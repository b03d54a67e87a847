/*
 * Declares a Refit client with one call that lists the branches of a company and returns the raw
 * response.
 */
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Refit;

namespace LorroTix.Api.Interface
{
    [Headers("Content-Type: application/json")]
    public interface IBranchEndPoint
    {
        [Get("/api/{company}/branches")]
        Task<HttpResponseMessage> GetAllBranch(string company, CancellationToken cancellationToken = default);
    }
}
