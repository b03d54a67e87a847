/*
 * Refit GET call listing a company's sales persons, scoped by company only, returning the raw
 * response.
 */
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Refit;

namespace LorroTix.Api.Interface
{
    public interface ISalesPersonEndPoint
    {
        [Get("/api/{company}/salesPersons")]
        Task<HttpResponseMessage> GetSalesPerson(string company, CancellationToken cancellationToken);
    }
}
