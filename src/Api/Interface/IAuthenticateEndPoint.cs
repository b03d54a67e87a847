/*
 * Declares a Refit client for login, registration and password requests, each POSTed as a JSON
 * body to routes outside any company path.
 */
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Refit;
using LorroTix.Models;

namespace LorroTix.Api.Interface
{
    [Headers("Content-Type: application/json")]
    public interface IAuthenticateEndPoint
    {
        /// <summary>
        /// Login and register add the Mobile and X-APP-ID headers on top of the interface-level
        /// content type, while the password request sends neither.
        /// </summary>
        [Post("/api/auth/Login")]
        [Headers("Mobile: true", "X-APP-ID: YOUR-APP-ID")]
        Task<HttpResponseMessage> AuthLogin([Body] AuthenticationRequest request, CancellationToken cancellationToken = default);

        [Post("/api/auth/Register")]
        [Headers("Mobile: true", "X-APP-ID: YOUR-APP-ID")]
        Task<HttpResponseMessage> AuthSignup([Body] Registration request, CancellationToken cancellationToken = default);

        [Post("/api/auth/RequestPassword")]
        Task<HttpResponseMessage> ForgotPassword([Body] ForgotPaswordModel request, CancellationToken cancellationToken = default);
    }
}
