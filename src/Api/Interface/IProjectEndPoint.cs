using Refit;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace LorroTix.Api.Interface
{
    /// <summary>
    /// filter appears in no placeholder, so Refit appends it to the query string as filter.
    /// </summary>
    public interface IProjectEndPoint
    {
        /// <summary>
        /// Get all active projects
        /// </summary>
        /// <param name="filter"></param>
        /// <param name="company"></param>
        /// <param name="branchId"></param>
        /// <returns></returns>
        [Get("/api/{company}/{branchId}/projects/GetActive")]
        Task<HttpResponseMessage> GetAllActiveProjects(string filter, string company, int branchId, CancellationToken cancellationToken);
    }
}
