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
        /// As with the A group list, branchId goes to the query and company to the header.
        /// </summary>
        [Get("/DetailBGroup/GetDetailBGrouplist")]
        Task<HttpResponseMessage> GetDetailBGroup([Header("Company")] string company, int branchId, CancellationToken cancellationToken);

        
    }
}
