/*
 * Wraps the expense endpoints of the remote API: paged listing, create, edit, delete, lookups of a
 * proposed number and of series, combined save-and-approve actions, and status changes to pending,
 * approved or void. Every method passes the settings service's active company and branch, starts
 * the request through one shared ApiManager at user-initiated priority, and registers a new
 * cancellation token source in the manager's runningTasks under the task's Id. The running task is
 * then handed to the generic repository method that matches the HTTP verb and expected shape
 * (GetAsync, PostAsync, PutAsync, PatchAsync, DeleteAsync, GetJsonResultAsync or
 * GetAsyncPaginatedList). That repository method produces the returned ResponseModel.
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
    internal class ExpenseService : IExpenseService
    {
        private readonly IGenericRepository _genericRepository;
        private readonly ISettingsService _settingsService;
        /// <summary>
        /// Built in the constructor, so each ExpenseService instance has its own ApiManager and its
        /// own set of registered token sources.
        /// </summary>
        ApiManager<IExpenseEndPoint> ExpenseEndPoint;

        public ExpenseService(IGenericRepository genericRepository, ISettingsService settingsService)
        {
            _genericRepository = genericRepository;
            _settingsService = settingsService;
            ExpenseEndPoint = new ApiManager<IExpenseEndPoint>();
        }

        /// <summary>
        /// Paging, sorting and the filter text are passed straight through; the filter goes after
        /// company and branch in the endpoint call, so the argument order must follow that method's
        /// signature.
        /// </summary>
        public async Task<ResponseModel<Expense>> GetAllExpense(int page, int pageSize, string orderBy, bool ascsorting, string filter)
        {
            var cancellationTokenSource = new CancellationTokenSource();
            var task = ExpenseEndPoint.RemoteRequestAsync<HttpResponseMessage>(ExpenseEndPoint.api.GetApi(Priority.UserInitiated).GetExpensePaginated(page, pageSize, orderBy, ascsorting, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, filter, cancellationTokenSource.Token));
            ExpenseEndPoint.runningTasks.Add(task.Id, cancellationTokenSource);

            // Uses the paginated-list reader rather than GetAsync, since the response is a page of
            // expenses rather than one record.
            return await _genericRepository.GetAsyncPaginatedList<Expense>(task);
        }
        public async Task<ResponseModel<Expense>> AddExpense(Expense model)
        {
            var cancellationTokenSource = new CancellationTokenSource();
            var task = ExpenseEndPoint.RemoteRequestAsync<HttpResponseMessage>(ExpenseEndPoint.api.GetApi(Priority.UserInitiated).AddExpense(model, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, cancellationTokenSource.Token));
            ExpenseEndPoint.runningTasks.Add(task.Id, cancellationTokenSource);

            return await _genericRepository.PostAsync<Expense>(task, ReturnType.Model);
        }
        public async Task<ResponseModel<Expense>> EditExpense(Expense model)
        {
            var cancellationTokenSource = new CancellationTokenSource();
            // The record's own Id is sent as a separate argument next to the model, so an Expense
            // with an unset Id reaches the endpoint with that default value.
            var task = ExpenseEndPoint.RemoteRequestAsync<HttpResponseMessage>(ExpenseEndPoint.api.GetApi(Priority.UserInitiated).EditExpense(model, model.Id, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, cancellationTokenSource.Token));
            ExpenseEndPoint.runningTasks.Add(task.Id, cancellationTokenSource);

            return await _genericRepository.PutAsync<Expense>(task, ReturnType.Model);
        }
        public async Task<ResponseModel<Expense>> GetProposedNumber()
        {
            var cancellationTokenSource = new CancellationTokenSource();
            var task = ExpenseEndPoint.RemoteRequestAsync<HttpResponseMessage>(ExpenseEndPoint.api.GetApi(Priority.UserInitiated).GetProposedNumber(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, cancellationTokenSource.Token));
            ExpenseEndPoint.runningTasks.Add(task.Id, cancellationTokenSource);

            // Read with GetJsonResultAsync into an Expense, so the proposed number comes back
            // inside an Expense-shaped ResponseModel rather than as a bare value.
            return await _genericRepository.GetJsonResultAsync<Expense>(task);
        }
        public async Task<ResponseModel<string>> GetSeries()
        {
            var cancellationTokenSource = new CancellationTokenSource();
            var task = ExpenseEndPoint.RemoteRequestAsync<HttpResponseMessage>(ExpenseEndPoint.api.GetApi(Priority.UserInitiated).GetSeries(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, cancellationTokenSource.Token));
            ExpenseEndPoint.runningTasks.Add(task.Id, cancellationTokenSource);

            // The series lookup is awaited through PostAsync with ReturnType.ModelList and a
            // string element type, so the result is a ResponseModel of string values.
            return await _genericRepository.PostAsync<string>(task, ReturnType.ModelList);
        }
        public async Task<ResponseModel<Expense>> GetExpense(int id)
        {
            var cancellationTokenSource = new CancellationTokenSource();
            // Here the id follows company and branch, unlike EditExpense where the model's Id
            // comes right after the model.
            var task = ExpenseEndPoint.RemoteRequestAsync<HttpResponseMessage>(ExpenseEndPoint.api.GetApi(Priority.UserInitiated).GetExpense(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, id, cancellationTokenSource.Token));
            ExpenseEndPoint.runningTasks.Add(task.Id, cancellationTokenSource);

            return await _genericRepository.GetAsync<Expense>(task);
        }
        public async Task<ResponseModel<Expense>> DeleteExpense(int id)
        {
            var cancellationTokenSource = new CancellationTokenSource();
            var task = ExpenseEndPoint.RemoteRequestAsync<HttpResponseMessage>(ExpenseEndPoint.api.GetApi(Priority.UserInitiated).DeleteExpense(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, id, cancellationTokenSource.Token));
            ExpenseEndPoint.runningTasks.Add(task.Id, cancellationTokenSource);

            // DeleteAsync is typed to Expense, so whatever body the server returns is read as an
            // Expense response.
            return await _genericRepository.DeleteAsync<Expense>(task);
        }

        // EXPENSE SPECIAL TRANSACTION   
        // add, edit & approve
        public async Task<ResponseModel<Expense>> AddAndApproveExpense(Expense model, bool isAllowNegativeBalance = false)
        {
            // Saves a new expense and approves it in one request; callers that omit
            // isAllowNegativeBalance send false to the endpoint.
            var cancellationTokenSource = new CancellationTokenSource();
            var task = ExpenseEndPoint.RemoteRequestAsync<HttpResponseMessage>(ExpenseEndPoint.api.GetApi(Priority.UserInitiated).AddAndApproveExpense(model, isAllowNegativeBalance, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, cancellationTokenSource.Token));
            ExpenseEndPoint.runningTasks.Add(task.Id, cancellationTokenSource);
            var json = JsonConvert.SerializeObject(model);
            return await _genericRepository.PostAsync<Expense>(task, ReturnType.Model);
        }
        public async Task<ResponseModel<Expense>> UpdateAndApproveExpense(Expense model, bool isAllowNegativeBalance = false)
        {
            var cancellationTokenSource = new CancellationTokenSource();
            // Combines edit and approval for an existing record, passing the flag before model.Id,
            // and is read through PutAsync like a plain edit.
            var task = ExpenseEndPoint.RemoteRequestAsync<HttpResponseMessage>(ExpenseEndPoint.api.GetApi(Priority.UserInitiated).UpdateAndApproveExpense(model, isAllowNegativeBalance, model.Id, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, cancellationTokenSource.Token));
            ExpenseEndPoint.runningTasks.Add(task.Id, cancellationTokenSource);
            var json = JsonConvert.SerializeObject(model);
            return await _genericRepository.PutAsync<Expense>(task, ReturnType.Model);
        }
        // just save as revised record
        public async Task<ResponseModel<Expense>> ReviseExpense(Expense model, bool isAllowNegativeBalance = false)
        {
            // Saves the record as a revision without approving it, yet still forwards
            // isAllowNegativeBalance (default false) and uses PutAsync.
            var cancellationTokenSource = new CancellationTokenSource();
            var task = ExpenseEndPoint.RemoteRequestAsync<HttpResponseMessage>(ExpenseEndPoint.api.GetApi(Priority.UserInitiated).ReviseExpense(model, isAllowNegativeBalance, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, cancellationTokenSource.Token));
            ExpenseEndPoint.runningTasks.Add(task.Id, cancellationTokenSource);
            var json = JsonConvert.SerializeObject(model);
            return await _genericRepository.PutAsync<Expense>(task, ReturnType.Model);
        }

        // EXPENSE SPECIAL FIELDS        
        public async Task<ResponseModel<object>> MarkAsPendingExpense(int id) 
        {
            // Status-only change by id with no model body; the endpoint gets company, branch and
            // id in that order.
            var cancellationTokenSource = new CancellationTokenSource();
            var task = ExpenseEndPoint.RemoteRequestAsync<HttpResponseMessage>(ExpenseEndPoint.api.GetApi(Priority.UserInitiated).MarkAsPendingExpense(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, id, cancellationTokenSource.Token));
            ExpenseEndPoint.runningTasks.Add(task.Id, cancellationTokenSource);

            // Typed as object, so callers get the response status without an Expense payload.
            return await _genericRepository.PatchAsync<object>(task);
        }
        public async Task<ResponseModel<Expense>> MarkAsApprovedExpense(int id, bool isAllowNegativeBalance = false)
        {
            var cancellationTokenSource = new CancellationTokenSource();
            // isAllowNegativeBalance comes after the id here, the reverse of its position relative
            // to the model in the add/update-and-approve calls.
            var task = ExpenseEndPoint.RemoteRequestAsync<HttpResponseMessage>(ExpenseEndPoint.api.GetApi(Priority.UserInitiated).MarkAsApprovedExpense(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, id, isAllowNegativeBalance, cancellationTokenSource.Token));
            ExpenseEndPoint.runningTasks.Add(task.Id, cancellationTokenSource);

            // Unlike the pending and void changes, approval is read back as an Expense.
            return await _genericRepository.PatchAsync<Expense>(task);
        }
        public async Task<ResponseModel<object>> MarkAsVoidExpense(int id)
        {
            var cancellationTokenSource = new CancellationTokenSource();
            var task = ExpenseEndPoint.RemoteRequestAsync<HttpResponseMessage>(ExpenseEndPoint.api.GetApi(Priority.UserInitiated).MarkAsVoidExpense(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, id, cancellationTokenSource.Token));
            ExpenseEndPoint.runningTasks.Add(task.Id, cancellationTokenSource);

            // Same pattern as MarkAsPendingExpense: a PATCH by id whose result is read as object.
            return await _genericRepository.PatchAsync<object>(task);
        }
    }
}
