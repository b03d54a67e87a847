/*
 * Sends bank deposit requests for the active company and branch to the remote API: reading one
 * page of deposits, adding, editing, fetching a proposed number and deleting. Every method follows
 * the same steps. It builds the endpoint call with the company and branch read from settings at
 * call time and starts it through this instance's ApiManager. It then records a new cancellation
 * token source in runningTasks under the started task's Id and awaits the generic repository,
 * which turns the pending HTTP response into a ResponseModel.
 */
using System.Threading.Tasks;
using System.Threading;
using LorroTix.Api.Core;
using LorroTix.Api.Interface;
using LorroTix.Enumerations;
using LorroTix.Models;
using LorroTix.Services.Interface;

namespace LorroTix.Services
{
    public class BankDepositService : IBankDepositService
    {
        readonly IGenericRepository _genericRepository;
        readonly ISettingsService _settingsService;
        /// <summary>
        /// One ApiManager per service instance; every method below starts its request through it
        /// and registers with its runningTasks.
        /// </summary>
        readonly ApiManager<IBankDepositEndPoint> BankDepositEndPoint;

        public BankDepositService(IGenericRepository genericRepository, ISettingsService settingsService)
        {
            _genericRepository = genericRepository;
            _settingsService = settingsService;
            BankDepositEndPoint = new ApiManager<IBankDepositEndPoint>();
        }

        public async Task<ResponseModel<BankDeposit>> GetAllBankDeposit(int page, int pageSize, string orderBy, bool ascsorting, string filter)
        {
            var tokenSource = new CancellationTokenSource();
            var taskResponse = BankDepositEndPoint.RemoteRequestAsync<System.Net.Http.HttpResponseMessage>(
               BankDepositEndPoint.api.GetApi().GetBankDepositPaginated(page, pageSize, orderBy, ascsorting, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, filter));
            // Registration happens after the request has been started, keyed by the Id of that
            // already-created task.
            BankDepositEndPoint.runningTasks.Add(taskResponse.Id, tokenSource);
            // The paginated reader matches this call's paging arguments: page, pageSize, orderBy,
            // ascsorting and filter are passed straight to the endpoint without checks or
            // defaults.
            return await _genericRepository.GetAsyncPaginatedList<BankDeposit>(taskResponse);
         }

        public async Task<ResponseModel<BankDeposit>> AddBankDeposit(BankDeposit model)
        {
            var tokenSource = new CancellationTokenSource();
            var taskResponse = BankDepositEndPoint.RemoteRequestAsync<System.Net.Http.HttpResponseMessage>(
               BankDepositEndPoint.api.GetApi().AddBankDeposit(model, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting));
            BankDepositEndPoint.runningTasks.Add(taskResponse.Id, tokenSource);
            return await _genericRepository.PostAsync<BankDeposit>(taskResponse);
        }

        public async Task<ResponseModel<BankDeposit>> EditBankDeposit(BankDeposit model)
        {
            var tokenSource = new CancellationTokenSource();
            var taskResponse = BankDepositEndPoint.RemoteRequestAsync<System.Net.Http.HttpResponseMessage>(
               BankDepositEndPoint.api.GetApi().EditBankDeposit(model, model.Id, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting));
            BankDepositEndPoint.runningTasks.Add(taskResponse.Id, tokenSource);
            return await _genericRepository.PutAsync<BankDeposit>(taskResponse);
        }


        public async Task<ResponseModel<BankDeposit>> GetProposedNumber()
        {
            var tokenSource = new CancellationTokenSource();
            var taskResponse = BankDepositEndPoint.RemoteRequestAsync<System.Net.Http.HttpResponseMessage>(
               BankDepositEndPoint.api.GetApi().GetProposedNumber(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting));
            BankDepositEndPoint.runningTasks.Add(taskResponse.Id, tokenSource);
            // The proposed number comes back through the JSON-result reader rather than a list
            // reader, wrapped in the same ResponseModel type as the other calls.
            return await _genericRepository.GetJsonResultAsync<BankDeposit>(taskResponse);
        }

        public async Task<ResponseModel<BankDeposit>> DeleteBankDeposits(int id)
        {
            var tokenSource = new CancellationTokenSource();
            // Delete takes only the deposit Id from the caller; company and branch come from
            // settings as in every other call here.
            var taskResponse = BankDepositEndPoint.RemoteRequestAsync<System.Net.Http.HttpResponseMessage>(
               BankDepositEndPoint.api.GetApi().DeleteBankDeposit(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, id));
            BankDepositEndPoint.runningTasks.Add(taskResponse.Id, tokenSource);
            return await _genericRepository.DeleteAsync<BankDeposit>(taskResponse);
        }
    }
}
