/*
 * Wraps each sale delivery operation of the remote API in the same steps. It creates a
 * CancellationTokenSource and builds the endpoint call from the arguments, the active company and
 * branch read from ISettingsService, and the token. It starts that call through
 * ApiManager.RemoteRequestAsync, records the task's Id with its token source in runningTasks, then
 * awaits the IGenericRepository helper that turns the response into a ResponseModel. Company and
 * branch are read again on every call, so a change in settings affects only requests started
 * afterwards.
 */
using Newtonsoft.Json;
using LorroTix.Api.Core;
using LorroTix.Api.Interface;
using LorroTix.Enumerations;
using LorroTix.Models;
using LorroTix.Services.Interface;
using System.Threading.Tasks;
namespace LorroTix.Services
{
    /// <summary>
    /// Methods are independent of each other and can be called in any order; the only shared
    /// mutable state they touch is the runningTasks collection of the ApiManager field.
    /// </summary>
    public class SaleDeliveryService : ISaleDeliveryService
    {
        private readonly IGenericRepository _genericRepository;
        private readonly ISettingsService _settingsService;
        /// <summary>
        /// Created in the constructor rather than injected, and used by every method both to get
        /// the API client and to register running requests.
        /// </summary>
        private readonly ApiManager<ISaleDeliveryEndPoint> SaleDeliveryEndPoint;
        public SaleDeliveryService(IGenericRepository genericRepository, ISettingsService settingsService)
        {
            _genericRepository = genericRepository;
            _settingsService = settingsService;
            SaleDeliveryEndPoint = new ApiManager<ISaleDeliveryEndPoint>();
        }
        #region SaleDelivery - CRUD
        /// <summary>
        /// Paging, ordering and filter values are forwarded unchanged, and GetAsyncPaginatedList
        /// reads the response, so page numbering and filter format are whatever the endpoint
        /// accepts.
        /// </summary>
        public async Task<ResponseModel<SaleDelivery>> GetAllSaleDelivery(int page, int pageSize, string orderBy, bool ascsorting, string filter)
        {
            // A new token source per call means each request has its own cancellation, independent
            // of any other request in flight.
            var cts = new System.Threading.CancellationTokenSource();
            var task = SaleDeliveryEndPoint.RemoteRequestAsync
                (SaleDeliveryEndPoint.api.GetApi(Fusillade.Priority.UserInitiated).GetSaleDeliveryPaginated
                (page, pageSize, orderBy, ascsorting, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, filter, cts.Token));
            // Registered before the await so the request can be cancelled while it runs; the key
            // is the Task's Id, paired with the token source that was passed into that same
            // request.
            SaleDeliveryEndPoint.runningTasks.Add(task.Id, cts);
            return await _genericRepository.GetAsyncPaginatedList<SaleDelivery>(task);
        }
        /// <summary>
        /// The response is read with ReturnType.Model, so the ResponseModel carries a single
        /// SaleDelivery rather than a list.
        /// </summary>
        public async Task<ResponseModel<SaleDelivery>> AddSaleDelivery(SaleDelivery model)
        {
            var cts = new System.Threading.CancellationTokenSource();
            var task = SaleDeliveryEndPoint.RemoteRequestAsync
                (SaleDeliveryEndPoint.api.GetApi(Fusillade.Priority.UserInitiated).AddSaleDelivery
                (model, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, cts.Token));
            SaleDeliveryEndPoint.runningTasks.Add(task.Id, cts);
            return await _genericRepository.PostAsync<SaleDelivery>(task, Enumerations.ReturnType.Model);
        }
        /// <summary>
        /// Only the id comes from the caller; the request always targets the company and branch
        /// currently held in settings.
        /// </summary>
        public async Task<ResponseModel<SaleDelivery>> DeleteSaleDeliveries(int id)
        {
            var cts = new System.Threading.CancellationTokenSource();
            var task = SaleDeliveryEndPoint.RemoteRequestAsync
                (SaleDeliveryEndPoint.api.GetApi(Fusillade.Priority.UserInitiated).DeleteSaleDelivery
                (_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, id, cts.Token));
            SaleDeliveryEndPoint.runningTasks.Add(task.Id, cts);
            return await _genericRepository.DeleteAsync<SaleDelivery>(task);
        }
        /// <summary>
        /// Read with GetJsonResultAsync rather than GetAsync, so the response goes through the
        /// repository's JSON-result helper before landing in a SaleDelivery-typed ResponseModel.
        /// </summary>
        public async Task<ResponseModel<SaleDelivery>> GetProposedNumber()
        {
            var cts = new System.Threading.CancellationTokenSource();
            var task = SaleDeliveryEndPoint.RemoteRequestAsync
                             (SaleDeliveryEndPoint.api.GetApi(Fusillade.Priority.UserInitiated).GetProposedNumber
                             (_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, cts.Token));
            SaleDeliveryEndPoint.runningTasks.Add(task.Id, cts);
            return await _genericRepository.GetJsonResultAsync<SaleDelivery>(task);
        }
        /// <summary>
        /// The result type is string and the repository is told ReturnType.ModelList, so the
        /// response is handled as a list of strings rather than one value.
        /// </summary>
        public async Task<ResponseModel<string>> GetSeries()
        {
            var cts = new System.Threading.CancellationTokenSource();
            var task = SaleDeliveryEndPoint.RemoteRequestAsync
                             (SaleDeliveryEndPoint.api.GetApi(Fusillade.Priority.UserInitiated).GetSeries
                             (_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, cts.Token));
            SaleDeliveryEndPoint.runningTasks.Add(task.Id, cts);
            return await _genericRepository.PostAsync<string>(task, Enumerations.ReturnType.ModelList);
        }
        /// <summary>
        /// Only model.Id is read from the argument; a null model throws a NullReferenceException
        /// while the call is being built, before any request starts.
        /// </summary>
        public async Task<ResponseModel<SaleDelivery>> GetSaleDeliveryById(SaleDelivery model)
        {
            var cts = new System.Threading.CancellationTokenSource();
            var task = SaleDeliveryEndPoint.RemoteRequestAsync
                                (SaleDeliveryEndPoint.api.GetApi(Fusillade.Priority.UserInitiated).GetSaleDeliveryById
                                (_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, model.Id, cts.Token));
            SaleDeliveryEndPoint.runningTasks.Add(task.Id, cts);
            return await _genericRepository.GetAsync<SaleDelivery>(task);
        }
        /// <summary>
        /// The id is sent both inside the model and as its own argument; both come from the same
        /// object, so they always match.
        /// </summary>
        public async Task<ResponseModel<SaleDelivery>> EditSaleDelivery(SaleDelivery model)
        {
            var cts = new System.Threading.CancellationTokenSource();
            var task = SaleDeliveryEndPoint.RemoteRequestAsync
                             (SaleDeliveryEndPoint.api.GetApi(Fusillade.Priority.UserInitiated).EditSaleDelivery
                (model, model.Id, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, cts.Token));
            SaleDeliveryEndPoint.runningTasks.Add(task.Id, cts);
            return await _genericRepository.PutAsync<SaleDelivery>(task, Enumerations.ReturnType.Model);
        }
        /// <summary>
        /// Creation and approval travel in one request; allowOutOfStock defaults to false and is
        /// forwarded as given.
        /// </summary>
        public async Task<ResponseModel<SaleDelivery>> AddAndApproveSaleDelivery(SaleDelivery model, bool allowOutOfStock = false)
        {
            var cts = new System.Threading.CancellationTokenSource();
            var task = SaleDeliveryEndPoint.RemoteRequestAsync
                (SaleDeliveryEndPoint.api.GetApi(Fusillade.Priority.UserInitiated).AddAndApproveSaleDelivery
                (model, allowOutOfStock, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, cts.Token));
            SaleDeliveryEndPoint.runningTasks.Add(task.Id, cts);
            var body = JsonConvert.SerializeObject(model);
            return await _genericRepository.PostAsync<SaleDelivery>(task, Enumerations.ReturnType.Model);
        }
        /// <summary>
        /// Sends the model together with model.Id as a separate argument and reads the answer
        /// through PutAsync as a single SaleDelivery.
        /// </summary>
        public async Task<ResponseModel<SaleDelivery>> UpdateAndApproveSaleDelivery(SaleDelivery model, bool allowOutOfStock = false)
        {
            var cts = new System.Threading.CancellationTokenSource();
            var task = SaleDeliveryEndPoint.RemoteRequestAsync
                (SaleDeliveryEndPoint.api.GetApi(Fusillade.Priority.UserInitiated).UpdateAndApproveSaleDelivery
                (model, allowOutOfStock, model.Id, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, cts.Token));
            SaleDeliveryEndPoint.runningTasks.Add(task.Id, cts);
            var body = JsonConvert.SerializeObject(model);
            return await _genericRepository.PutAsync<SaleDelivery>(task, Enumerations.ReturnType.Model);
        }
        /// <summary>
        /// Unlike UpdateAndApproveSaleDelivery, no separate id argument is passed; the endpoint
        /// receives only the model, the flag, company and branch.
        /// </summary>
        public async Task<ResponseModel<SaleDelivery>> ReviseSaleDelivery(SaleDelivery model, bool allowOutOfStock = false)
        {
            var cts = new System.Threading.CancellationTokenSource();
            var task = SaleDeliveryEndPoint.RemoteRequestAsync
                (SaleDeliveryEndPoint.api.GetApi(Fusillade.Priority.UserInitiated).ReviseSaleDelivery
                (model, allowOutOfStock, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, cts.Token));
            SaleDeliveryEndPoint.runningTasks.Add(task.Id, cts);
            var body = JsonConvert.SerializeObject(model);
            return await _genericRepository.PutAsync<SaleDelivery>(task, Enumerations.ReturnType.Model);
        }
        /// <summary>
        /// Posts against the given id and reads the answer as a single SaleInvoice, so the caller
        /// gets an invoice object back, not a delivery.
        /// </summary>
        public async Task<ResponseModel<SaleInvoice>> CreateSaleDeliveryFormInvoice(int id)
        {
            var cts = new System.Threading.CancellationTokenSource();
            var task = SaleDeliveryEndPoint.RemoteRequestAsync
                             (SaleDeliveryEndPoint.api.GetApi(Fusillade.Priority.UserInitiated).CreateSaleInvoiceFromInvoice
                             (_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, id, cts.Token));
            SaleDeliveryEndPoint.runningTasks.Add(task.Id, cts);
            return await _genericRepository.PostAsync<SaleInvoice>(task, Enumerations.ReturnType.Model);
        }
        #endregion

