/*
 * Declares a Refit client fetching order bookers for a company and branch as an unparsed HTTP
 * response.
 */
using Refit;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace LorroTix.Api.Interface
{
    public interface IOrderBookerEndPoint
    {
        [Get("/api/{company}/{branchId}/salesPersons/GetOrderBookers")]
        Task<HttpResponseMessage> GetOrderBooker(string company, int branchId, CancellationToken cancellationToken);
    }
}
