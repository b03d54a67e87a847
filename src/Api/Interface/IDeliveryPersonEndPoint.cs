using Refit;
using Newtonsoft.Json;
using LorroTix.Dto;
using System.Threading;
using System.Net.Http;
using System.Threading.Tasks;

namespace LorroTix.Api.Interface
{
    /// <summary>
    /// Definitions of all methods will give rest service client code async method
    /// </summary>
    public interface IDeliveryPersonEndPoint
    {
        /// <summary>
        /// branchId is not in the path and has no attribute, so Refit appends it as a query value.
        /// </summary>
        [Get("/DeliveryPerson/GetDeliveryPersons")]
        Task<HttpResponseMessage> GetDeliveryPerson([Header("Company")] string company, int branchId, CancellationToken cancellationToken);
    }
}
