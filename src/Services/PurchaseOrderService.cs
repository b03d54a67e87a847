/*
 * Sends purchase order operations to a remote API and hands each pending request to a shared
 * repository that turns the reply into a ResponseModel. Every public method follows the same path:
 * create a CancellationTokenSource, build the request through the ApiManager with Fusillade's
 * UserInitiated priority and the company and branch currently held in settings, record the token
 * source in the manager's runningTasks under the request's Id, then await the repository method
 * that matches the HTTP verb and the expected result shape. Apart from the manager and the two
 * injected services, the methods share no state.
 */
using LorroTix.Api.Core;
using LorroTix.Api.Interface;
using LorroTix.Extensions;
using LorroTix.Models;
using LorroTix.Services.Interface;
using System;
using System.Net.Http;
using System.Threading.Tasks;
using LorroTix.Enumerations;
using System.Threading;
using Newtonsoft.Json;

namespace LorroTix.Services
{
    public class PurchaseOrderService : IPurchaseOrderService
    {
        /// <summary>
        /// Awaits each built request and converts the reply. Which of its methods is called decides
        /// how the answer is read: GetAsync, GetAsyncPaginatedList, GetJsonResultAsync, PostAsync,
        /// PutAsync, PatchAsync or DeleteAsync.
        /// </summary>
        private readonly IGenericRepository _genericRepository;
        /// <summary>
        /// Supplies ActiveCompanySetting and BranchIdSetting. Both are read again on every call, so
        /// a change in settings applies from the next request on.
        /// </summary>
        private readonly ISettingsService _settingsService;
        /// <summary>
        /// Built in the constructor rather than injected, so each service instance reaches the API
        /// proxy and runningTasks through its own manager.
        /// </summary>
        private readonly ApiManager<IPurchaseOrderEndPoint> PurchaseOrderEndPoint;

        public PurchaseOrderService(IGenericRepository genericRepository, ISettingsService settingsService)
        {
            this._genericRepository = genericRepository;
            this._settingsService = settingsService;
            PurchaseOrderEndPoint = new ApiManager<IPurchaseOrderEndPoint>();
        }

        /// <summary>
        /// Requests one page of orders. Page, pageSize, orderBy, ascsorting and filter go to the
        /// endpoint unchanged, and GetAsyncPaginatedList reads the reply as a paged list. Nothing
        /// is range-checked here, so a page of 0 or a negative pageSize reaches the server as
        /// given.
        /// </summary>
        public async Task<ResponseModel<PurchaseOrder>> GetAllPurchaseOrder(int page, int pageSize, string orderBy, bool ascsorting, string filter)
        {
            // The token of this source goes into the endpoint call, so cancelling the source found
            // in runningTasks cancels this request.
            var cts = new CancellationTokenSource();

            var requestPurchaseOrder = PurchaseOrderEndPoint.RemoteRequestAsync(PurchaseOrderEndPoint.api.GetApi(Fusillade.Priority.UserInitiated).GetPurchaseOrderPaginated(page, pageSize, orderBy, ascsorting, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, filter, cts.Token));

            // The request must exist before this line, since its Id is the key. The entry is added
            // before the request is awaited, so it can be cancelled while it runs.
            PurchaseOrderEndPoint.runningTasks.Add(requestPurchaseOrder.Id, cts);

            return await _genericRepository.GetAsyncPaginatedList<PurchaseOrder>(requestPurchaseOrder);

        }

        /// <summary>
        /// Fetches one order by id within the active company and branch. GetAsync reads the reply
        /// as a single PurchaseOrder.
        /// </summary>
        public async Task<ResponseModel<PurchaseOrder>> GetPurchaseOrder(int id)
        {
            var cts = new CancellationTokenSource();

            var requestPurchaseOrder = PurchaseOrderEndPoint.RemoteRequestAsync(PurchaseOrderEndPoint.api.GetApi(Fusillade.Priority.UserInitiated).GetPurchaseOrder(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, id, cts.Token));

            PurchaseOrderEndPoint.runningTasks.Add(requestPurchaseOrder.Id, cts);

            return await _genericRepository.GetAsync<PurchaseOrder>(requestPurchaseOrder);

        }

