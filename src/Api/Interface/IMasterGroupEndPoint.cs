/*
 * Declares a Refit client that fetches the master groups of one company and branch as a raw
 * response.
 */
using Refit;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace LorroTix.Api.Interface
{
    public interface IMasterGroupEndPoint
    {
        [Get("/api/{company}/{branchid}/entities/masterGroups")]
        Task<HttpResponseMessage> GetMasterGroups(string company, int branchId, CancellationToken cancellationToken);
    }
}
