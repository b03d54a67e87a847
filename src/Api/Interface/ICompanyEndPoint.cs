using LorroTix.Models;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace LorroTix.Api.Interface
{
    public partial interface ICompanyEndPoint
    {
        /// <summary>
        /// Needs no company argument, unlike the endpoints that are scoped by one.
        /// </summary>
        Task<HttpResponseMessage> GetCompanies(CancellationToken cancellationToken);

        Task<HttpResponseMessage> AddCompanyApi(Company request, CancellationToken cancellationToken);
    }

}
