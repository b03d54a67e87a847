/*
 * Wraps the customer-payment remote API so that each public method sends one HTTP request and
 * hands it to the generic repository, which turns the reply into a ResponseModel. Every method
 * follows the same sequence. It builds the call through the endpoint's API at Fusillade
 * user-initiated priority and passes the active company and branch from the settings service. It
 * then registers a new CancellationTokenSource under the request task's Id in the endpoint's
 * runningTasks map, and finally awaits the repository method that matches the HTTP verb. Company
 * and branch are read on every call, so switching the active company or branch affects the next
 * request without rebuilding the service.
 */
using Fusillade;
using Newtonsoft.Json;
using LorroTix.Api.Core;
using LorroTix.Api.Interface;
using LorroTix.Enumerations;
using LorroTix.Models;
using LorroTix.Services.Interface;
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace LorroTix.Services
{
    public class CustomerPaymentService : ICustomerPaymentService
    {
        /// <summary>
        /// The repository method chosen (paginated list, GetAsync, PostAsync, PutAsync, PatchAsync,
        /// DeleteAsync or GetJsonResultAsync) and the ReturnType passed to it decide how each reply
        /// is read.
        /// </summary>
        private readonly IGenericRepository _genericRepository;
        /// <summary>
        /// Supplies ActiveCompanySetting and BranchIdSetting, which every request in this class
        /// sends alongside its own arguments.
        /// </summary>
        private readonly ISettingsService _settingsService;

        /// <summary>
        /// Built once per service instance in the constructor, so every request made here goes
        /// through the same manager and the same runningTasks map.
        /// </summary>
        private readonly ApiManager<ICustomerPaymentEndPoint> customerPaymentEndPoint;

        /// <summary>
        /// The two dependencies are stored as given, while the endpoint manager is created here
        /// instead of being injected.
        /// </summary>
        public CustomerPaymentService(IGenericRepository genericRepository, ISettingsService settingsService)
        {
            _genericRepository = genericRepository;
            _settingsService = settingsService;

            customerPaymentEndPoint = new ApiManager<ICustomerPaymentEndPoint>();
        }

        /// <summary>
        /// page, pageSize, orderBy, ascsorting and filter are forwarded unchanged, so valid page
        /// numbers, sort keys and filter syntax are whatever the server endpoint accepts. The reply
        /// is read as a paginated list, not a single model.
        /// </summary>
        public async Task<ResponseModel<CustomerPayment>> GetAllCustomerPayment(int page, int pageSize, string orderBy, bool ascsorting, string filter)
        {
            var cancellationTokenSource = new CancellationTokenSource();
            var task = customerPaymentEndPoint.RemoteRequestAsync(customerPaymentEndPoint.api.GetApi(Priority.UserInitiated).GetCustomerPaymentPaginated(page, pageSize, orderBy, ascsorting, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, filter));

            // The token source is added before the await, so its entry is present in runningTasks
            // for as long as the request can still be running.
            customerPaymentEndPoint.runningTasks.Add(task.Id, cancellationTokenSource);
            return await _genericRepository.GetAsyncPaginatedList<CustomerPayment>(task);

        }

        /// <summary>
        /// Creates a payment with a POST and reads the reply as a single CustomerPayment via
        /// ReturnType.Model.
        /// </summary>
        public async Task<ResponseModel<CustomerPayment>> AddCustomerPayment(CustomerPayment model)
        {
            var taskObj = JsonConvert.SerializeObject(model);
            var cancellationTokenSource = new CancellationTokenSource();
            var task = customerPaymentEndPoint.RemoteRequestAsync(customerPaymentEndPoint.api.GetApi(Priority.UserInitiated).AddCustomerPayment(model, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting));
            customerPaymentEndPoint.runningTasks.Add(task.Id, cancellationTokenSource);
            return await _genericRepository.PostAsync<CustomerPayment>(task, ReturnType.Model);
        }

        /// <summary>
        /// Unlike add, edit sends model.Id as its own argument next to the body, so the model must
        /// carry the Id of the existing payment. The reply is read through PutAsync.
        /// </summary>
        public async Task<ResponseModel<CustomerPayment>> EditCustomerPayment(CustomerPayment model)
        {
            var cancellationTokenSource = new CancellationTokenSource();
            var task = customerPaymentEndPoint.RemoteRequestAsync(customerPaymentEndPoint.api.GetApi(Priority.UserInitiated).EditCustomerPayment(model, model.Id, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting));
            customerPaymentEndPoint.runningTasks.Add(task.Id, cancellationTokenSource);
            return await _genericRepository.PutAsync<CustomerPayment>(task, ReturnType.Model);
        }

        /// <summary>
        /// Has the same request shape as AddCustomerPayment but targets the add-and-approve
        /// endpoint, so creation and approval go out in a single call.
        /// </summary>
        public async Task<ResponseModel<CustomerPayment>> AddAndApproveCustomerPayment(CustomerPayment model)
        {
            var cancellationTokenSource = new CancellationTokenSource();
            var task = customerPaymentEndPoint.RemoteRequestAsync(customerPaymentEndPoint.api.GetApi(Priority.UserInitiated).AddAndApproveCustomerPayment(model, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting));
            customerPaymentEndPoint.runningTasks.Add(task.Id, cancellationTokenSource);

            var str = JsonConvert.SerializeObject(model);
            return await _genericRepository.PostAsync<CustomerPayment>(task, ReturnType.Model);

        }

        /// <summary>
        /// Combines edit and approval in one PUT and, like EditCustomerPayment, takes the target Id
        /// from model.Id.
        /// </summary>
        public async Task<ResponseModel<CustomerPayment>> UpdateAndApproveCustomerPayment(CustomerPayment model)
        {

            var cancellationTokenSource = new CancellationTokenSource();
            var task = customerPaymentEndPoint.RemoteRequestAsync(customerPaymentEndPoint.api.GetApi(Priority.UserInitiated).UpdateAndApproveCustomerPayment(model, model.Id, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting));
            customerPaymentEndPoint.runningTasks.Add(task.Id, cancellationTokenSource);

            var str = JsonConvert.SerializeObject(model);
            return await _genericRepository.PutAsync<CustomerPayment>(task, ReturnType.Model);
        }

        /// <summary>
        /// Sent as a PUT like edit, but no separate Id argument is passed, so the only identifier
        /// sent is whatever the model body holds.
        /// </summary>
        public async Task<ResponseModel<CustomerPayment>> ReviseCustomerPayment(CustomerPayment model)
        {
            var cancellationTokenSource = new CancellationTokenSource();
            var task = customerPaymentEndPoint.RemoteRequestAsync(customerPaymentEndPoint.api.GetApi(Priority.UserInitiated).ReviseCustomerPayment(model, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting));
            customerPaymentEndPoint.runningTasks.Add(task.Id, cancellationTokenSource);

            var str = JsonConvert.SerializeObject(model);
            return await _genericRepository.PutAsync<CustomerPayment>(task, ReturnType.Model);
        }

        /// <summary>
        /// The three status-change methods send only company, branch and id, with no body, and read
        /// the reply through PatchAsync as an untyped object.
        /// </summary>
        public async Task<ResponseModel<object>> MarkAsPendingCustomerPayment(int id)
        {
            var cancellationTokenSource = new CancellationTokenSource();
            var task = customerPaymentEndPoint.RemoteRequestAsync(customerPaymentEndPoint.api.GetApi(Priority.UserInitiated).MarkAsPendingCustomerPayment(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, id));
            customerPaymentEndPoint.runningTasks.Add(task.Id, cancellationTokenSource);
            return await _genericRepository.PatchAsync<object>(task);
        }

        public async Task<ResponseModel<object>> MarkAsApprovedCustomerPayment(int id)
        {
            var cancellationTokenSource = new CancellationTokenSource();
            var task = customerPaymentEndPoint.RemoteRequestAsync(customerPaymentEndPoint.api.GetApi(Priority.UserInitiated).MarkAsApprovedCustomerPayment(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, id));
            customerPaymentEndPoint.runningTasks.Add(task.Id, cancellationTokenSource);
            return await _genericRepository.PatchAsync<object>(task);

        }

        public async Task<ResponseModel<object>> MarkAsVoidCustomerPayment(int id)
        {
            var cancellationTokenSource = new CancellationTokenSource();
            var task = customerPaymentEndPoint.RemoteRequestAsync(customerPaymentEndPoint.api.GetApi(Priority.UserInitiated).MarkAsVoidCustomerPayment(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, id));
            customerPaymentEndPoint.runningTasks.Add(task.Id, cancellationTokenSource);
            return await _genericRepository.PatchAsync<object>(task);
        }

        /// <summary>
        /// The reply goes through GetJsonResultAsync and is typed as a CustomerPayment model rather
        /// than a primitive value.
        /// </summary>
        public async Task<ResponseModel<CustomerPayment>> GetProposedNumber()
        {
            var cancellationTokenSource = new CancellationTokenSource();
            var task = customerPaymentEndPoint.RemoteRequestAsync(customerPaymentEndPoint.api.GetApi(Priority.UserInitiated).GetProposedNumber(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting));
            customerPaymentEndPoint.runningTasks.Add(task.Id, cancellationTokenSource);
            return await _genericRepository.GetJsonResultAsync<CustomerPayment>(task);
        }

        /// <summary>
        /// The call is read through PostAsync with ReturnType.ModelList, not Model, and the result
        /// is typed as string.
        /// </summary>
        public async Task<ResponseModel<string>> GetSeries()
        {
            var cancellationTokenSource = new CancellationTokenSource();
            var task = customerPaymentEndPoint.RemoteRequestAsync(customerPaymentEndPoint.api.GetApi(Priority.UserInitiated).GetSeries(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting));
            customerPaymentEndPoint.runningTasks.Add(task.Id, cancellationTokenSource);
            return await _genericRepository.PostAsync<string>(task, ReturnType.ModelList);
        }

        /// <summary>
        /// Looks up one payment by id within the active company and branch and reads it through
        /// GetAsync.
        /// </summary>
        public async Task<ResponseModel<CustomerPayment>> GetCustomerPayment(int id)
        {
            var cancellationTokenSource = new CancellationTokenSource();
            var task = customerPaymentEndPoint.RemoteRequestAsync(customerPaymentEndPoint.api.GetApi(Priority.UserInitiated).GetCustomerPayment(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, id));
            customerPaymentEndPoint.runningTasks.Add(task.Id, cancellationTokenSource);

            return await _genericRepository.GetAsync<CustomerPayment>(task);

        }
        /// <summary>
        /// Despite the plural name, each call sends a single id. The reply is read through
        /// DeleteAsync and typed as a CustomerPayment ResponseModel.
        /// </summary>
        public async Task<ResponseModel<CustomerPayment>> DeleteCustomerPayments(int id)
        {
            var cancellationTokenSource = new CancellationTokenSource();
            var task = customerPaymentEndPoint.RemoteRequestAsync(customerPaymentEndPoint.api.GetApi(Priority.UserInitiated).DeleteCustomerPayment(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, id));
            customerPaymentEndPoint.runningTasks.Add(task.Id, cancellationTokenSource);

            return await _genericRepository.DeleteAsync<CustomerPayment>(task);

        }
    }
}
