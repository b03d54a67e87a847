using LorroTix.Models;
using System;
using System.Threading.Tasks;
using Refit;
using System.Net.Http;
using System.Threading;

namespace LorroTix.Api.Interface
{
    public interface IReferralProgramEndPoint
    {
        [Get("/api/ReferralProgram/GetCurrentPointsInfo")]
        Task<HttpResponseMessage> GetCurrentPointsInfo(CancellationToken cancellationToken);

        [Get("/api/ReferralProgram/GetCurrentLoggedInUser")]
        Task<HttpResponseMessage> GetCurrentLoggedInUser(CancellationToken cancellationToken);

        /// <summary>
        /// Refit leaves a null page out of the query entirely, while size and ascending are always
        /// sent.
        /// </summary>
        [Get("/api/ReferralProgram/GetPointsLogs")]
        [QueryUriFormat(UriFormat.Unescaped)]
        Task<HttpResponseMessage> GetPointsLogs(int? page, int size, string filter, string orderBy, bool ascending, CancellationToken cancellationToken);

    }
}
