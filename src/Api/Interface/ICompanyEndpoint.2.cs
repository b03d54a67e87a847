using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using LorroTix.Models;
using Refit;

namespace LorroTix.Api.Interface
{
    /// <summary>
    /// Unlike most endpoints, these company routes have no company segment.
    /// </summary>
    public interface ICompanyEndPoint
    {
        [Get("/api/companies")]
        Task<HttpResponseMessage> GetCompanies(CancellationToken cancellationToken);

        [Post("/api/companies")]
        Task<HttpResponseMessage> AddCompanyApi([Body]  Company request, CancellationToken cancellationToken);

    }

}
