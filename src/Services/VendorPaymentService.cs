/*
 * Wraps the remote vendor payment endpoints for listing, creating, editing, approving, revising,
 * changing status, looking up numbers and series, fetching by id and deleting. Every method takes
 * the same three steps: it builds a request through the ApiManager with a new
 * CancellationTokenSource and the active company and branch read from ISettingsService, registers
 * that token in the manager's runningTasks under the request's Id, then awaits the
 * IGenericRepository method that matches the call's HTTP verb and result shape. The only state the
 * calls share is the ApiManager and its runningTasks collection.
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
    public class VendorPaymentService : IVendorPaymentService
    {
        private readonly IGenericRepository _genericRepository;
        private readonly ISettingsService _settingsService;
        /// <summary>
        /// Created once in the constructor, so every call made through this service instance goes
        /// through the same manager and the same runningTasks collection.
        /// </summary>
        private readonly ApiManager<IVendorPaymentEndPoint> vendorPaymentEndPoint;

        public VendorPaymentService(IGenericRepository genericRepository, ISettingsService settingsService)
        {
            _genericRepository = genericRepository;
            _settingsService = settingsService;
            vendorPaymentEndPoint = new ApiManager<IVendorPaymentEndPoint>();
        }

        /// <summary>
        /// Company and branch are not parameters but are read from the settings on each call, so
        /// switching the active company or branch affects the next call without rebuilding the
        /// service. The paging, ordering and filter values go to the endpoint unchanged, and the
        /// repository's paginated-list reader builds the result.
        /// </summary>
        public async Task<ResponseModel<VendorPayment>> GetAllVendorPayment(int page, int pageSize, string orderBy, bool ascsorting, string filter)
        {
            var token = new CancellationTokenSource();
            // UserInitiated is the Fusillade priority for requests a user is waiting on, and every
            // call in this service uses that same priority.
            var request = vendorPaymentEndPoint.RemoteRequestAsync(vendorPaymentEndPoint.api.GetApi(Fusillade.Priority.UserInitiated).GetVendorPaymentPaginated(page, pageSize, orderBy, ascsorting, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, filter, token.Token));
            // The token can only be registered after RemoteRequestAsync returns, because its key
            // is the Id of the task that call produces.
            vendorPaymentEndPoint.runningTasks.Add(request.Id, token);
            return await _genericRepository.GetAsyncPaginatedList<VendorPayment>(request);
        }

        /// <summary>
        /// Sends the whole model as the body with no separate id, and asks the repository to read
        /// the reply back as a single VendorPayment through ReturnType.Model.
        /// </summary>
        public async Task<ResponseModel<VendorPayment>> AddVendorPayment(VendorPayment model)
        {
            var jsonToSend = JsonConvert.SerializeObject(model);
            var token = new CancellationTokenSource();
            var request = vendorPaymentEndPoint.RemoteRequestAsync(vendorPaymentEndPoint.api.GetApi(Fusillade.Priority.UserInitiated).AddVendorPayment(model, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, token.Token));
            vendorPaymentEndPoint.runningTasks.Add(request.Id, token);
            return await _genericRepository.PostAsync<VendorPayment>(request, ReturnType.Model);
        }

        /// <summary>
        /// Unlike the add call, the endpoint takes model.Id as its own argument next to the body,
        /// so the model must carry the id of an existing payment, and the reply goes through
        /// PutAsync.
        /// </summary>
        public async Task<ResponseModel<VendorPayment>> EditVendorPayment(VendorPayment model)
        {
            var token = new CancellationTokenSource();
            var request = vendorPaymentEndPoint.RemoteRequestAsync(vendorPaymentEndPoint.api.GetApi(Fusillade.Priority.UserInitiated).EditVendorPayment(model, model.Id, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, token.Token));
            vendorPaymentEndPoint.runningTasks.Add(request.Id, token);
            return await _genericRepository.PutAsync<VendorPayment>(request, ReturnType.Model);
        }
        /// <summary>
        /// Takes the same arguments as AddVendorPayment but calls a separate endpoint; the reply is
        /// posted and read back as a single model.
        /// </summary>
        public async Task<ResponseModel<VendorPayment>> AddAndApproveVendorPayment(VendorPayment model)
        {
            var token = new CancellationTokenSource();
            var request = vendorPaymentEndPoint.RemoteRequestAsync(vendorPaymentEndPoint.api.GetApi(Fusillade.Priority.UserInitiated).AddAndApproveVendorPayment(model, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, token.Token));
            vendorPaymentEndPoint.runningTasks.Add(request.Id, token);
            var jsonToSend = JsonConvert.SerializeObject(model);
            return await _genericRepository.PostAsync<VendorPayment>(request, ReturnType.Model);
        }
        /// <summary>
        /// Follows EditVendorPayment, passing model.Id next to the body and reading the reply
        /// through PutAsync, but calls the update-and-approve endpoint.
        /// </summary>
        public async Task<ResponseModel<VendorPayment>> UpdateAndApproveVendorPayment(VendorPayment model)
        {
            var token = new CancellationTokenSource();
            var request = vendorPaymentEndPoint.RemoteRequestAsync(vendorPaymentEndPoint.api.GetApi(Fusillade.Priority.UserInitiated).UpdateAndApproveVendorPayment(model, model.Id, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, token.Token));
            vendorPaymentEndPoint.runningTasks.Add(request.Id, token);
            var jsonToSend = JsonConvert.SerializeObject(model);
            return await _genericRepository.PutAsync<VendorPayment>(request, ReturnType.Model);
        }
        /// <summary>
        /// Uses PutAsync like the edit calls, yet the endpoint gets no separate id, so any id it
        /// needs has to come from the model body.
        /// </summary>
        public async Task<ResponseModel<VendorPayment>> ReviseVendorPayment(VendorPayment model)
        {
            var token = new CancellationTokenSource();
            var request = vendorPaymentEndPoint.RemoteRequestAsync(vendorPaymentEndPoint.api.GetApi(Fusillade.Priority.UserInitiated).ReviseVendorPayment(model, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, token.Token));
            vendorPaymentEndPoint.runningTasks.Add(request.Id, token);
            var jsonToSend = JsonConvert.SerializeObject(model);
            return await _genericRepository.PutAsync<VendorPayment>(request, ReturnType.Model);
        }
        /// <summary>
        /// The status calls take only an id, and their argument order is company, branch, id,
        /// whereas the edit calls put the id before company and branch. The result is typed as
        /// object, so callers get the repository's response without a typed payload.
        /// </summary>
        public async Task<ResponseModel<object>> MarkAsPendingVendorPayment(int id)
        {
            var token = new CancellationTokenSource();
            var request = vendorPaymentEndPoint.RemoteRequestAsync(vendorPaymentEndPoint.api.GetApi(Fusillade.Priority.UserInitiated).MarkAsPendingVendorPayment(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, id, token.Token));
            vendorPaymentEndPoint.runningTasks.Add(request.Id, token);
            return await _genericRepository.PatchAsync<object>(request);
        }

        /// <summary>
        /// Sends the same company, branch and id arguments as the pending call, only to the
        /// approval endpoint, again through PatchAsync.
        /// </summary>
        public async Task<ResponseModel<object>> MarkAsApprovedVendorPayment(int id)
        {
            var token = new CancellationTokenSource();
            var request = vendorPaymentEndPoint.RemoteRequestAsync(vendorPaymentEndPoint.api.GetApi(Fusillade.Priority.UserInitiated).MarkAsApprovedVendorPayment(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, id, token.Token));
            vendorPaymentEndPoint.runningTasks.Add(request.Id, token);
            return await _genericRepository.PatchAsync<object>(request);
        }
        /// <summary>
        /// Identical in shape to the other status calls; only the endpoint differs.
        /// </summary>
        public async Task<ResponseModel<object>> MarkAsVoidVendorPayment(int id)
        {
            var token = new CancellationTokenSource();
            var request = vendorPaymentEndPoint.RemoteRequestAsync(vendorPaymentEndPoint.api.GetApi(Fusillade.Priority.UserInitiated).MarkAsVoidVendorPayment(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, id, token.Token));
            vendorPaymentEndPoint.runningTasks.Add(request.Id, token);
            return await _genericRepository.PatchAsync<object>(request);
        }

        /// <summary>
        /// Takes no id, only company and branch, and reads the reply through GetJsonResultAsync
        /// rather than GetAsync, returning it as a VendorPayment.
        /// </summary>
        public async Task<ResponseModel<VendorPayment>> GetProposedNumber()
        {
            var token = new CancellationTokenSource();
            var request = vendorPaymentEndPoint.RemoteRequestAsync(vendorPaymentEndPoint.api.GetApi(Fusillade.Priority.UserInitiated).GetProposedNumber(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, token.Token));
            vendorPaymentEndPoint.runningTasks.Add(request.Id, token);
            return await _genericRepository.GetJsonResultAsync<VendorPayment>(request);
        }
        /// <summary>
        /// Reads the reply through PostAsync with ReturnType.ModelList instead of ReturnType.Model,
        /// and the result is typed as string.
        /// </summary>
        public async Task<ResponseModel<string>> GetSeries()
        {
            var token = new CancellationTokenSource();
            var request = vendorPaymentEndPoint.RemoteRequestAsync(vendorPaymentEndPoint.api.GetApi(Fusillade.Priority.UserInitiated).GetSeries(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, token.Token));
            vendorPaymentEndPoint.runningTasks.Add(request.Id, token);
            return await _genericRepository.PostAsync<string>(request, ReturnType.ModelList);
        }

        /// <summary>
        /// Fetches one payment by id within the active company and branch, using the repository's
        /// plain GetAsync reader.
        /// </summary>
        public async Task<ResponseModel<VendorPayment>> GetVendorPayment(int id)
        {
            var token = new CancellationTokenSource();
            var request = vendorPaymentEndPoint.RemoteRequestAsync(vendorPaymentEndPoint.api.GetApi(Fusillade.Priority.UserInitiated).GetVendorPayment(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, id, token.Token));
            vendorPaymentEndPoint.runningTasks.Add(request.Id, token);
            return await _genericRepository.GetAsync<VendorPayment>(request);
        }

        /// <summary>
        /// Removes the record with the given id under the active company and branch through
        /// DeleteAsync, with the response typed as VendorPayment.
        /// </summary>
        public async Task<ResponseModel<VendorPayment>> DeleteVendorPayments(int id)
        {
            var token = new CancellationTokenSource();
            var request = vendorPaymentEndPoint.RemoteRequestAsync(vendorPaymentEndPoint.api.GetApi(Fusillade.Priority.UserInitiated).DeleteVendorPayment(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, id, token.Token));
            vendorPaymentEndPoint.runningTasks.Add(request.Id, token);
            return await _genericRepository.DeleteAsync<VendorPayment>(request);
        }
    }
}
