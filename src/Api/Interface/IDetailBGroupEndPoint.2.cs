using Refit;
using LorroTix.Models;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace LorroTix.Api.Interface
{
    public interface IDetailBGroupEndPoint
    {
        /// <summary>
        /// Lists detail B groups for one branch. Callers read the status and content from the raw
        /// response.
        /// </summary>
        [Get("/api/{company}/{branchid}/entities/detailbgroups")]
        Task<HttpResponseMessage> GetDetailBGroup([AliasAs("company")] string company,
                                                    [AliasAs("branchId")] int branchId,
                                                    CancellationToken cancellationToken);
    }
}
