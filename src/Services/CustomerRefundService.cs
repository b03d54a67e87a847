/*
 * Wraps the customer-refund remote API and mirrors the payment service call for call, so each
 * public method sends one request and returns the repository's ResponseModel. Each method builds
 * its call at Fusillade user-initiated priority, adding the active company and branch from the
 * settings service. It records a fresh CancellationTokenSource under the task's Id in the
 * endpoint's runningTasks map and awaits the repository method for its HTTP verb. Because the
 * settings are read on each call, a refund request always carries the company and branch that are
 * active at that moment.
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
    public class CustomerRefundService : ICustomerRefundService
    {
        /// <summary>
        /// Turns each request task into a ResponseModel; the method picked per operation and its
        /// ReturnType decide whether a list, one model or an untyped object comes back.
        /// </summary>
        private readonly IGenericRepository _genericRepository;
        private readonly ISettingsService _settingsService;

        /// <summary>
        /// Created in the constructor and shared by every method, so all refund requests from one
        /// service instance register in the same runningTasks map.
        /// </summary>
        private readonly ApiManager<ICustomerRefundEndPoint> customerRefundEndPoint;

        /// <summary>
        /// Stores the injected repository and settings and builds the endpoint manager itself.
        /// </summary>
        public CustomerRefundService(IGenericRepository genericRepository, ISettingsService settingsService)
        {
            _genericRepository = genericRepository;
            _settingsService = settingsService;

            customerRefundEndPoint = new ApiManager<ICustomerRefundEndPoint>();
        }

        /// <summary>
        /// Paging, sort column, direction flag and filter text go to the server untouched, with the
        /// company and branch placed between the sort flag and the filter. The reply is read as a
        /// paginated list.
        /// </summary>
        public async Task<ResponseModel<CustomerRefund>> GetAllCustomerRefund(int page, int pageSize, string orderBy, bool ascsorting, string filter)
        {
            var cancellationTokenSource = new CancellationTokenSource();
            var task = customerRefundEndPoint.RemoteRequestAsync(customerRefundEndPoint.api.GetApi(Priority.UserInitiated).GetCustomerRefundPaginated(page, pageSize, orderBy, ascsorting, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, filter));

            // Registering before the await keeps the token source findable by task Id while the
            // request is in flight.
            customerRefundEndPoint.runningTasks.Add(task.Id, cancellationTokenSource);
            return await _genericRepository.GetAsyncPaginatedList<CustomerRefund>(task);

        }

        /// <summary>
        /// POSTs a new refund and reads back a single CustomerRefund with ReturnType.Model.
        /// </summary>
        public async Task<ResponseModel<CustomerRefund>> AddCustomerRefund(CustomerRefund model)
        {
            var taskObj = JsonConvert.SerializeObject(model);
            var cancellationTokenSource = new CancellationTokenSource();
            var task = customerRefundEndPoint.RemoteRequestAsync(customerRefundEndPoint.api.GetApi(Priority.UserInitiated).AddCustomerRefund(model, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting));
            customerRefundEndPoint.runningTasks.Add(task.Id, cancellationTokenSource);
            return await _genericRepository.PostAsync<CustomerRefund>(task, ReturnType.Model);
        }

        /// <summary>
        /// Sends model.Id as a separate argument alongside the body, so the refund being edited is
        /// identified by that Id; the reply goes through PutAsync.
        /// </summary>
        public async Task<ResponseModel<CustomerRefund>> EditCustomerRefund(CustomerRefund model)
        {
            var cancellationTokenSource = new CancellationTokenSource();
            var task = customerRefundEndPoint.RemoteRequestAsync(customerRefundEndPoint.api.GetApi(Priority.UserInitiated).EditCustomerRefund(model, model.Id, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting));
            customerRefundEndPoint.runningTasks.Add(task.Id, cancellationTokenSource);
            return await _genericRepository.PutAsync<CustomerRefund>(task, ReturnType.Model);
        }

        /// <summary>
        /// Uses the add-and-approve endpoint, so one POST both creates and approves the refund, and
        /// the reply is read as a single model.
        /// </summary>
        public async Task<ResponseModel<CustomerRefund>> AddAndApproveCustomerRefund(CustomerRefund model)
        {
            var cancellationTokenSource = new CancellationTokenSource();
            var task = customerRefundEndPoint.RemoteRequestAsync(customerRefundEndPoint.api.GetApi(Priority.UserInitiated).AddAndApproveCustomerRefund(model, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting));
            customerRefundEndPoint.runningTasks.Add(task.Id, cancellationTokenSource);

            var str = JsonConvert.SerializeObject(model);
            return await _genericRepository.PostAsync<CustomerRefund>(task, ReturnType.Model);

        }

        /// <summary>
        /// Approves while updating, and like EditCustomerRefund it takes the target from model.Id
        /// and reads the reply through PutAsync.
        /// </summary>
        public async Task<ResponseModel<CustomerRefund>> UpdateAndApproveCustomerRefund(CustomerRefund model)
        {

            var cancellationTokenSource = new CancellationTokenSource();
            var task = customerRefundEndPoint.RemoteRequestAsync(customerRefundEndPoint.api.GetApi(Priority.UserInitiated).UpdateAndApproveCustomerRefund(model, model.Id, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting));
            customerRefundEndPoint.runningTasks.Add(task.Id, cancellationTokenSource);

            var str = JsonConvert.SerializeObject(model);
            return await _genericRepository.PutAsync<CustomerRefund>(task, ReturnType.Model);
        }

        /// <summary>
        /// A PUT with no separate Id argument, so the body is the only place an identifier is sent.
        /// </summary>
        public async Task<ResponseModel<CustomerRefund>> ReviseCustomerRefund(CustomerRefund model)
        {
            var cancellationTokenSource = new CancellationTokenSource();
            var task = customerRefundEndPoint.RemoteRequestAsync(customerRefundEndPoint.api.GetApi(Priority.UserInitiated).ReviseCustomerRefund(model, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting));
            customerRefundEndPoint.runningTasks.Add(task.Id, cancellationTokenSource);

            var str = JsonConvert.SerializeObject(model);
            return await _genericRepository.PutAsync<CustomerRefund>(task, ReturnType.Model);
        }

        /// <summary>
        /// Pending, approved and void changes each send company, branch and the refund id with no
        /// body, and read the result through PatchAsync as an untyped object.
        /// </summary>
        public async Task<ResponseModel<object>> MarkAsPendingCustomerRefund(int id)
        {
            var cancellationTokenSource = new CancellationTokenSource();
            var task = customerRefundEndPoint.RemoteRequestAsync(customerRefundEndPoint.api.GetApi(Priority.UserInitiated).MarkAsPendingCustomerRefund(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, id));
            customerRefundEndPoint.runningTasks.Add(task.Id, cancellationTokenSource);
            return await _genericRepository.PatchAsync<object>(task);
        }

        public async Task<ResponseModel<object>> MarkAsApprovedCustomerRefund(int id)
        {
            var cancellationTokenSource = new CancellationTokenSource();
            var task = customerRefundEndPoint.RemoteRequestAsync(customerRefundEndPoint.api.GetApi(Priority.UserInitiated).MarkAsApprovedCustomerRefund(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, id));
            customerRefundEndPoint.runningTasks.Add(task.Id, cancellationTokenSource);
            return await _genericRepository.PatchAsync<object>(task);

        }

        public async Task<ResponseModel<object>> MarkAsVoidCustomerRefund(int id)
        {
            var cancellationTokenSource = new CancellationTokenSource();
            var task = customerRefundEndPoint.RemoteRequestAsync(customerRefundEndPoint.api.GetApi(Priority.UserInitiated).MarkAsVoidCustomerRefund(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, id));
            customerRefundEndPoint.runningTasks.Add(task.Id, cancellationTokenSource);
            return await _genericRepository.PatchAsync<object>(task);
        }

        /// <summary>
        /// Read with GetJsonResultAsync into a CustomerRefund model rather than a bare value.
        /// </summary>
        public async Task<ResponseModel<CustomerRefund>> GetProposedNumber()
        {
            var cancellationTokenSource = new CancellationTokenSource();
            var task = customerRefundEndPoint.RemoteRequestAsync(customerRefundEndPoint.api.GetApi(Priority.UserInitiated).GetProposedNumber(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting));
            customerRefundEndPoint.runningTasks.Add(task.Id, cancellationTokenSource);
            return await _genericRepository.GetJsonResultAsync<CustomerRefund>(task);
        }

        /// <summary>
        /// Read through PostAsync with ReturnType.ModelList and typed as string, the same pairing
        /// used by the payment service's GetSeries.
        /// </summary>
        public async Task<ResponseModel<string>> GetSeries()
        {
            var cancellationTokenSource = new CancellationTokenSource();
            var task = customerRefundEndPoint.RemoteRequestAsync(customerRefundEndPoint.api.GetApi(Priority.UserInitiated).GetSeries(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting));
            customerRefundEndPoint.runningTasks.Add(task.Id, cancellationTokenSource);
            return await _genericRepository.PostAsync<string>(task, ReturnType.ModelList);
        }

        /// <summary>
        /// Fetches one refund by id, scoped to the active company and branch, through GetAsync.
        /// </summary>
        public async Task<ResponseModel<CustomerRefund>> GetCustomerRefund(int id)
        {
            var cancellationTokenSource = new CancellationTokenSource();
            var task = customerRefundEndPoint.RemoteRequestAsync(customerRefundEndPoint.api.GetApi(Priority.UserInitiated).GetCustomerRefund(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, id));
            customerRefundEndPoint.runningTasks.Add(task.Id, cancellationTokenSource);

            return await _genericRepository.GetAsync<CustomerRefund>(task);

        }
        /// <summary>
        /// Sends one id per call despite the plural name, reading the reply through DeleteAsync as
        /// a CustomerRefund ResponseModel.
        /// </summary>
        public async Task<ResponseModel<CustomerRefund>> DeleteCustomerRefunds(int id)
        {
            var cancellationTokenSource = new CancellationTokenSource();
            var task = customerRefundEndPoint.RemoteRequestAsync(customerRefundEndPoint.api.GetApi(Priority.UserInitiated).DeleteCustomerRefund(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, id));
            customerRefundEndPoint.runningTasks.Add(task.Id, cancellationTokenSource);

            return await _genericRepository.DeleteAsync<CustomerRefund>(task);

        }
    }
}
