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
    public interface IDetailAGroupEndPoint
    {
        /// <summary>
        /// Lists detail A groups for one branch. The raw response is returned, so a non-success
        /// status does not throw.
        /// </summary>
        [Get("/api/{company}/{branchid}/entities/detailAGroups")]
        Task<HttpResponseMessage> GetDetailAGroup(string company, int branchId, CancellationToken cancellationToken);

        
    }
}