        /// <summary>
        /// Asks the server for the next proposed order number for the active company and branch.
        /// The reply is read by GetJsonResultAsync instead of GetAsync, still typed as
        /// PurchaseOrder.
        /// </summary>
        public async Task<ResponseModel<PurchaseOrder>> GetProposedNumber()
        {
            var cts = new CancellationTokenSource();

            var requestPurchaseOrder = PurchaseOrderEndPoint.RemoteRequestAsync(PurchaseOrderEndPoint.api.GetApi(Fusillade.Priority.UserInitiated).GetProposedNumber(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, cts.Token));

            PurchaseOrderEndPoint.runningTasks.Add(requestPurchaseOrder.Id, cts);

            return await _genericRepository.GetJsonResultAsync<PurchaseOrder>(requestPurchaseOrder);

        }

        /// <summary>
        /// Loads the series values for the active company and branch. The reply goes through
        /// PostAsync with ReturnType.ModelList and comes back as a ResponseModel of strings.
        /// </summary>
        public async Task<ResponseModel<string>> GetSeries()
        {
            var cts = new CancellationTokenSource();

            var requestPurchaseOrder = PurchaseOrderEndPoint.RemoteRequestAsync(PurchaseOrderEndPoint.api.GetApi(Fusillade.Priority.UserInitiated).GetSeries(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, cts.Token));

            PurchaseOrderEndPoint.runningTasks.Add(requestPurchaseOrder.Id, cts);

            return await _genericRepository.PostAsync<string>(requestPurchaseOrder, ReturnType.ModelList);

        }

        /// <summary>
        /// Removes the order with the given id. DeleteAsync returns the outcome typed as
        /// PurchaseOrder.
        /// </summary>
        public async Task<ResponseModel<PurchaseOrder>> DeletePurchaseOrders(int id)
        {
            var cts = new CancellationTokenSource();

            var requestPurchaseOrder = PurchaseOrderEndPoint.RemoteRequestAsync(PurchaseOrderEndPoint.api.GetApi(Fusillade.Priority.UserInitiated).DeletePurchaseOrder(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, id, cts.Token));

            PurchaseOrderEndPoint.runningTasks.Add(requestPurchaseOrder.Id, cts);

            return await _genericRepository.DeleteAsync<PurchaseOrder>(requestPurchaseOrder);

        }

        /// <summary>
        /// Creates an order. The model is passed as the first endpoint argument, ahead of company
        /// and branch, and PostAsync with ReturnType.Model reads the answer as one PurchaseOrder.
        /// </summary>
        public async Task<ResponseModel<PurchaseOrder>> AddPurchaseOrder(PurchaseOrder model)
        {
            var cts = new CancellationTokenSource();

            var requestPurchaseOrder = PurchaseOrderEndPoint.RemoteRequestAsync(PurchaseOrderEndPoint.api.GetApi(Fusillade.Priority.UserInitiated).AddPurchaseOrder(model, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, cts.Token));

            PurchaseOrderEndPoint.runningTasks.Add(requestPurchaseOrder.Id, cts);

            return await _genericRepository.PostAsync<PurchaseOrder>(requestPurchaseOrder, ReturnType.Model);
        }

        /// <summary>
        /// Updates an existing order, with model.Id naming the record to change. Because model is
        /// dereferenced while the arguments are built, a null model throws NullReferenceException
        /// before any request is built or registered.
        /// </summary>
        public async Task<ResponseModel<PurchaseOrder>> EditPurchaseOrder(PurchaseOrder model)
        {
            var cts = new CancellationTokenSource();

            var requestPurchaseOrder = PurchaseOrderEndPoint.RemoteRequestAsync(PurchaseOrderEndPoint.api.GetApi(Fusillade.Priority.UserInitiated).EditPurchaseOrder(model, model.Id, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, cts.Token));

            PurchaseOrderEndPoint.runningTasks.Add(requestPurchaseOrder.Id, cts);

            return await _genericRepository.PutAsync<PurchaseOrder>(requestPurchaseOrder, ReturnType.Model);
        }

