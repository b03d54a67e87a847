/*
 * Wraps the fund transfer endpoints of the remote API: paged listing, create, edit,
 * proposed-number lookup and delete. Every call carries the settings service's active company and
 * branch and is started through one ApiManager at user-initiated priority. Each method registers a
 * new cancellation token source in the manager's runningTasks, keyed by the task's Id, before
 * awaiting the generic repository. That repository method matches the verb and turns the HTTP
 * response into a ResponseModel of FundTransfer.
 */
using Fusillade;
using Newtonsoft.Json;
using LorroTix.Api.Core;
using LorroTix.Api.Interface;
using LorroTix.Models;
using LorroTix.Services.Interface;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using LorroTix.Enumerations;

namespace LorroTix.Services
{
    public class FundTransferService : IFundTransferService
    {
        private readonly IGenericRepository _genericRepository;
        private readonly ISettingsService _settingsService;
        /// <summary>
        /// Created in the constructor, so all requests from one FundTransferService instance share
        /// this manager and its runningTasks.
        /// </summary>
        ApiManager<IFundTransferEndPoint> FundTransferEndPoint;

        public FundTransferService(IGenericRepository genericRepository, ISettingsService settingsService)
        {
            _genericRepository = genericRepository;
            _settingsService = settingsService;
            FundTransferEndPoint = new ApiManager<IFundTransferEndPoint>();
        }

        public async Task<ResponseModel<FundTransfer>> GetAllFundTransfer(int page, int pageSize, string orderBy, bool ascsorting, string filter)
        {
            var cancellationTokenSource = new CancellationTokenSource();
            // Paging and sort arguments come first, then company and branch, then the filter,
            // matching the endpoint's parameter order.
            var task = FundTransferEndPoint.RemoteRequestAsync<HttpResponseMessage>(FundTransferEndPoint.api.GetApi(Priority.UserInitiated).GetFundTransferPaginated(page, pageSize, orderBy, ascsorting, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, filter, cancellationTokenSource.Token));
            FundTransferEndPoint.runningTasks.Add(task.Id, cancellationTokenSource);

            return await _genericRepository.GetAsyncPaginatedList<FundTransfer>(task);
        }
        public async Task<ResponseModel<FundTransfer>> AddFundTransfer(FundTransfer model)
        {
            var cancellationTokenSource = new CancellationTokenSource();
            var task = FundTransferEndPoint.RemoteRequestAsync<HttpResponseMessage>(FundTransferEndPoint.api.GetApi(Priority.UserInitiated).AddFundTransfer(model, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, cancellationTokenSource.Token));
            FundTransferEndPoint.runningTasks.Add(task.Id, cancellationTokenSource);

            return await _genericRepository.PostAsync<FundTransfer>(task, ReturnType.Model);
        }
        public async Task<ResponseModel<FundTransfer>> EditFundTransfer(FundTransfer model)
        {
            var cancellationTokenSource = new CancellationTokenSource();
            // Sends the transfer's own Id alongside the model, so the id in the request comes from
            // the model rather than a separate argument.
            var task = FundTransferEndPoint.RemoteRequestAsync<HttpResponseMessage>(FundTransferEndPoint.api.GetApi(Priority.UserInitiated).EditFundTransfer(model, model.Id, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, cancellationTokenSource.Token));
            FundTransferEndPoint.runningTasks.Add(task.Id, cancellationTokenSource);

            return await _genericRepository.PutAsync<FundTransfer>(task, ReturnType.Model);
        }
        public async Task<ResponseModel<FundTransfer>> GetProposedNumber()
        {
            var cancellationTokenSource = new CancellationTokenSource();
            var task = FundTransferEndPoint.RemoteRequestAsync<HttpResponseMessage>(FundTransferEndPoint.api.GetApi(Priority.UserInitiated).GetProposedNumber(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, cancellationTokenSource.Token));
            FundTransferEndPoint.runningTasks.Add(task.Id, cancellationTokenSource);

            // The proposed number is read with GetJsonResultAsync into a FundTransfer-shaped
            // response, as the expense service does for expenses.
            return await _genericRepository.GetJsonResultAsync<FundTransfer>(task);
        }

        public async Task<ResponseModel<FundTransfer>> DeleteFundsTransfer(int id)
        {
            var cancellationTokenSource = new CancellationTokenSource();
            // DeleteFundsTransfer calls the endpoint's DeleteFundTransfer with company, branch and
            // then the id.
            var task = FundTransferEndPoint.RemoteRequestAsync<HttpResponseMessage>(FundTransferEndPoint.api.GetApi(Priority.UserInitiated).DeleteFundTransfer(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, id, cancellationTokenSource.Token));
            FundTransferEndPoint.runningTasks.Add(task.Id, cancellationTokenSource);

            // The delete response is read as a FundTransfer result through DeleteAsync.
            return await _genericRepository.DeleteAsync<FundTransfer>(task);
        }
    }
}
