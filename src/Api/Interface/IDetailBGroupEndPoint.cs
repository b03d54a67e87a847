using Refit;
using Newtonsoft.Json;
using LorroTix.Models;
using System.Threading;
using System.Net.Http;
using System.Threading.Tasks;

namespace LorroTix.Api.Interface
{
    /// <summary>
    /// Definitions of all methods will give rest service client code async method
    /// </summary>
    public interface IDetailBGroupEndPoint
    {
        /// <summary>
        /// Lists detail B groups for one branch. Callers read the status and content from the raw
        /// response.
        /// </summary>
        [Get("/api/{company}/{branchid}/entities/detailbgroups")]
        Task<HttpResponseMessage> GetDetailBGroup(string company, int branchId, CancellationToken cancellationToken);

        
    }
}
