/*
 * Declares one Refit GET that reads delivery persons for a company and branch through the
 * salesPersons route, returning the raw response.
 */
using Refit;
using Newtonsoft.Json;
using System.Threading;
using System.Net.Http;
using System.Threading.Tasks;

namespace LorroTix.Api.Interface
{
    public interface IDeliveryPersonEndPoint
    {
        [Get("/api/{company}/{branchId}/salesPersons/GetDeliveryPersons")]
        Task<HttpResponseMessage> GetDeliveryPerson(string company, int branchId, CancellationToken cancellationToken);
    }
}
