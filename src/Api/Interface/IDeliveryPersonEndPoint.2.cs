using Refit;
using LorroTix.Models;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace LorroTix.Api.Interface
{
    /// <summary>
    /// Delivery persons are read from the salesPersons resource, so the route is under that path
    /// and not a deliveryPersons one.
    /// </summary>
    public interface IDeliveryPersonEndPoint
    {
        [Get("/api/{company}/{branchId}/salesPersons/GetDeliveryPersons")]
        Task<HttpResponseMessage> GetDeliveryPerson([AliasAs("company")] string company,
                                                     [AliasAs("branchId")] int branchId,
                                                     CancellationToken cancellationToken);

    }
}
