/*
 * Reads dimension lists from the remote dimension API: active dimensions matching a filter, detail
 * group A, detail group B and master groups. Each call passes both the active company and the
 * branch setting and starts the request with a fresh cancellation token. It records the token
 * source in the endpoint manager's runningTasks under the request's Id, then lets GetAsyncList
 * read the reply into a ResponseModel<Dimension>. Nothing is cached, so every call goes to the
 * server.
 */
using System.Net.Http;
using LorroTix.Api.Core;
using LorroTix.Api.Interface;
using LorroTix.Enumerations;
using LorroTix.Models;
using LorroTix.Services.Interface;
using LorroTix.SQLLIteDB;
using System;
using System.Threading.Tasks;
using System.Threading;

namespace LorroTix.Services
{
    internal class DimensionService : IDimensionService
    {
        private readonly IGenericRepository _genericRepository;

        private readonly ISettingsService _settingsService;

        private readonly ApiManager<IDimensionEndPoint> dimensionEndPoint;


        public DimensionService(IGenericRepository genericRepository, ISettingsService settingsService)
        {
            _genericRepository = genericRepository;

            _settingsService = settingsService;

            dimensionEndPoint = new ApiManager<IDimensionEndPoint>();
        }

        /// <summary>
        /// filter is passed unchanged, with no local check for null or empty values.
        /// </summary>
        public async Task<ResponseModel<Dimension>> GetAllActiveDimension(string filter)
        {
            var cancellationTokenSource = new CancellationTokenSource();
            var httpResponse = dimensionEndPoint.RemoteRequestAsync<HttpResponseMessage>(dimensionEndPoint.api.GetApi().GetAllActiveDimension(filter, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, cancellationTokenSource.Token));
            dimensionEndPoint.runningTasks.Add(httpResponse.Id, cancellationTokenSource);
            return await _genericRepository.GetAsyncList<Dimension>(httpResponse);
        }

        /// <summary>
        /// Reads through the dimension endpoint and returns items typed as Dimension. It neither
        /// reads nor fills the local table that DetailAGroupService keeps.
        /// </summary>
        public async Task<ResponseModel<Dimension>> GetDetailGroupA()
        {
            var cancellationTokenSource = new CancellationTokenSource();
            var httpResponse = dimensionEndPoint.RemoteRequestAsync<HttpResponseMessage>(dimensionEndPoint.api.GetApi().GetDetailGroupA(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, cancellationTokenSource.Token));
            // Registered before awaiting, so the source is held under the request's Id for as long
            // as the request runs.
            dimensionEndPoint.runningTasks.Add(httpResponse.Id, cancellationTokenSource);
            return await _genericRepository.GetAsyncList<Dimension>(httpResponse);
        }

        /// <summary>
        /// Same shape as GetDetailGroupA; only the endpoint method differs.
        /// </summary>
        public async Task<ResponseModel<Dimension>> GetDetailGroupB()
        {
            var cancellationTokenSource = new CancellationTokenSource();
            var httpResponse = dimensionEndPoint.RemoteRequestAsync<HttpResponseMessage>(dimensionEndPoint.api.GetApi().GetDetailGroupB(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, cancellationTokenSource.Token));
            dimensionEndPoint.runningTasks.Add(httpResponse.Id, cancellationTokenSource);
            return await _genericRepository.GetAsyncList<Dimension>(httpResponse);
        }

        /// <summary>
        /// Also returns Dimension items and uses the same company and branch scoping.
        /// </summary>
        public async Task<ResponseModel<Dimension>> GetMasterGroups()
        {
            var cancellationTokenSource = new CancellationTokenSource();
            var httpResponse = dimensionEndPoint.RemoteRequestAsync<HttpResponseMessage>(dimensionEndPoint.api.GetApi().GetMasterGroups(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, cancellationTokenSource.Token));
            dimensionEndPoint.runningTasks.Add(httpResponse.Id, cancellationTokenSource);
            return await _genericRepository.GetAsyncList<Dimension>(httpResponse);
        }
    }
}
