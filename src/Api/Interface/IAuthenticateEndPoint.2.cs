using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using LorroTix.Models;
using Refit;

namespace LorroTix.Api.Interface
{
    public interface IAuthenticateEndPoint
    {
        /// <summary>
        /// Only login and register send the Mobile and X-APP-ID headers; ForgotPassword goes out
        /// without them. None of these auth routes has a company segment.
        /// </summary>
        [Headers("Mobile: true", "X-APP-ID: YOUR-APP-ID")]
        [Post("/api/auth/Login")]
        Task<HttpResponseMessage> AuthLogin([Body] AuthenticationRequest request, CancellationToken cancellationToken);


        [Headers("Mobile: true", "X-APP-ID: YOUR-APP-ID")]
        [Post("/api/auth/Register")]
        Task<HttpResponseMessage> AuthSignup([Body] Registration request, CancellationToken cancellationToken);


        [Post("/api/auth/RequestPassword")]
        Task<HttpResponseMessage> ForgotPassword([Body] ForgotPaswordModel request, CancellationToken cancellationToken);

    }
}
