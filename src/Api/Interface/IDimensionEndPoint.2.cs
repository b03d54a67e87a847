using Refit;
using LorroTix.Models;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace LorroTix.Api.Interface
{
    /// <summary>
    /// Each call asks one resource under the company and branch for its active records only.
    /// </summary>
    public interface IDimensionEndPoint
    {
        /// <summary>
        /// The route has no filter placeholder, so Refit appends filter as a query parameter.
        /// </summary>
        [Get("/api/{company}/{branchId}/dimensions/GetActive")]
        Task<HttpResponseMessage> GetAllActiveDimension([AliasAs("filter")] string filter,[AliasAs("company")] string company, [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);

        [Get("/api/{company}/{branchId}/detailAGroups/GetActive")]
        Task<HttpResponseMessage> GetDetailGroupA([AliasAs("company")] string company, [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);

        [Get("/api/{company}/{branchId}/masterGroups/GetActive")]
        Task<HttpResponseMessage> GetMasterGroups([AliasAs("company")] string company, [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);
        
        [Get("/api/{company}/{branchId}/detailbgroups/GetActive")]
        Task<HttpResponseMessage> GetDetailGroupB([AliasAs("company")] string company, [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);


    }
}
