using Refit;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace LorroTix.Api.Interface
{
    /// <summary>
    /// Branch-scoped counterpart of ISalesPersonEndPoint, under the same salesPersons route.
    /// </summary>
    public interface ISalesmanEndPoint
    {
        [Get("/api/{company}/{branchId}/salesPersons/GetSalesmans")]
        Task<HttpResponseMessage> GetSalesman([AliasAs("company")] string company, [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);
    }
}
