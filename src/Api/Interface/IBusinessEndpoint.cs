using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace LorroTix.Api.Interface
{
    public partial interface IBusinessEndpoint
    {
        /// <summary>
        /// Takes no company or branch, unlike most calls in this client.
        /// </summary>
        Task<HttpResponseMessage> GetAllBusinesses(CancellationToken cancellationToken);
    }

}
