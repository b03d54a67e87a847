/*
 * Declares Refit GET routes that read the active dimensions and the active master, detail A and
 * detail B groups for a company and branch.
 */
using Refit;
using Newtonsoft.Json;
using LorroTix.Models;
using System.Threading;
using System.Net.Http;
using System.Threading.Tasks;

namespace LorroTix.Api.Interface
{
    public interface IDimensionEndPoint
    {
        /// <summary>
        /// filter has no placeholder in the route, so Refit appends it to the query string as
        /// filter=…. The other three methods take no filter.
        /// </summary>
        [Get("/api/{company}/{branchId}/dimensions/GetActive")]
        Task<HttpResponseMessage> GetAllActiveDimension(string filter, string company, int branchId, CancellationToken cancellationToken);

        [Get("/api/{company}/{branchId}/detailAGroups/GetActive")]
        Task<HttpResponseMessage> GetDetailGroupA(string company, int branchId, CancellationToken cancellationToken);

        [Get("/api/{company}/{branchId}/masterGroups/GetActive")]
        Task<HttpResponseMessage> GetMasterGroups(string company, int branchId, CancellationToken cancellationToken);

        [Get("/api/{company}/{branchId}/detailbgroups/GetActive")]
        Task<HttpResponseMessage> GetDetailGroupB(string company, int branchId, CancellationToken cancellationToken);
           
    }
}
