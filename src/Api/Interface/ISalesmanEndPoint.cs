/*
 * Refit GET call for the salesmen of one company branch, served by the GetSalesmans action under
 * the salesPersons route.
 */
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Refit;

namespace LorroTix.Api.Interface
{
    public interface ISalesmanEndPoint
    {
        [Get("/api/{company}/{branchId}/salesPersons/GetSalesmans")]
        Task<HttpResponseMessage> GetSalesman(string company, int branchId, CancellationToken cancellationToken);
    }
}
