using Refit;
using Newtonsoft.Json;
using LorroTix.Dto;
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
        /// branchId has no attribute and no placeholder, so Refit appends it to the query string as
        /// branchId.
        /// </summary>
        [Get("/DetailAGroup/GetDetailAGrouplist")]
        Task<HttpResponseMessage> GetDetailAGroup([Header("Company")] string company, int branchId, CancellationToken cancellationToken);

        
    }
}
