/*
 * Wraps the server's transfer-in endpoints, plus two transfer-out lookups, behind async methods
 * that return ResponseModel results. Every method follows the same steps: create a
 * CancellationTokenSource, call the endpoint with the active company and branch from settings and
 * the token, pass that call to RemoteRequestAsync, record the token source in runningTasks under
 * the task's Id, then await the repository helper that matches the HTTP verb. Company and branch
 * are read from settings on every call, so changing them redirects later requests without
 * rebuilding the service.
 */
using Newtonsoft.Json;
using LorroTix.Api.Core;
using LorroTix.Api.Interface;
using LorroTix.Enumerations;
using LorroTix.Models;
using LorroTix.Services.Interface;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms.Extended;

namespace LorroTix.Services
{
    public class TransferInService : ITransferInService
    {
        private readonly IGenericRepository _genericRepository;
        private readonly ISettingsService _settingsService;
        /// <summary>
        /// Serves all transfer-in calls and also the filtered transfer-out search. The transfer-out
        /// manager below is used only by GetTransferOut(int).
        /// </summary>
        private readonly ApiManager<ITransferInEndPoint> TransferInEndPoint;
        private readonly ApiManager<ITransferOutEndPoint> transferOutEndPoint;

        public TransferInService(IGenericRepository genericRepository, ISettingsService settingsService)
        {
            _genericRepository = genericRepository;
            _settingsService = settingsService;
            TransferInEndPoint = new ApiManager<ITransferInEndPoint>();
            transferOutEndPoint = new ApiManager<ITransferOutEndPoint>();
        }

        public async Task<ResponseModel<TransferIn>> DeleteTransferIn(int Id)
        {
            // The token source is registered before the await, so the entry is already in
            // runningTasks while the request is pending. The result is handed to DeleteAsync typed
            // as TransferIn.
            var cts = new CancellationTokenSource();
            var task = TransferInEndPoint.RemoteRequestAsync(TransferInEndPoint.api.GetApi().DeleteTransferIns(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, Id, cts.Token));
            TransferInEndPoint.runningTasks.Add(task.Id, cts);
            return await _genericRepository.DeleteAsync<TransferIn>(task);
        }


        /// <summary>
        /// Paging, sort column, sort direction and filter are forwarded unchanged, and
        /// GetAsyncPaginatedList wraps the page in a ResponseModel.
        /// </summary>
        public async Task<ResponseModel<TransferIn>> GetAllTransferIns(int page, int PageSize, string orderBy, bool ascsorting, string filter)
        {
            var cts = new CancellationTokenSource();
            var task = TransferInEndPoint.RemoteRequestAsync(TransferInEndPoint.api.GetApi().GetTransferInsPaginated(page, PageSize, orderBy, ascsorting, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, filter, cts.Token));
            TransferInEndPoint.runningTasks.Add(task.Id, cts);
            return await _genericRepository.GetAsyncPaginatedList<Models.TransferIn>(task);
        }

        /// <summary>
        /// Asks the server for the next document number and reads the reply through
        /// GetJsonResultAsync rather than the plain Get helper.
        /// </summary>
        public async Task<ResponseModel<TransferIn>> GetProposedNumber()
        {
            var cts = new CancellationTokenSource();
            var task = TransferInEndPoint.RemoteRequestAsync(TransferInEndPoint.api.GetApi().GetProposedNumber(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, cts.Token));
            TransferInEndPoint.runningTasks.Add(task.Id, cts);
            return await _genericRepository.GetJsonResultAsync<Models.TransferIn>(task);
        }

        /// <summary>
        /// Despite the Get name, the result goes through PostAsync with ReturnType.ModelList, typed
        /// as string.
        /// </summary>
        public async Task<ResponseModel<string>> GetSeries()
        {
            var cts = new CancellationTokenSource();
            var task = TransferInEndPoint.RemoteRequestAsync(TransferInEndPoint.api.GetApi().GetSeries(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, cts.Token));
            TransferInEndPoint.runningTasks.Add(task.Id, cts);
            return await _genericRepository.PostAsync<string>(task, ReturnType.ModelList);
        }

        public async Task<ResponseModel<TransferIn>> AddTransferIn(TransferIn model)
        {
            var cts = new CancellationTokenSource();
            var task = TransferInEndPoint.RemoteRequestAsync(TransferInEndPoint.api.GetApi().AddTransferIns(model, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, cts.Token));
            TransferInEndPoint.runningTasks.Add(task.Id, cts);
            return await _genericRepository.PostAsync<Models.TransferIn>(task, ReturnType.Model);
        }

        /// <summary>
        /// The id travels both inside the model and as a separate argument. The reply is read by
        /// PutAsync as a single model.
        /// </summary>
        public async Task<ResponseModel<TransferIn>> EditTransferIn(TransferIn model)
        {
            var cts = new CancellationTokenSource();
            var task = TransferInEndPoint.RemoteRequestAsync(TransferInEndPoint.api.GetApi().EditTransferIns(model, model.Id, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, cts.Token));
            TransferInEndPoint.runningTasks.Add(task.Id, cts);
            return await _genericRepository.PutAsync<Models.TransferIn>(task, ReturnType.Model);
        }