        #region SaleDelivery - Operations - Pending | Void

        /// <summary>
        /// Status changes go through PatchAsync typed as object, so the ResponseModel payload is
        /// untyped and callers should rely on its status information rather than a SaleDelivery.
        /// </summary>
        public async Task<ResponseModel<object>> MarkAsPendingSaleDelivery(int id)
        {
            var cts = new System.Threading.CancellationTokenSource();
            var task = SaleDeliveryEndPoint.RemoteRequestAsync
                                (SaleDeliveryEndPoint.api.GetApi(Fusillade.Priority.UserInitiated).MarkAsPendingSaleDelivery
                                (_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, id, cts.Token));
            SaleDeliveryEndPoint.runningTasks.Add(task.Id, cts);
            return await _genericRepository.PatchAsync<object>(task);
        }

        /// <summary>
        /// Same steps as MarkAsPendingSaleDelivery; only the endpoint method differs.
        /// </summary>
        public async Task<ResponseModel<object>> MarkAsVoidSaleDelivery(int id)
        {
            var cts = new System.Threading.CancellationTokenSource();
            var task = SaleDeliveryEndPoint.RemoteRequestAsync
                                (SaleDeliveryEndPoint.api.GetApi(Fusillade.Priority.UserInitiated).MarkAsVoidSaleDelivery
                                (_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, id, cts.Token));
            SaleDeliveryEndPoint.runningTasks.Add(task.Id, cts);
            return await _genericRepository.PatchAsync<object>(task);
        }

        #endregion
    }
}
