/*
 * Refit GET call returning the raw response for the sub-areas listed under the entities route of a
 * company branch.
 */
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Refit;

namespace LorroTix.Api.Interface
{
    public interface ISubAreaEndPoint
    {
        [Get("/api/{company}/{branchid}/entities/SubAreas")]
        Task<HttpResponseMessage> GetSubAreas(string company, int branchId, CancellationToken cancellationToken);
    }
}
