/*
 * Refit client that lists companies or posts a new Company as the request body, both on one
 * unscoped route. Each call returns the raw response, so the caller checks its status.
 */
using LorroTix.Models;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Refit;

namespace LorroTix.Api.Interface
{
    public partial interface ICompanyEndPoint
    {
        [Get("/api/companies")]
        Task<HttpResponseMessage> GetCompanies(CancellationToken cancellationToken);

        [Post("/api/companies")]
        Task<HttpResponseMessage> AddCompanyApi([Body] Company request, CancellationToken cancellationToken);
    }

}
