/*
 * Handles sign-in, sign-up and password reset against the remote API, plus a local check of
 * whether a token is stored. Unlike the data services, these calls send no company or branch
 * settings. Each request is started, registered with a CancellationTokenSource in runningTasks
 * under its task Id, and parsed by the generic repository's two-type PostAsync into the given
 * response type.
 */
using LorroTix.Api.Core;
using LorroTix.Api.Interface;
using LorroTix.Enumerations;
using LorroTix.Models;
using LorroTix.Services.Interface;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace LorroTix.Services
{
    public class AuthenticationService : IAuthenticationService
    {
        private readonly IGenericRepository _genericRepository;
        private readonly ISettingsService _settingsService;
        private readonly ApiManager<IAuthenticateEndPoint> authenticateEndpoint;

        public AuthenticationService(IGenericRepository genericRepository, ISettingsService settingsService)
        {
            _genericRepository = genericRepository;
            _settingsService = settingsService;
            authenticateEndpoint = new ApiManager<IAuthenticateEndPoint>();
        }

        /// <summary>
        /// True whenever JWTTokenSetting is non-null and non-empty; the token is not checked for
        /// expiry or validity here.
        /// </summary>
        public bool IsUserAuthenticated()
        {
            return !string.IsNullOrEmpty(_settingsService.JWTTokenSetting);
        }
        public async Task<ResponseModel<AuthenticationResponse>> Authenticate(string email, string password)
        {
            // The credentials are wrapped in an AuthenticationRequest body. Nothing is validated
            // before sending, so empty values still reach the server.
            var model = new AuthenticationRequest
            {
                Email = email,
                Password = password
            };
            var cts = new CancellationTokenSource();
            Task<HttpResponseMessage> response = authenticateEndpoint.RemoteRequestAsync(
                                                 authenticateEndpoint.api.GetApi(Fusillade.Priority.UserInitiated).AuthLogin(model, default(CancellationToken)));
            authenticateEndpoint.runningTasks.Add(response.Id, cts);
            // The second type argument sets the ResponseModel's payload type, here
            // AuthenticationResponse.
            return await _genericRepository.PostAsync<AuthenticationRequest,AuthenticationResponse>(response);
        }
        public async Task<ResponseModel<AuthenticationResponse>> Register(Registration reg)
        {
            var cts = new CancellationTokenSource();
            Task<HttpResponseMessage> response = authenticateEndpoint.RemoteRequestAsync(
                                                 authenticateEndpoint.api.GetApi(Fusillade.Priority.UserInitiated).AuthSignup(reg, default(CancellationToken)));
            authenticateEndpoint.runningTasks.Add(response.Id, cts);
            return await _genericRepository.PostAsync<Registration, AuthenticationResponse>(response);
        }

        public async Task<ResponseModel<object>> ForgotPassword(ForgotPaswordModel reg)
        {
            var cts = new CancellationTokenSource();
            Task<HttpResponseMessage> response = authenticateEndpoint.RemoteRequestAsync(
                                                 authenticateEndpoint.api.GetApi(Fusillade.Priority.UserInitiated).ForgotPassword(reg, default(CancellationToken)));
            authenticateEndpoint.runningTasks.Add(response.Id, cts);
            // The reply is parsed as object, so callers get no typed payload from a reset request.
            return await _genericRepository.PostAsync<ForgotPaswordModel, object>(response);
        }
    }
}
