/*
 * Wraps the remote vendor refund endpoints for the paginated list, creating, editing, approving,
 * revising, changing status, proposed numbers, series, fetching by id and deleting. Each method
 * creates a new CancellationTokenSource, builds the endpoint call with the active company and
 * branch from ISettingsService, stores the token in the ApiManager's runningTasks keyed by the
 * request's Id, and then hands the request to the IGenericRepository method that fits the HTTP
 * verb and the expected result. Calls share no state beyond that ApiManager and its runningTasks
 * collection.
 */
using Newtonsoft.Json;
using LorroTix.Api.Core;
using LorroTix.Api.Interface;
using LorroTix.Enumerations;
using LorroTix.Models;
using LorroTix.Services.Interface;
using System.Threading;
using System.Threading.Tasks;

namespace LorroTix.Services
{
    public class VendorRefundService : IVendorRefundService
    {
        private readonly IGenericRepository _genericRepository;
        private readonly ISettingsService _settingsService;
        /// <summary>
        /// Built once per service instance in the constructor; every method reaches the refund API
        /// and registers its token through this one manager.
        /// </summary>
        private readonly ApiManager<IVendorRefundEndPoint> vendorRefundEndPoint;

        public VendorRefundService(IGenericRepository genericRepository, ISettingsService settingsService)
        {
            _genericRepository = genericRepository;
            _settingsService = settingsService;
            vendorRefundEndPoint = new ApiManager<IVendorRefundEndPoint>();
        }

        /// <summary>
        /// Paging, ordering and filter arguments pass straight through, while company and branch
        /// come from the settings at the moment of the call; GetAsyncPaginatedList turns the reply
        /// into the paged result.
        /// </summary>
        public async Task<ResponseModel<VendorRefund>> GetAllVendorRefund(int page, int pageSize, string orderBy, bool ascsorting, string filter)
        {
            var token = new CancellationTokenSource();
            // Every request in this service is sent at Fusillade's UserInitiated priority, meant
            // for calls a user is actively waiting on.
            var request = vendorRefundEndPoint.RemoteRequestAsync(vendorRefundEndPoint.api.GetApi(Fusillade.Priority.UserInitiated).GetVendorRefundPaginated(page, pageSize, orderBy, ascsorting, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, filter, token.Token));
            // Registration has to come after RemoteRequestAsync, because the key is the Id of the
            // task that call returns.
            vendorRefundEndPoint.runningTasks.Add(request.Id, token);
            return await _genericRepository.GetAsyncPaginatedList<VendorRefund>(request);
        }

        /// <summary>
        /// Posts the full model with no separate id argument, and reads the reply back as one
        /// VendorRefund through ReturnType.Model.
        /// </summary>
        public async Task<ResponseModel<VendorRefund>> AddVendorRefund(VendorRefund model)
        {
            var jsonToSend = JsonConvert.SerializeObject(model);
            var token = new CancellationTokenSource();
            var request = vendorRefundEndPoint.RemoteRequestAsync(vendorRefundEndPoint.api.GetApi(Fusillade.Priority.UserInitiated).AddVendorRefund(model, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, token.Token));
            vendorRefundEndPoint.runningTasks.Add(request.Id, token);
            return await _genericRepository.PostAsync<VendorRefund>(request, ReturnType.Model);
        }

        /// <summary>
        /// The endpoint gets model.Id as an extra argument before company and branch, so the model
        /// must already hold the id of the refund being edited, and the reply goes through
        /// PutAsync.
        /// </summary>
        public async Task<ResponseModel<VendorRefund>> EditVendorRefund(VendorRefund model)
        {
            var token = new CancellationTokenSource();
            var request = vendorRefundEndPoint.RemoteRequestAsync(vendorRefundEndPoint.api.GetApi(Fusillade.Priority.UserInitiated).EditVendorRefund(model, model.Id, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, token.Token));
            vendorRefundEndPoint.runningTasks.Add(request.Id, token);
            return await _genericRepository.PutAsync<VendorRefund>(request, ReturnType.Model);
        }
        /// <summary>
        /// Same argument list as AddVendorRefund but a different endpoint; the reply is posted and
        /// read back as a single model.
        /// </summary>
        public async Task<ResponseModel<VendorRefund>> AddAndApproveVendorRefund(VendorRefund model)
        {
            var token = new CancellationTokenSource();
            var request = vendorRefundEndPoint.RemoteRequestAsync(vendorRefundEndPoint.api.GetApi(Fusillade.Priority.UserInitiated).AddAndApproveVendorRefund(model, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, token.Token));
            vendorRefundEndPoint.runningTasks.Add(request.Id, token);
            var jsonToSend = JsonConvert.SerializeObject(model);
            return await _genericRepository.PostAsync<VendorRefund>(request, ReturnType.Model);
        }
        /// <summary>
        /// Passes model.Id alongside the body like EditVendorRefund and uses PutAsync, but targets
        /// the update-and-approve endpoint.
        /// </summary>
        public async Task<ResponseModel<VendorRefund>> UpdateAndApproveVendorRefund(VendorRefund model)
        {
            var token = new CancellationTokenSource();
            var request = vendorRefundEndPoint.RemoteRequestAsync(vendorRefundEndPoint.api.GetApi(Fusillade.Priority.UserInitiated).UpdateAndApproveVendorRefund(model, model.Id, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, token.Token));
            vendorRefundEndPoint.runningTasks.Add(request.Id, token);
            var jsonToSend = JsonConvert.SerializeObject(model);
            return await _genericRepository.PutAsync<VendorRefund>(request, ReturnType.Model);
        }
        /// <summary>
        /// Goes through PutAsync with no separate id argument, so the endpoint relies on whatever
        /// id the model body holds.
        /// </summary>
        public async Task<ResponseModel<VendorRefund>> ReviseVendorRefund(VendorRefund model)
        {
            var token = new CancellationTokenSource();
            var request = vendorRefundEndPoint.RemoteRequestAsync(vendorRefundEndPoint.api.GetApi(Fusillade.Priority.UserInitiated).ReviseVendorRefund(model, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, token.Token));
            vendorRefundEndPoint.runningTasks.Add(request.Id, token);
            var jsonToSend = JsonConvert.SerializeObject(model);
            return await _genericRepository.PutAsync<VendorRefund>(request, ReturnType.Model);
        }
        /// <summary>
        /// Status changes send only the id, placed after company and branch, which is the reverse
        /// of the edit calls where the id comes first. They go through PatchAsync with an object
        /// result, so no typed refund comes back.
        /// </summary>
        public async Task<ResponseModel<object>> MarkAsPendingVendorRefund(int id)
        {
            var token = new CancellationTokenSource();
            var request = vendorRefundEndPoint.RemoteRequestAsync(vendorRefundEndPoint.api.GetApi(Fusillade.Priority.UserInitiated).MarkAsPendingVendorRefund(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, id, token.Token));
            vendorRefundEndPoint.runningTasks.Add(request.Id, token);
            return await _genericRepository.PatchAsync<object>(request);
        }

