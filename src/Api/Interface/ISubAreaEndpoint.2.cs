using Refit;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace LorroTix.Api.Interface
{
    /// <summary>
    /// Sub-areas are read under the entities segment, once per company and branch.
    /// </summary>
    public interface ISubAreaEndPoint
    {
        [Get("/api/{company}/{branchid}/entities/SubAreas")]
        Task<HttpResponseMessage> GetSubAreas([AliasAs("company")] string company, [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);
    }
}
