using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Fusillade;
using LorroTix.Helper;
using LorroTix.Models;
using LorroTix.Services.Interface;
using Newtonsoft.Json;
using Refit;
using Xamarin.Forms;

namespace LorroTix.Api.Core
{
    /// <summary>
    /// Builds the Refit client for T over an HttpClient on the server address setting, with the
    /// headers ViewModelBase.client sends: the Bearer token, and while a token is stored the
    /// local offset, the app version and the app id. Settings are read at each GetApi, so a
    /// sign-in or a new server address applies to the next call.
    /// </summary>
    public class ApiService<T>
    {
        static readonly HttpMessageHandler handler = new HttpClientHandler();

        readonly ISettingsService _settingsService = new SettingsService();

        readonly RefitSettings refitSettings;

        public ApiService()
        {
            refitSettings = new RefitSettings(new NewtonsoftJsonContentSerializer(new JsonSerializerSettings()))
            {
                AuthorizationHeaderValueGetter = (request, cancellationToken) => new ValueTask<string>(_settingsService.JWTTokenSetting)
            };
        }

        /// <summary>
        /// The priority is taken as the callers give it; every priority goes out on its own
        /// client straight away.
        /// </summary>
        public T GetApi(Priority priority = Priority.UserInitiated)
        {
            var httpClient = new HttpClient(handler, false)
            {
                BaseAddress = new Uri(_settingsService.ServerAddressSetting)
            };
            if (!String.IsNullOrEmpty(_settingsService.JWTTokenSetting))
            {
                httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", _settingsService.JWTTokenSetting);
                httpClient.DefaultRequestHeaders.Add("LocalDateTimeOffset", (TimeZoneInfo.Local.GetUtcOffset(DateTime.UtcNow).TotalMinutes * -1).ToString());
                httpClient.DefaultRequestHeaders.Add("MobileAppVersion", DependencyService.Get<IAppVersion>().GetVersion());
                httpClient.DefaultRequestHeaders.Add("X-APP-ID", "YOUR-APP-ID");
            }
            return RestService.For<T>(httpClient, refitSettings);
        }
    }
}
