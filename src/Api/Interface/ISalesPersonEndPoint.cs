using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Refit;

namespace LorroTix.Api.Interface
{
    /// <summary>
    /// Scoped by company only; unlike salesmen, no branch is sent.
    /// </summary>
    public interface ISalesPersonEndPoint
    {
        [Get("/SalesPerson")]
        Task<HttpResponseMessage> GetSalesPerson(string company, CancellationToken cancellationToken);
    }
}
