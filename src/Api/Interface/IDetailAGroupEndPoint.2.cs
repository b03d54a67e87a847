using Refit;
using LorroTix.Models;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace LorroTix.Api.Interface
{
    public interface IDetailAGroupEndPoint
    {
        /// <summary>
        /// Lists detail A groups for one branch. The raw response is returned, so a non-success
        /// status does not throw.
        /// </summary>
        [Get("/api/{company}/{branchid}/entities/detailAGroups")]
        Task<HttpResponseMessage> GetDetailAGroup([AliasAs("company")] string company,
                                                    [AliasAs("branchId")] int branchId,
                                                    CancellationToken cancellationToken);


    }
}
