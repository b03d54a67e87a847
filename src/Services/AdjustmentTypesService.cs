/*
 * Wraps the adjustment-types endpoint of the remote API. Each method builds one call through the
 * ApiManager at user-initiated priority and scopes it by the active company setting. It then hands
 * the resulting HTTP task to the generic repository, which turns the reply into a ResponseModel.
 * Every method takes the same three steps in order: start the request with RemoteRequestAsync,
 * record a fresh CancellationTokenSource in the manager's runningTasks under that task's Id, then
 * await the repository. No state is kept between calls beyond the endpoint manager created in the
 * constructor.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using LorroTix.Api.Core;
using LorroTix.Api.Interface;
using LorroTix.Enumerations;
using LorroTix.Models;
using LorroTix.Services.Interface;

namespace LorroTix.Services
{
    public class AdjustmentTypesService : IAdjustmentTypesService
    {
        private readonly IGenericRepository _genericRepository;
        private readonly ISettingsService _settingsService;
        /// <summary>
        /// Created once per service instance; its api and runningTasks members are used by every
        /// method below.
        /// </summary>
        private readonly ApiManager<IAdjustmentTypesEndPoint> adjustmentTypesEndPoint;

        public AdjustmentTypesService(IGenericRepository genericRepository, ISettingsService settingsService)
        {
            _genericRepository = genericRepository;
            _settingsService = settingsService;
            adjustmentTypesEndPoint = new ApiManager<IAdjustmentTypesEndPoint>();
        }

        /// <summary>
        /// Fetches one page of adjustment types. The page number, page size, sort column, sort
        /// direction and filter pass straight through to the endpoint, and the repository reads the
        /// body as a paginated list.
        /// </summary>
        public async Task<ResponseModel<AdjustmentTypes>> GetAllAdjustmentTypes(int page, int pageSize, string orderBy, bool ascsorting, string filter)
        {
            var cts = new CancellationTokenSource();
            Task<HttpResponseMessage> response = adjustmentTypesEndPoint.RemoteRequestAsync(
                                                adjustmentTypesEndPoint.api.GetApi(Fusillade.Priority.UserInitiated).GetAdjustmentTypesPaginated(page, pageSize, orderBy, ascsorting, _settingsService.ActiveCompanySetting, filter, default(CancellationToken)));
            // Registered while the request is in flight and keyed by the request task's Id; the
            // call itself was given default(CancellationToken).
            adjustmentTypesEndPoint.runningTasks.Add(response.Id, cts);
            return await _genericRepository.GetAsyncPaginatedList<AdjustmentTypes>(response);
        }

        public async Task<ResponseModel<AdjustmentTypes>> AddAdjustmentTypes(AdjustmentTypes model)
        {
            var cts = new CancellationTokenSource();
            Task<HttpResponseMessage> response = adjustmentTypesEndPoint.RemoteRequestAsync(
                                                 adjustmentTypesEndPoint.api.GetApi(Fusillade.Priority.UserInitiated).AddAdjustmentTypes(model, _settingsService.ActiveCompanySetting, default(CancellationToken)));
            adjustmentTypesEndPoint.runningTasks.Add(response.Id, cts);
            // ReturnType.Model tells the repository to read the reply as a single AdjustmentTypes
            // rather than a list.
            return await _genericRepository.PostAsync<AdjustmentTypes>(response, ReturnType.Model);
        }

        public async Task<ResponseModel<AdjustmentTypes>> EditAdjustmentTypes(AdjustmentTypes model)
        {
            var cts = new CancellationTokenSource();
            Task<HttpResponseMessage> response = adjustmentTypesEndPoint.RemoteRequestAsync(
                                                 adjustmentTypesEndPoint.api.GetApi(Fusillade.Priority.UserInitiated).EditAdjustmentTypes(model, model.Id, _settingsService.ActiveCompanySetting, default(CancellationToken)));
            adjustmentTypesEndPoint.runningTasks.Add(response.Id, cts);
            return await _genericRepository.PutAsync<AdjustmentTypes>(response, ReturnType.Model);
        }

        /// <summary>
        /// Deletes by id under the active company; the repository's DeleteAsync shapes the
        /// ResponseModel that comes back.
        /// </summary>
        public async Task<ResponseModel<AdjustmentTypes>> DeleteAdjustmentTypes(int id)
        {
            var cts = new CancellationTokenSource();
            Task<HttpResponseMessage> response = adjustmentTypesEndPoint.RemoteRequestAsync(
                                                 adjustmentTypesEndPoint.api.GetApi(Fusillade.Priority.UserInitiated).DeleteAdjustmentType(_settingsService.ActiveCompanySetting, id, default(CancellationToken)));
            adjustmentTypesEndPoint.runningTasks.Add(response.Id, cts);
            return await _genericRepository.DeleteAsync<AdjustmentTypes>(response);
        }

        /// <summary>
        /// Only model.Id is read from the argument; its other fields are ignored.
        /// </summary>
        public async Task<ResponseModel<AdjustmentTypes>> GetAdjustmentTypeById(AdjustmentTypes model)
        {
            var cts = new CancellationTokenSource();
            Task<HttpResponseMessage> response = adjustmentTypesEndPoint.RemoteRequestAsync(
                                                 adjustmentTypesEndPoint.api.GetApi(Fusillade.Priority.UserInitiated).GetAdjustmentTypeById(_settingsService.ActiveCompanySetting, model.Id, default(CancellationToken)));
            adjustmentTypesEndPoint.runningTasks.Add(response.Id, cts);
            return await _genericRepository.GetAsync<AdjustmentTypes>(response);
        }

        /// <summary>
        /// Unpaged variant that returns every adjustment type for the active company as a list
        /// through GetAsyncList.
        /// </summary>
        public async Task<ResponseModel<AdjustmentTypes>> GetAdjustmentTypes()
        {
            var cts = new CancellationTokenSource();
            Task<HttpResponseMessage> response = adjustmentTypesEndPoint.RemoteRequestAsync(
                                                 adjustmentTypesEndPoint.api.GetApi(Fusillade.Priority.UserInitiated).GetAdjustmentTypes(_settingsService.ActiveCompanySetting, default(CancellationToken)));
            adjustmentTypesEndPoint.runningTasks.Add(response.Id, cts);
            return await _genericRepository.GetAsyncList<AdjustmentTypes>(response);
        }
    }
}
