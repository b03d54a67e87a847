/*
 * Wraps the bank-account endpoints of the remote API: paged and full listing, lookup by id, add,
 * edit and delete. Every call is scoped by both the active company and branch settings, read at
 * call time. Each method starts its request through the ApiManager at user-initiated priority and
 * records a fresh CancellationTokenSource in runningTasks, keyed by the request task's Id. It then
 * awaits the generic repository, which turns the HTTP reply into a ResponseModel<BankAccount>.
 */
using Newtonsoft.Json;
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
    public class BankAccountService : IBankAccountService
    {
        private readonly IGenericRepository _genericRepository;
        private readonly ISettingsService _settingsService;
        /// <summary>
        /// Endpoint manager created once per service and shared by all methods.
        /// </summary>
        private readonly ApiManager<IBankAccountEndPoint> BankAccountEndPoint;

        public BankAccountService(IGenericRepository genericRepository, ISettingsService settingsService)
        {
            _genericRepository = genericRepository;
            _settingsService = settingsService;
            BankAccountEndPoint = new ApiManager<IBankAccountEndPoint>();
        }

        /// <summary>
        /// The paging, sort and filter arguments go straight to the endpoint together with company
        /// and branch, and the reply is read as a paginated list.
        /// </summary>
        public async Task<ResponseModel<BankAccount>> GetAllBankAccount(int page, int PageSize, string orderBy, bool ascsorting, string filter)
        {
            var cts = new CancellationTokenSource();
            Task<HttpResponseMessage> response = BankAccountEndPoint.RemoteRequestAsync(
                                                BankAccountEndPoint.api.GetApi(Fusillade.Priority.UserInitiated).GetBankAccountPaginated(page, PageSize, orderBy, ascsorting, _settingsService.ActiveCompanySetting,_settingsService.BranchIdSetting, filter, default(CancellationToken)));
            // Registration happens after RemoteRequestAsync has already started the request.
            BankAccountEndPoint.runningTasks.Add(response.Id, cts);
            return await _genericRepository.GetAsyncPaginatedList<BankAccount>(response);
        }

        /// <summary>
        /// Sends the same request as DeleteBankAccount below; both names lead to the same endpoint
        /// call and result.
        /// </summary>
        public async Task<ResponseModel<BankAccount>> DeleteBankAccounts(int id)
        {
            var cts = new CancellationTokenSource();
            Task<HttpResponseMessage> response = BankAccountEndPoint.RemoteRequestAsync(
                                                 BankAccountEndPoint.api.GetApi(Fusillade.Priority.UserInitiated).DeleteBankAccount(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, id, default(CancellationToken)));
            BankAccountEndPoint.runningTasks.Add(response.Id, cts);
            return await _genericRepository.DeleteAsync<BankAccount>(response);
        }
        public async Task<ResponseModel<BankAccount>> AddBankAccount(BankAccount model)
        {
            var cts = new CancellationTokenSource();
            Task<HttpResponseMessage> response = BankAccountEndPoint.RemoteRequestAsync(
                                                 BankAccountEndPoint.api.GetApi(Fusillade.Priority.UserInitiated).AddBankAccount(model, _settingsService.ActiveCompanySetting,_settingsService.BranchIdSetting, default(CancellationToken)));
            BankAccountEndPoint.runningTasks.Add(response.Id, cts);
            var js = JsonConvert.SerializeObject(model);
            // Add and edit both read the reply as a single BankAccount via ReturnType.Model.
            return await _genericRepository.PostAsync<BankAccount>(response,ReturnType.Model);
        }

        public async Task<ResponseModel<BankAccount>> EditBankAccount(BankAccount model)
        {
            var cts = new CancellationTokenSource();
            // The model is sent as the body and model.Id again as a separate argument, so the Id
            // must be set before calling.
            Task<HttpResponseMessage> response = BankAccountEndPoint.RemoteRequestAsync(
                                                 BankAccountEndPoint.api.GetApi(Fusillade.Priority.UserInitiated).EditBankAccount(model,model.Id, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, default(CancellationToken)));
            BankAccountEndPoint.runningTasks.Add(response.Id, cts);
            var js = JsonConvert.SerializeObject(model);
            return await _genericRepository.PutAsync<BankAccount>(response, ReturnType.Model);
        }

        /// <summary>
        /// Deletes by id; the shape of the result comes from the repository's DeleteAsync.
        /// </summary>
        public async Task<ResponseModel<BankAccount>> DeleteBankAccount(int id)
        {
            var cts = new CancellationTokenSource();
            Task<HttpResponseMessage> response = BankAccountEndPoint.RemoteRequestAsync(
                                                 BankAccountEndPoint.api.GetApi(Fusillade.Priority.UserInitiated).DeleteBankAccount(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, id, default(CancellationToken)));
            BankAccountEndPoint.runningTasks.Add(response.Id, cts);
            return await _genericRepository.DeleteAsync<BankAccount>(response);
        }

        /// <summary>
        /// Looks up one account by model.Id under the current company and branch; the repository's
        /// GetAsync reads a single item.
        /// </summary>
        public async Task<ResponseModel<BankAccount>> GetBankAccountById(BankAccount model)
        {
            var cts = new CancellationTokenSource();
            Task<HttpResponseMessage> response = BankAccountEndPoint.RemoteRequestAsync(
                                                 BankAccountEndPoint.api.GetApi(Fusillade.Priority.UserInitiated).GetBankAccountById(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, model.Id, default(CancellationToken)));
            BankAccountEndPoint.runningTasks.Add(response.Id, cts);
            return await _genericRepository.GetAsync<BankAccount>(response);
        }

        /// <summary>
        /// Returns every account for the current company and branch as an unpaged list.
        /// </summary>
        public async Task<ResponseModel<BankAccount>> GetBankAccounts()
        {
            var cts = new CancellationTokenSource();
            Task<HttpResponseMessage> response = BankAccountEndPoint.RemoteRequestAsync(
                                                 BankAccountEndPoint.api.GetApi(Fusillade.Priority.UserInitiated).GetBankAccounts(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, default(CancellationToken)));
            BankAccountEndPoint.runningTasks.Add(response.Id, cts);
            return await _genericRepository.GetAsyncList<BankAccount>(response);
        }
    }
}
