using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Refit;
using LorroTix.Models;
using System.Diagnostics.CodeAnalysis;

namespace LorroTix.Api.Interface
{
    /// <summary>
    /// Sign-up and password recovery declare no Authorization header, unlike login.
    /// </summary>
    [ExcludeFromCodeCoverage]
    [Headers("Content-Type: application/json")]
    public interface IAuthenticateEndPoint
    {
        /// <summary>
        /// Returns the raw response, so a rejected login does not throw; check the status code
        /// before reading content.
        /// </summary>
        [Post("/api/auth/login")]
        [Headers("Authorization: Bearer")]
        Task<HttpResponseMessage> AuthLogin(AuthenticationRequest request, CancellationToken cancellationToken = default);

        [Post("/api/auth/signup")]
        Task<HttpResponseMessage> AuthSignup(Registration request, CancellationToken cancellationToken = default);

        [Post("/api/account/forgot-password")]
        Task<HttpResponseMessage> ForgotPassword(ForgotPaswordModel request, CancellationToken cancellationToken = default);
    }
}
