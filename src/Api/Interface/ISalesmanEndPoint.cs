using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Refit;

namespace LorroTix.Api.Interface
{
    /// <summary>
    /// Scoped by company and branch, both sent as query values.
    /// </summary>
    public interface ISalesmanEndPoint
    {
        [Get("/Salesman")]
        Task<HttpResponseMessage> GetSalesman(string company, int branchId, CancellationToken cancellationToken);
    }
}
