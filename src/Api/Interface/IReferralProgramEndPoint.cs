/*
 * Declares a Refit client for the current user's referral points and identity. Unlike the document
 * clients, these routes carry no company or branch, and each call returns a raw
 * HttpResponseMessage.
 */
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
        [Get("/api/UserProfile/CurrentPointsInfo")]
        Task<HttpResponseMessage> GetCurrentPointsInfo(CancellationToken cancellationToken);

        [Post("/api/companies/GetCurrentLoggedInUser")]
        Task<HttpResponseMessage> GetCurrentLoggedInUser(CancellationToken cancellationToken);

        /// <summary>
        /// Query values are filled into the template by name, and page is the only nullable
        /// argument.
        /// </summary>
        [Get("/api/UserProfile/GetPointLogs?page={page}&size={size}&filter={filter}&orderBy={orderBy}&ascending={ascending}")]
        [QueryUriFormat(UriFormat.Unescaped)]
        Task<HttpResponseMessage> GetPointsLogs(int? page, int size, string filter, string orderBy, bool ascending, CancellationToken cancellationToken);

    }
}
