using Refit;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace LorroTix.Api.Interface
{
    /// <summary>
    /// These routes take no company or branch segment, unlike the document endpoints.
    /// </summary>
    public interface IReferralProgramEndPoint
    {
        [Get("/api/UserProfile/CurrentPointsInfo")]
        Task<HttpResponseMessage> GetCurrentPointsInfo(CancellationToken cancellationToken);


        [Post("/api/companies/GetCurrentLoggedInUser")]
        Task<HttpResponseMessage> GetCurrentLoggedInUser(CancellationToken cancellationToken);


        /// <summary>
        /// page is nullable, unlike the other paged calls. Here size and ascending are sent under
        /// their own names.
        /// </summary>
        [Get("/api/UserProfile/GetPointLogs?page={page}&size={size}&filter={filter}&orderBy={orderBy}&ascending={ascending}")]
        Task<HttpResponseMessage> GetPointsLogs([AliasAs("page")] int? page, [AliasAs("size")] int size, [AliasAs("filter")] string filter, [AliasAs("orderBy")] string orderBy, [AliasAs("ascending")] bool ascending, CancellationToken cancellationToken);
    }
}