        /// <summary>
        /// Only model.Id is read from the argument.
        /// </summary>
        public async Task<ResponseModel<TransferIn>> GetTransferIn(TransferIn model)
        {
            var cts = new CancellationTokenSource();
            var task = TransferInEndPoint.RemoteRequestAsync(TransferInEndPoint.api.GetApi().GetTransferIns(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, model.Id, cts.Token));
            TransferInEndPoint.runningTasks.Add(task.Id, cts);
            return await _genericRepository.GetAsync<Models.TransferIn>(task);
        }

        /// <summary>
        /// allowOutOfStock defaults to false and is forwarded to the endpoint. Unlike the update
        /// and revise calls, this creates through PostAsync.
        /// </summary>
        public async Task<ResponseModel<TransferIn>> AddAndApproveTransferIn(TransferIn model, bool allowOutOfStock = false)
        {
            var cts = new CancellationTokenSource();
            var task = TransferInEndPoint.RemoteRequestAsync(TransferInEndPoint.api.GetApi().AddAndApproveTransferIns(model, allowOutOfStock, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, cts.Token));
            TransferInEndPoint.runningTasks.Add(task.Id, cts);
            var jsonStr = JsonConvert.SerializeObject(model);
            return await _genericRepository.PostAsync<Models.TransferIn>(task, ReturnType.Model);
        }

        /// <summary>
        /// Sends the model and its Id, like EditTransferIn, and reads the reply through PutAsync.
        /// </summary>
        public async Task<ResponseModel<TransferIn>> UpdateAndApproveTransferIn(TransferIn model, bool allowOutOfStock = false)
        {
            var cts = new CancellationTokenSource();
            var task = TransferInEndPoint.RemoteRequestAsync(TransferInEndPoint.api.GetApi().UpdateAndApproveTransferIns(model, allowOutOfStock, model.Id, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, cts.Token));
            TransferInEndPoint.runningTasks.Add(task.Id, cts);
            var jsonStr = JsonConvert.SerializeObject(model);
            return await _genericRepository.PutAsync<Models.TransferIn>(task, ReturnType.Model);
        }

        /// <summary>
        /// No separate id is passed, so the endpoint receives only what the model itself carries.
        /// </summary>
        public async Task<ResponseModel<TransferIn>> ReviseTransferIn(TransferIn model, bool allowOutOfStock = false)
        {
            var cts = new CancellationTokenSource();
            var task = TransferInEndPoint.RemoteRequestAsync(TransferInEndPoint.api.GetApi().ReviseTransferIns(model, allowOutOfStock, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, cts.Token));
            TransferInEndPoint.runningTasks.Add(task.Id, cts);
            var jsonStr = JsonConvert.SerializeObject(model);
            return await _genericRepository.PutAsync<Models.TransferIn>(task, ReturnType.Model);
        }

        /// <summary>
        /// Status changes go through PatchAsync and come back typed as object rather than
        /// TransferIn.
        /// </summary>
        public async Task<ResponseModel<object>> MarkAsPendingTransferIn(int id)
        {
            var cts = new CancellationTokenSource();
            var task = TransferInEndPoint.RemoteRequestAsync(TransferInEndPoint.api.GetApi().MarkAsPendingTransferIns(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, id, cts.Token));
            TransferInEndPoint.runningTasks.Add(task.Id, cts);
            return await _genericRepository.PatchAsync<object>(task);
        }

        public async Task<ResponseModel<object>> MarkAsVoidTransferIn(int id)
        {
            var cts = new CancellationTokenSource();
            var task = TransferInEndPoint.RemoteRequestAsync(TransferInEndPoint.api.GetApi().MarkAsVoidTransferIns(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, id, cts.Token));
            TransferInEndPoint.runningTasks.Add(task.Id, cts);
            return await _genericRepository.PatchAsync<object>(task);
        }

        /// <summary>
        /// Looks up transfer-outs through the transfer-in endpoint, filtered by text and an
        /// optional fromId and toId range. Either bound may be null, and the result is a list.
        /// </summary>
        public async Task<ResponseModel<TransferOut>> GetTransferOut(string filter, int? fromId, int? toId)
        {
            var cts = new CancellationTokenSource();
            var task = TransferInEndPoint.RemoteRequestAsync(TransferInEndPoint.api.GetApi().GetTransferOutFilter(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, filter, fromId, toId, cts.Token));
            TransferInEndPoint.runningTasks.Add(task.Id, cts);
            return await _genericRepository.GetAsyncList<Models.TransferOut>(task);
        }

        /// <summary>
        /// Overload that fetches a single transfer-out by id through the transfer-out manager, so
        /// its token source is registered in that manager's runningTasks, not the transfer-in one.
        /// </summary>
        public async Task<ResponseModel<TransferOut>> GetTransferOut(int id)
        {
            var cts = new CancellationTokenSource();
            var task = transferOutEndPoint.RemoteRequestAsync(transferOutEndPoint.api.GetApi().GetTransferOut(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, id, cts.Token));
            transferOutEndPoint.runningTasks.Add(task.Id, cts);
            return await _genericRepository.GetAsync<Models.TransferOut>(task);
        }
    }
}