        /// <summary>
        /// Follows the AddPurchaseOrder flow but calls the endpoint that adds and approves in one
        /// request. PostAsync reads the reply as one PurchaseOrder.
        /// </summary>
        public async Task<ResponseModel<PurchaseOrder>> AddAndApprovePurchaseOrder(PurchaseOrder model)
        {
            var cts = new CancellationTokenSource();

            var requestPurchaseOrder = PurchaseOrderEndPoint.RemoteRequestAsync(PurchaseOrderEndPoint.api.GetApi(Fusillade.Priority.UserInitiated).AddAndApprovePurchaseOrder(model, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, cts.Token));

            PurchaseOrderEndPoint.runningTasks.Add(requestPurchaseOrder.Id, cts);

            var json = JsonConvert.SerializeObject(model);

            return await _genericRepository.PostAsync<PurchaseOrder>(requestPurchaseOrder, ReturnType.Model);
        }

        /// <summary>
        /// Follows the EditPurchaseOrder flow, sending both model and model.Id, but uses the
        /// update-and-approve endpoint. A null model fails in the same way, before the request
        /// exists.
        /// </summary>
        public async Task<ResponseModel<PurchaseOrder>> UpdateAndApprovePurchaseOrder(PurchaseOrder model)
        {
            var cts = new CancellationTokenSource();

            var requestPurchaseOrder = PurchaseOrderEndPoint.RemoteRequestAsync(PurchaseOrderEndPoint.api.GetApi(Fusillade.Priority.UserInitiated).UpdateAndApprovePurchaseOrder(model, model.Id, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, cts.Token));

            PurchaseOrderEndPoint.runningTasks.Add(requestPurchaseOrder.Id, cts);

            var json = JsonConvert.SerializeObject(model);

            return await _genericRepository.PutAsync<PurchaseOrder>(requestPurchaseOrder, ReturnType.Model);
        }

        /// <summary>
        /// Asks the server to build a purchase receipt from the order with this id. The reply is
        /// read as a PurchaseReceipt, not a PurchaseOrder.
        /// </summary>
        public async Task<ResponseModel<PurchaseReceipt>> CreatePurchaseReceiptFromOrder(int id)
        {
            var cts = new CancellationTokenSource();

            var requestPurchaseOrder = PurchaseOrderEndPoint.RemoteRequestAsync(PurchaseOrderEndPoint.api.GetApi(Fusillade.Priority.UserInitiated).CreatePurchaseReceiptFromOrder(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, id, cts.Token));

            PurchaseOrderEndPoint.runningTasks.Add(requestPurchaseOrder.Id, cts);

            return await _genericRepository.PostAsync<PurchaseReceipt>(requestPurchaseOrder, ReturnType.Model);
        }

        /// <summary>
        /// Works like CreatePurchaseReceiptFromOrder, but the server builds a purchase invoice and
        /// the reply is read as a PurchaseInvoice.
        /// </summary>
        public async Task<ResponseModel<PurchaseInvoice>> CreatePurchaseInvoiceFromOrder(int id)
        {
            var cts = new CancellationTokenSource();

            var requestPurchaseOrder = PurchaseOrderEndPoint.RemoteRequestAsync(PurchaseOrderEndPoint.api.GetApi(Fusillade.Priority.UserInitiated).CreatePurchaseInvoiceFromOrder(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, id, cts.Token));

            PurchaseOrderEndPoint.runningTasks.Add(requestPurchaseOrder.Id, cts);

            return await _genericRepository.PostAsync<PurchaseInvoice>(requestPurchaseOrder, ReturnType.Model);
        }
        
