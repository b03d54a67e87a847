/*
 * Wraps the server's transfer-out endpoints behind async methods returning ResponseModel results,
 * for listing, reading, creating, editing, approving, revising, voiding, marking pending and
 * deleting documents. Each call builds a fresh CancellationTokenSource, sends the active company
 * and branch from settings with the token, starts the request through RemoteRequestAsync,
 * registers the token source in runningTasks under the task's Id, then awaits the repository
 * helper for the HTTP verb. The service holds no other state, so calls are independent and can run
 * in any order.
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
    public class TransferOutService : ITransferOutService
    {
        private readonly IGenericRepository _genericRepository;
        private readonly ISettingsService _settingsService;
        /// <summary>
        /// The only endpoint manager here, so every request's token source is recorded in its
        /// runningTasks.
        /// </summary>
        private readonly ApiManager<ITransferOutEndPoint> transferOutEndPoint;

        public TransferOutService(IGenericRepository genericRepository, ISettingsService settingsService)
        {
            _genericRepository = genericRepository;
            _settingsService = settingsService;
            transferOutEndPoint = new ApiManager<ITransferOutEndPoint>();
        }

        public async Task<ResponseModel<TransferOut>> DeleteTransferOut(int Id)
        {
            // The token source is registered before the await, so it is tracked while the delete
            // is pending. DeleteAsync types the result as TransferOut.
            var cts = new CancellationTokenSource();
            var task = transferOutEndPoint.RemoteRequestAsync(transferOutEndPoint.api.GetApi().DeleteTransferOuts(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, Id, cts.Token));
            transferOutEndPoint.runningTasks.Add(task.Id, cts);
            return await _genericRepository.DeleteAsync<TransferOut>(task);
        }


        /// <summary>
        /// Page number, page size, order column, direction and filter are passed straight through
        /// to the server.
        /// </summary>
        public async Task<ResponseModel<TransferOut>> GetAllTransferOuts(int page, int PageSize, string orderBy, bool ascsorting, string filter)
        {
            var cts = new CancellationTokenSource();
            var task = transferOutEndPoint.RemoteRequestAsync(transferOutEndPoint.api.GetApi().GetTransferOutPaginated(page, PageSize, orderBy, ascsorting, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, filter, cts.Token));
            transferOutEndPoint.runningTasks.Add(task.Id, cts);
            return await _genericRepository.GetAsyncPaginatedList<Models.TransferOut>(task);
        }

        /// <summary>
        /// Reads the proposed document number through GetJsonResultAsync.
        /// </summary>
        public async Task<ResponseModel<TransferOut>> GetProposedNumber()
        {
            var cts = new CancellationTokenSource();
            var task = transferOutEndPoint.RemoteRequestAsync(transferOutEndPoint.api.GetApi().GetProposedNumber(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, cts.Token));
            transferOutEndPoint.runningTasks.Add(task.Id, cts);
            return await _genericRepository.GetJsonResultAsync<Models.TransferOut>(task);
        }

        /// <summary>
        /// Routed through PostAsync with ReturnType.ModelList even though it only fetches, and
        /// typed as string.
        /// </summary>
        public async Task<ResponseModel<string>> GetSeries()
        {
            var cts = new CancellationTokenSource();
            var task = transferOutEndPoint.RemoteRequestAsync(transferOutEndPoint.api.GetApi().GetSeries(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, cts.Token));
            transferOutEndPoint.runningTasks.Add(task.Id, cts);
            return await _genericRepository.PostAsync<string>(task, ReturnType.ModelList);
        }

        public async Task<ResponseModel<TransferOut>> AddTransferOut(TransferOut model)
        {
            var cts = new CancellationTokenSource();
            var task = transferOutEndPoint.RemoteRequestAsync(transferOutEndPoint.api.GetApi().AddTransferOut(model, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, cts.Token));
            transferOutEndPoint.runningTasks.Add(task.Id, cts);
            return await _genericRepository.PostAsync<Models.TransferOut>(task, ReturnType.Model);
        }

        /// <summary>
        /// Sends model.Id alongside the model and reads the reply through PutAsync as a single
        /// model.
        /// </summary>
        public async Task<ResponseModel<TransferOut>> EditTransferOut(TransferOut model)
        {
            var cts = new CancellationTokenSource();
            var task = transferOutEndPoint.RemoteRequestAsync(transferOutEndPoint.api.GetApi().EditTransferOut(model, model.Id, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, cts.Token));
            transferOutEndPoint.runningTasks.Add(task.Id, cts);
            return await _genericRepository.PutAsync<Models.TransferOut>(task, ReturnType.Model);
        }

        /// <summary>
        /// Only the Id of the passed model is used for the lookup.
        /// </summary>
        public async Task<ResponseModel<TransferOut>> GetTransferOut(TransferOut model)
        {
            var cts = new CancellationTokenSource();
            var task = transferOutEndPoint.RemoteRequestAsync(transferOutEndPoint.api.GetApi().GetTransferOut(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, model.Id, cts.Token));
            transferOutEndPoint.runningTasks.Add(task.Id, cts);
            return await _genericRepository.GetAsync<Models.TransferOut>(task);
        }

        /// <summary>
        /// allowOutOfStock is false unless the caller opts in, and is forwarded as is. Creation
        /// goes through PostAsync.
        /// </summary>
        public async Task<ResponseModel<TransferOut>> AddAndApproveTransferOut(TransferOut model, bool allowOutOfStock = false)
        {
            var cts = new CancellationTokenSource();
            var task = transferOutEndPoint.RemoteRequestAsync(transferOutEndPoint.api.GetApi().AddAndApproveTransferOut(model, allowOutOfStock, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, cts.Token));
            transferOutEndPoint.runningTasks.Add(task.Id, cts);
            var jsonStr = JsonConvert.SerializeObject(model);
            return await _genericRepository.PostAsync<Models.TransferOut>(task, ReturnType.Model);
        }

        /// <summary>
        /// Same shape as EditTransferOut plus the allowOutOfStock flag, also through PutAsync.
        /// </summary>
        public async Task<ResponseModel<TransferOut>> UpdateAndApproveTransferOut(TransferOut model, bool allowOutOfStock = false)
        {
            var cts = new CancellationTokenSource();
            var task = transferOutEndPoint.RemoteRequestAsync(transferOutEndPoint.api.GetApi().UpdateAndApproveTransferOut(model, allowOutOfStock, model.Id, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, cts.Token));
            transferOutEndPoint.runningTasks.Add(task.Id, cts);
            var jsonStr = JsonConvert.SerializeObject(model);
            return await _genericRepository.PutAsync<Models.TransferOut>(task, ReturnType.Model);
        }

        /// <summary>
        /// Passes no separate id, unlike the edit and update-and-approve calls.
        /// </summary>
        public async Task<ResponseModel<TransferOut>> ReviseTransferOut(TransferOut model, bool allowOutOfStock = false)
        {
            var cts = new CancellationTokenSource();
            var task = transferOutEndPoint.RemoteRequestAsync(transferOutEndPoint.api.GetApi().ReviseTransferOut(model, allowOutOfStock, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, cts.Token));
            transferOutEndPoint.runningTasks.Add(task.Id, cts);
            var jsonStr = JsonConvert.SerializeObject(model);
            return await _genericRepository.PutAsync<Models.TransferOut>(task, ReturnType.Model);
        }

        /// <summary>
        /// Returns ResponseModel of object from PatchAsync, not a TransferOut.
        /// </summary>
        public async Task<ResponseModel<object>> MarkAsPendingTransferOut(int id)
        {
            var cts = new CancellationTokenSource();
            var task = transferOutEndPoint.RemoteRequestAsync(transferOutEndPoint.api.GetApi().MarkAsPendingTransferOut(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, id, cts.Token));
            transferOutEndPoint.runningTasks.Add(task.Id, cts);
            return await _genericRepository.PatchAsync<object>(task);
        }

        /// <summary>
        /// Same pattern as marking pending, aimed at the void endpoint.
        /// </summary>
        public async Task<ResponseModel<object>> MarkAsVoidTransferOut(int id)
        {
            var cts = new CancellationTokenSource();
            var task = transferOutEndPoint.RemoteRequestAsync(transferOutEndPoint.api.GetApi().MarkAsVoidTransferOut(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, id, cts.Token));
            transferOutEndPoint.runningTasks.Add(task.Id, cts);
            return await _genericRepository.PatchAsync<object>(task);
        }
    }
}
