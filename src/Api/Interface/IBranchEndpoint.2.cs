using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Refit;

namespace LorroTix.Api.Interface
{
    public interface IBranchEndPoint
    {
        /// <summary>
        /// Lists branches per company; this route takes no branchId itself.
        /// </summary>
        [Get("/api/{company}/branches")]
        Task<HttpResponseMessage> GetAllBranch([AliasAs("company")] string company, CancellationToken cancellationToken);
    }

}
