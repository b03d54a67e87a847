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
    public interface IDimensionEndPoint
    {
        /// <summary>
        /// filter and branchId appear in no template, so both become query values named after their
        /// parameters.
        /// </summary>
        [Get("/Dimension/GetAllActiveDimension")]
        Task<HttpResponseMessage> GetAllActiveDimension(string filter, [Header("Company")]string company, int branchId, CancellationToken cancellationToken);

        /// <summary>
        /// The token is passed through to cancel the request and is never sent to the server.
        /// </summary>
        [Get("/Dimension/GetDetailGroupAList")]
        Task<HttpResponseMessage> GetDetailGroupA([Header("Company")]string company, int branchId, CancellationToken cancellationToken);

        [Get("/Dimension/GetMasterGroupsList")]
        Task<HttpResponseMessage> GetMasterGroups([Header("Company")]string company, int branchId, CancellationToken cancellationToken);

        [Get("/Dimension/GetDetailGroupBList")]
        Task<HttpResponseMessage> GetDetailGroupB([Header("Company")]string company, int branchId, CancellationToken cancellationToken);
           
    }
}