        /// <summary>
        /// Differs from the pending call only in the endpoint it targets.
        /// </summary>
        public async Task<ResponseModel<object>> MarkAsApprovedVendorRefund(int id)
        {
            var token = new CancellationTokenSource();
            var request = vendorRefundEndPoint.RemoteRequestAsync(vendorRefundEndPoint.api.GetApi(Fusillade.Priority.UserInitiated).MarkAsApprovedVendorRefund(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, id, token.Token));
            vendorRefundEndPoint.runningTasks.Add(request.Id, token);
            return await _genericRepository.PatchAsync<object>(request);
        }
        /// <summary>
        /// Same shape as the other two status calls, aimed at the void endpoint.
        /// </summary>
        public async Task<ResponseModel<object>> MarkAsVoidVendorRefund(int id)
        {
            var token = new CancellationTokenSource();
            var request = vendorRefundEndPoint.RemoteRequestAsync(vendorRefundEndPoint.api.GetApi(Fusillade.Priority.UserInitiated).MarkAsVoidVendorRefund(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, id, token.Token));
            vendorRefundEndPoint.runningTasks.Add(request.Id, token);
            return await _genericRepository.PatchAsync<object>(request);
        }

        /// <summary>
        /// Needs only company and branch, and reads the reply through GetJsonResultAsync instead of
        /// GetAsync, typed as VendorRefund.
        /// </summary>
        public async Task<ResponseModel<VendorRefund>> GetProposedNumber()
        {
            var token = new CancellationTokenSource();
            var request = vendorRefundEndPoint.RemoteRequestAsync(vendorRefundEndPoint.api.GetApi(Fusillade.Priority.UserInitiated).GetProposedNumber(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, token.Token));
            vendorRefundEndPoint.runningTasks.Add(request.Id, token);
            return await _genericRepository.GetJsonResultAsync<VendorRefund>(request);
        }
        /// <summary>
        /// Uses PostAsync with ReturnType.ModelList rather than ReturnType.Model, with the result
        /// typed as string.
        /// </summary>
        public async Task<ResponseModel<string>> GetSeries()
        {
            var token = new CancellationTokenSource();
            var request = vendorRefundEndPoint.RemoteRequestAsync(vendorRefundEndPoint.api.GetApi(Fusillade.Priority.UserInitiated).GetSeries(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, token.Token));
            vendorRefundEndPoint.runningTasks.Add(request.Id, token);
            return await _genericRepository.PostAsync<string>(request, ReturnType.ModelList);
        }

        /// <summary>
        /// Loads one refund by id for the active company and branch through the repository's
        /// GetAsync reader.
        /// </summary>
        public async Task<ResponseModel<VendorRefund>> GetVendorRefund(int id)
        {
            var token = new CancellationTokenSource();
            var request = vendorRefundEndPoint.RemoteRequestAsync(vendorRefundEndPoint.api.GetApi(Fusillade.Priority.UserInitiated).GetVendorRefund(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, id, token.Token));
            vendorRefundEndPoint.runningTasks.Add(request.Id, token);
            return await _genericRepository.GetAsync<VendorRefund>(request);
        }

        /// <summary>
        /// Deletes the refund with the given id under the active company and branch through
        /// DeleteAsync, typing the response as VendorRefund.
        /// </summary>
        public async Task<ResponseModel<VendorRefund>> DeleteVendorRefunds(int id)
        {
            var token = new CancellationTokenSource();
            var request = vendorRefundEndPoint.RemoteRequestAsync(vendorRefundEndPoint.api.GetApi(Fusillade.Priority.UserInitiated).DeleteVendorRefund(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, id, token.Token));
            vendorRefundEndPoint.runningTasks.Add(request.Id, token);
            return await _genericRepository.DeleteAsync<VendorRefund>(request);
        }
    }
}