        /// <summary>
        /// Sets the order with this id to pending through PatchAsync. The result is typed object,
        /// so callers get no typed order back.
        /// </summary>
        public async Task<ResponseModel<object>> MarkAsPendingPurchaseOrder(int id)
        {
            var cts = new CancellationTokenSource();

            var requestPurchaseOrder = PurchaseOrderEndPoint.RemoteRequestAsync(PurchaseOrderEndPoint.api.GetApi(Fusillade.Priority.UserInitiated).MarkAsPendingPurchaseOrder(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, id, cts.Token));

            PurchaseOrderEndPoint.runningTasks.Add(requestPurchaseOrder.Id, cts);

            return await _genericRepository.PatchAsync<object>(requestPurchaseOrder);

        }

        /// <summary>
        /// Same PATCH flow as MarkAsPendingPurchaseOrder, aimed at the approve endpoint.
        /// </summary>
        public async Task<ResponseModel<object>> MarkAsApprovedPurchaseOrder(int id)
        {
            var cts = new CancellationTokenSource();

            var requestPurchaseOrder = PurchaseOrderEndPoint.RemoteRequestAsync(PurchaseOrderEndPoint.api.GetApi(Fusillade.Priority.UserInitiated).MarkAsApprovedPurchaseOrder(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, id, cts.Token));

            PurchaseOrderEndPoint.runningTasks.Add(requestPurchaseOrder.Id, cts);

            return await _genericRepository.PatchAsync<object>(requestPurchaseOrder);
        }

        /// <summary>
        /// Same PATCH flow, aimed at the cancel endpoint for the given id.
        /// </summary>
        public async Task<ResponseModel<object>> MarkAsCancelledPurchaseOrder(int id)
        {
            var cts = new CancellationTokenSource();

            var requestPurchaseOrder = PurchaseOrderEndPoint.RemoteRequestAsync(PurchaseOrderEndPoint.api.GetApi(Fusillade.Priority.UserInitiated).MarkAsCancelledPurchaseOrder(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, id, cts.Token));

            PurchaseOrderEndPoint.runningTasks.Add(requestPurchaseOrder.Id, cts);

            return await _genericRepository.PatchAsync<object>(requestPurchaseOrder);
        }

        /// <summary>
        /// Same PATCH flow, aimed at the complete endpoint for the given id.
        /// </summary>
        public async Task<ResponseModel<object>> MarkAsCompletedPurchaseOrder(int id)
        {
            var cts = new CancellationTokenSource();

            var requestPurchaseOrder = PurchaseOrderEndPoint.RemoteRequestAsync(PurchaseOrderEndPoint.api.GetApi(Fusillade.Priority.UserInitiated).MarkAsCompletedPurchaseOrder(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, id, cts.Token));

            PurchaseOrderEndPoint.runningTasks.Add(requestPurchaseOrder.Id, cts);

            return await _genericRepository.PatchAsync<object>(requestPurchaseOrder);
        }

        /// <summary>
        /// Sends the model to the revise endpoint. Unlike EditPurchaseOrder, no separate id
        /// argument is passed. PutAsync reads the reply as one PurchaseOrder.
        /// </summary>
        public async Task<ResponseModel<PurchaseOrder>> RevisePurchaseOrder(PurchaseOrder model)
        {
            var cts = new CancellationTokenSource();

            var requestPurchaseOrder = PurchaseOrderEndPoint.RemoteRequestAsync(PurchaseOrderEndPoint.api.GetApi(Fusillade.Priority.UserInitiated).RevisePurchaseOrder(model, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, cts.Token));

            PurchaseOrderEndPoint.runningTasks.Add(requestPurchaseOrder.Id, cts);

            var json = JsonConvert.SerializeObject(model);

            return await _genericRepository.PutAsync<PurchaseOrder>(requestPurchaseOrder, ReturnType.Model);
        }

    }
}
