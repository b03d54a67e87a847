/*
 * Wraps each sale invoice operation of the remote API, using the same sequence for every call. It
 * creates a CancellationTokenSource and builds the endpoint call with the caller's arguments, the
 * active company and branch from ISettingsService, and the token. It starts the call through
 * ApiManager.RemoteRequestAsync, stores the task's Id with its token source in runningTasks, then
 * awaits the IGenericRepository helper that turns the response into a ResponseModel. Beyond plain
 * create, read, update and delete, invoices take an allowCreditLimit flag next to allowOutOfStock,
 * can be marked approved or sent, can be fetched as a PDF, and can seed a sales return.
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
    /// Keeps no per-request state of its own; each method stands alone and shares only the
    /// ApiManager field and its runningTasks collection with the others.
    /// </summary>
    public class SaleInvoiceService : ISaleInvoiceService
    {
        private readonly IGenericRepository _genericRepository;
        private readonly ISettingsService _settingsService;
        /// <summary>
        /// Built in the constructor rather than injected; every method uses it to obtain the API
        /// client and to register its running request.
        /// </summary>
        private readonly ApiManager<ISaleInvoiceEndPoint> SaleInvoiceEndPoint;
        public SaleInvoiceService(IGenericRepository genericRepository, ISettingsService settingsService)
        {
            _genericRepository = genericRepository;
            _settingsService = settingsService;
            SaleInvoiceEndPoint = new ApiManager<ISaleInvoiceEndPoint>();
        }
        #region SaleInvoice - CRUD
        /// <summary>
        /// Paging, ordering and filter values pass through unchanged to the endpoint, and
        /// GetAsyncPaginatedList reads the paged response.
        /// </summary>
        public async Task<ResponseModel<SaleInvoice>> GetAllSaleInvoice(int page, int pageSize, string orderBy, bool ascsorting, string filter)
        {
            // Each call gets its own token source, so cancelling one request leaves the others
            // running.
            var cts = new System.Threading.CancellationTokenSource();
            var task = SaleInvoiceEndPoint.RemoteRequestAsync
                (SaleInvoiceEndPoint.api.GetApi(Fusillade.Priority.UserInitiated).GetSaleInvoicePaginated
                (page, pageSize, orderBy, ascsorting, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, filter, cts.Token));
            // Registering before the await keeps the request cancellable for its whole run; the
            // key is the Task's Id, the value the token source whose token that request carries.
            SaleInvoiceEndPoint.runningTasks.Add(task.Id, cts);
            return await _genericRepository.GetAsyncPaginatedList<SaleInvoice>(task);
        }
        /// <summary>
        /// The response is read with ReturnType.Model, so the ResponseModel carries one
        /// SaleInvoice.
        /// </summary>
        public async Task<ResponseModel<SaleInvoice>> AddSaleInvoice(SaleInvoice model)
        {
            var cts = new System.Threading.CancellationTokenSource();
            var task = SaleInvoiceEndPoint.RemoteRequestAsync
                (SaleInvoiceEndPoint.api.GetApi(Fusillade.Priority.UserInitiated).AddSaleInvoice
                (model, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, cts.Token));
            SaleInvoiceEndPoint.runningTasks.Add(task.Id, cts);
            var body = JsonConvert.SerializeObject(model);
            return await _genericRepository.PostAsync<SaleInvoice>(task, Enumerations.ReturnType.Model);
        }
        /// <summary>
        /// Only the id comes from the caller; company and branch are whatever settings hold at the
        /// moment of the call.
        /// </summary>
        public async Task<ResponseModel<SaleInvoice>> DeleteSaleInvoices(int id)
        {
            var cts = new System.Threading.CancellationTokenSource();
            var task = SaleInvoiceEndPoint.RemoteRequestAsync
                (SaleInvoiceEndPoint.api.GetApi(Fusillade.Priority.UserInitiated).DeleteSaleInvoice
                (_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, id, cts.Token));
            SaleInvoiceEndPoint.runningTasks.Add(task.Id, cts);
            return await _genericRepository.DeleteAsync<SaleInvoice>(task);
        }
        /// <summary>
        /// Uses GetJsonResultAsync rather than GetAsync, so the response is processed by the
        /// repository's JSON-result helper into a SaleInvoice-typed ResponseModel.
        /// </summary>
        public async Task<ResponseModel<SaleInvoice>> GetProposedNumber()
        {
            var cts = new System.Threading.CancellationTokenSource();
            var task = SaleInvoiceEndPoint.RemoteRequestAsync
                             (SaleInvoiceEndPoint.api.GetApi(Fusillade.Priority.UserInitiated).GetProposedNumber
                             (_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, cts.Token));
            SaleInvoiceEndPoint.runningTasks.Add(task.Id, cts);
            return await _genericRepository.GetJsonResultAsync<SaleInvoice>(task);
        }
        /// <summary>
        /// The repository is given ReturnType.ModelList with a string result type, so the response
        /// is treated as a list of strings.
        /// </summary>
        public async Task<ResponseModel<string>> GetSeries()
        {
            var cts = new System.Threading.CancellationTokenSource();
            var task = SaleInvoiceEndPoint.RemoteRequestAsync
                             (SaleInvoiceEndPoint.api.GetApi(Fusillade.Priority.UserInitiated).GetSeries
                             (_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, cts.Token));
            SaleInvoiceEndPoint.runningTasks.Add(task.Id, cts);
            return await _genericRepository.PostAsync<string>(task, Enumerations.ReturnType.ModelList);
        }
        /// <summary>
        /// Only model.Id is read; passing null throws a NullReferenceException while the call is
        /// built, before the request starts.
        /// </summary>
        public async Task<ResponseModel<SaleInvoice>> GetSaleInvoiceById(SaleInvoice model)
        {
            var cts = new System.Threading.CancellationTokenSource();
            var task = SaleInvoiceEndPoint.RemoteRequestAsync
                                (SaleInvoiceEndPoint.api.GetApi(Fusillade.Priority.UserInitiated).GetSaleInvoiceById
                                (_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, model.Id, cts.Token));
            SaleInvoiceEndPoint.runningTasks.Add(task.Id, cts);
            return await _genericRepository.GetAsync<SaleInvoice>(task);
        }
        /// <summary>
        /// The id is sent inside the model and again as a separate argument, both taken from the
        /// same object so they cannot differ.
        /// </summary>
        public async Task<ResponseModel<SaleInvoice>> EditSaleInvoice(SaleInvoice model)
        {
            var cts = new System.Threading.CancellationTokenSource();
            var task = SaleInvoiceEndPoint.RemoteRequestAsync
                             (SaleInvoiceEndPoint.api.GetApi(Fusillade.Priority.UserInitiated).EditSaleInvoice
                (model, model.Id, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, cts.Token));
            SaleInvoiceEndPoint.runningTasks.Add(task.Id, cts);
            var body = JsonConvert.SerializeObject(model);
            return await _genericRepository.PutAsync<SaleInvoice>(task, Enumerations.ReturnType.Model);
        }
        /// <summary>
        /// Both flags default to false and are forwarded in the order allowOutOfStock then
        /// allowCreditLimit, so a caller who sets only the second must name it or pass the first
        /// explicitly.
        /// </summary>
        public async Task<ResponseModel<SaleInvoice>> AddAndApproveSaleInvoice(SaleInvoice model, bool allowOutOfStock = false, bool allowCreditLimit = false)
        {
            var cts = new System.Threading.CancellationTokenSource();
            var task = SaleInvoiceEndPoint.RemoteRequestAsync
                (SaleInvoiceEndPoint.api.GetApi(Fusillade.Priority.UserInitiated).AddAndApproveSaleInvoice
                (model, allowOutOfStock, allowCreditLimit, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, cts.Token));
            SaleInvoiceEndPoint.runningTasks.Add(task.Id, cts);
            var body = JsonConvert.SerializeObject(model);
            return await _genericRepository.PostAsync<SaleInvoice>(task, Enumerations.ReturnType.Model);
        }
        /// <summary>
        /// Argument order differs from AddAndApproveSaleInvoice: model.Id follows the two flags and
        /// precedes company and branch; the answer is read through PutAsync as one SaleInvoice.
        /// </summary>
        public async Task<ResponseModel<SaleInvoice>> UpdateAndApproveSaleInvoice(SaleInvoice model, bool allowOutOfStock = false, bool allowCreditLimit = false)
        {
            var cts = new System.Threading.CancellationTokenSource();
            var task = SaleInvoiceEndPoint.RemoteRequestAsync
                (SaleInvoiceEndPoint.api.GetApi(Fusillade.Priority.UserInitiated).UpdateAndApproveSaleInvoice
                (model, allowOutOfStock, allowCreditLimit, model.Id, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, cts.Token));
            SaleInvoiceEndPoint.runningTasks.Add(task.Id, cts);
            var body = JsonConvert.SerializeObject(model);
            return await _genericRepository.PutAsync<SaleInvoice>(task, Enumerations.ReturnType.Model);
        }
        /// <summary>
        /// No separate id argument is sent, unlike UpdateAndApproveSaleInvoice; the endpoint
        /// receives the model, both flags, company and branch.
        /// </summary>
        public async Task<ResponseModel<SaleInvoice>> ReviseSaleInvoice(SaleInvoice model, bool allowOutOfStock = false, bool allowCreditLimit = false)
        {
            var cts = new System.Threading.CancellationTokenSource();
            var task = SaleInvoiceEndPoint.RemoteRequestAsync
                (SaleInvoiceEndPoint.api.GetApi(Fusillade.Priority.UserInitiated).ReviseSaleInvoice
                (model, allowOutOfStock, allowCreditLimit, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, cts.Token));
            SaleInvoiceEndPoint.runningTasks.Add(task.Id, cts);
            var body = JsonConvert.SerializeObject(model);
            return await _genericRepository.PutAsync<SaleInvoice>(task, Enumerations.ReturnType.Model);
        }

        #endregion

        #region SaleInvoice - Operations - Pending | Approved | Sent | Void

        /// <summary>
        /// Read through PatchAsync typed as object, so the payload is untyped and only the response
        /// status is meaningful to callers.
        /// </summary>
        public async Task<ResponseModel<object>> MarkAsPendingSaleInvoice(int id)
        {
            var cts = new System.Threading.CancellationTokenSource();
            var task = SaleInvoiceEndPoint.RemoteRequestAsync
                                (SaleInvoiceEndPoint.api.GetApi(Fusillade.Priority.UserInitiated).MarkAsPendingSaleInvoice
                                (_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, id, cts.Token));
            SaleInvoiceEndPoint.runningTasks.Add(task.Id, cts);
            return await _genericRepository.PatchAsync<object>(task);
        }
        /// <summary>
        /// The only status change that takes the stock and credit flags, and here the id comes
        /// before them; unlike pending and void, the response is read as a SaleInvoice.
        /// </summary>
        public async Task<ResponseModel<SaleInvoice>> MarkAsApprovedSaleInvoice(int id, bool allowOutOfStock = false, bool allowCreditLimit = false)
        {
            var cts = new System.Threading.CancellationTokenSource();
            var task = SaleInvoiceEndPoint.RemoteRequestAsync
                                (SaleInvoiceEndPoint.api.GetApi(Fusillade.Priority.UserInitiated).MarkAsApprovedSaleInvoice
                                (_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, id, allowOutOfStock, allowCreditLimit, cts.Token));
            SaleInvoiceEndPoint.runningTasks.Add(task.Id, cts);
            return await _genericRepository.PatchAsync<SaleInvoice>(task);
        }
        /// <summary>
        /// Takes only the id but, like approval, reads the patched response as a SaleInvoice rather
        /// than object.
        /// </summary>
        public async Task<ResponseModel<SaleInvoice>> MarkAsSentSaleInvoice(int id)
        {
            var cts = new System.Threading.CancellationTokenSource();
            var task = SaleInvoiceEndPoint.RemoteRequestAsync
                                (SaleInvoiceEndPoint.api.GetApi(Fusillade.Priority.UserInitiated).MarkAsSentSaleInvoice
                                (_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, id, cts.Token));
            SaleInvoiceEndPoint.runningTasks.Add(task.Id, cts);
            return await _genericRepository.PatchAsync<SaleInvoice>(task);
        }
        /// <summary>
        /// Same steps as MarkAsPendingSaleInvoice, with only the endpoint method changed.
        /// </summary>
        public async Task<ResponseModel<object>> MarkAsVoidSaleInvoice(int id)
        {
            var cts = new System.Threading.CancellationTokenSource();
            var task = SaleInvoiceEndPoint.RemoteRequestAsync
                                (SaleInvoiceEndPoint.api.GetApi(Fusillade.Priority.UserInitiated).MarkAsVoidSaleInvoice
                                (_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, id, cts.Token));
            SaleInvoiceEndPoint.runningTasks.Add(task.Id, cts);
            return await _genericRepository.PatchAsync<object>(task);
        }
        #endregion

        #region Sales return
        /// <summary>
        /// Only model.Id is read, and the two boolean options are fixed to false and the page size
        /// to A4, so callers cannot change them; the response is read untyped through GetAsync.
        /// </summary>
        public async Task<ResponseModel<object>> GetSaleInvoicePdf(SaleInvoice model)
        {
            var cts = new System.Threading.CancellationTokenSource();
            var task = SaleInvoiceEndPoint.RemoteRequestAsync
                                (SaleInvoiceEndPoint.api.GetApi(Fusillade.Priority.UserInitiated).GetSaleInvoicePdf
                                (_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting,
                                model.Id, false, false, PageSize.A4, cts.Token));
            SaleInvoiceEndPoint.runningTasks.Add(task.Id, cts);
            return await _genericRepository.GetAsync<object>(task);
        }
        /// <summary>
        /// Posts against the invoice id and reads the answer as a single SaleReturn model, so the
        /// caller receives the return object rather than the invoice.
        /// </summary>
        public async Task<ResponseModel<SaleReturn>> CreateSalesReturnFromInvoice(int id)
        {
            var cts = new System.Threading.CancellationTokenSource();
            var task = SaleInvoiceEndPoint.RemoteRequestAsync
                             (SaleInvoiceEndPoint.api.GetApi(Fusillade.Priority.UserInitiated).CreateSalesReturnFromInvoice
                             (_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, id, cts.Token));
            SaleInvoiceEndPoint.runningTasks.Add(task.Id, cts);
            return await _genericRepository.PostAsync<SaleReturn>(task, Enumerations.ReturnType.Model);
        }
        #endregion

    }
}
