/*
 * Sends purchase receipt operations to a remote API for the company and branch currently held in
 * settings: paged listing, lookup by id, proposed number, series, add, edit, approve, revise,
 * status changes, invoice creation and PDF retrieval. Each method creates a
 * CancellationTokenSource and builds the request through its ApiManager at Fusillade's
 * UserInitiated priority. It then records the token source in runningTasks under the request's Id
 * and awaits the repository method that fits the verb and result type. No method depends on
 * another having run first.
 */
using LorroTix.Models;
using LorroTix.Services.Interface;
using System;
using System.Threading;
using LorroTix.Api.Interface;
using System.Threading.Tasks;
using System.Net.Http;
using LorroTix.Api.Core;
using Newtonsoft.Json;
using LorroTix.Enumerations;

namespace LorroTix.Services
{
    public class PurchaseReceiptService : IPurchaseReceiptService
    {
        /// <summary>
        /// Converts each awaited request into a ResponseModel. The method chosen per call fixes how
        /// the reply is parsed.
        /// </summary>
        private readonly IGenericRepository _genericRepository;
        /// <summary>
        /// Read on every call for ActiveCompanySetting and BranchIdSetting, so each request targets
        /// whichever company and branch are current at that moment.
        /// </summary>
        private readonly ISettingsService _settingsService;
        /// <summary>
        /// Created per service instance in the constructor, giving access to the endpoint proxy and
        /// to runningTasks.
        /// </summary>
        private readonly ApiManager<IPurchaseReceiptEndPoint> PurchaseReceiptEndPoint;

        public PurchaseReceiptService(IGenericRepository genericRepository, ISettingsService settingsService)
        {
            this._genericRepository = genericRepository;
            this._settingsService = settingsService;
            PurchaseReceiptEndPoint = new ApiManager<IPurchaseReceiptEndPoint>();
        }

        /// <summary>
        /// Requests one page of receipts. The paging, sort and filter arguments pass through
        /// unchecked, and GetAsyncPaginatedList reads the reply as a paged list.
        /// </summary>
        public async Task<ResponseModel<PurchaseReceipt>> GetAllPurchaseReceipt(int page, int pageSize, string orderBy, bool ascsorting, string filter)
        {
            var cts = new CancellationTokenSource();

            var requestPurchaseReceipt = PurchaseReceiptEndPoint.RemoteRequestAsync(PurchaseReceiptEndPoint.api.GetApi(Fusillade.Priority.UserInitiated).GetPurchaseReceiptPaginated(page, pageSize, orderBy, ascsorting, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, filter, cts.Token));

            // Adding the token source under the request's Id before the await lets the running
            // request be cancelled through runningTasks.
            PurchaseReceiptEndPoint.runningTasks.Add(requestPurchaseReceipt.Id, cts);

            return await _genericRepository.GetAsyncPaginatedList<PurchaseReceipt>(requestPurchaseReceipt);

        }

        /// <summary>
        /// Creates a receipt from the model. PostAsync with ReturnType.Model reads the reply as one
        /// PurchaseReceipt.
        /// </summary>
        public async Task<ResponseModel<PurchaseReceipt>> AddPurchaseReceipt(PurchaseReceipt model)
        {
            var cts = new CancellationTokenSource();

            var requestPurchaseReceipt = PurchaseReceiptEndPoint.RemoteRequestAsync(PurchaseReceiptEndPoint.api.GetApi(Fusillade.Priority.UserInitiated).AddPurchaseReceipt(model, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, cts.Token));

            PurchaseReceiptEndPoint.runningTasks.Add(requestPurchaseReceipt.Id, cts);

            var json = JsonConvert.SerializeObject(model);

            return await _genericRepository.PostAsync<PurchaseReceipt>(requestPurchaseReceipt, ReturnType.Model);
        }

        /// <summary>
        /// Removes the receipt with this id. DeleteAsync returns the outcome typed as
        /// PurchaseReceipt.
        /// </summary>
        public async Task<ResponseModel<PurchaseReceipt>> DeletePurchaseReceipts(int id)
        {
            var cts = new CancellationTokenSource();

            var requestPurchaseReceipt = PurchaseReceiptEndPoint.RemoteRequestAsync(PurchaseReceiptEndPoint.api.GetApi(Fusillade.Priority.UserInitiated).DeletePurchaseReceipt(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, id, cts.Token));

            PurchaseReceiptEndPoint.runningTasks.Add(requestPurchaseReceipt.Id, cts);

            return await _genericRepository.DeleteAsync<PurchaseReceipt>(requestPurchaseReceipt);
        }

        /// <summary>
        /// Asks for the next proposed receipt number. The reply is read by GetJsonResultAsync,
        /// typed as PurchaseReceipt.
        /// </summary>
        public async Task<ResponseModel<PurchaseReceipt>> GetProposedNumber()
        {
            var cts = new CancellationTokenSource();

            var requestPurchaseReceipt = PurchaseReceiptEndPoint.RemoteRequestAsync(PurchaseReceiptEndPoint.api.GetApi(Fusillade.Priority.UserInitiated).GetProposedNumber(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, cts.Token));

            PurchaseReceiptEndPoint.runningTasks.Add(requestPurchaseReceipt.Id, cts);

            return await _genericRepository.GetJsonResultAsync<PurchaseReceipt>(requestPurchaseReceipt);

        }

        /// <summary>
        /// Loads the series values for the active company and branch. The reply goes through
        /// PostAsync with ReturnType.ModelList as a ResponseModel of strings.
        /// </summary>
        public async Task<ResponseModel<string>> GetSeries()
        {
            var cts = new CancellationTokenSource();

            var requestPurchaseReceipt = PurchaseReceiptEndPoint.RemoteRequestAsync(PurchaseReceiptEndPoint.api.GetApi(Fusillade.Priority.UserInitiated).GetSeries(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, cts.Token));

            PurchaseReceiptEndPoint.runningTasks.Add(requestPurchaseReceipt.Id, cts);

            return await _genericRepository.PostAsync<string>(requestPurchaseReceipt, ReturnType.ModelList);

        }

        /// <summary>
        /// Takes a whole model, but only model.Id reaches the endpoint. A null model throws
        /// NullReferenceException while the arguments are built, before any request exists.
        /// </summary>
        public async Task<ResponseModel<PurchaseReceipt>> GetPurchaseReceiptById(PurchaseReceipt model)
        {
            var cts = new CancellationTokenSource();

            var requestPurchaseReceipt = PurchaseReceiptEndPoint.RemoteRequestAsync(PurchaseReceiptEndPoint.api.GetApi(Fusillade.Priority.UserInitiated).GetPurchaseReceiptById(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, model.Id, cts.Token));

            PurchaseReceiptEndPoint.runningTasks.Add(requestPurchaseReceipt.Id, cts);

            return await _genericRepository.GetAsync<PurchaseReceipt>(requestPurchaseReceipt);

        }

        /// <summary>
        /// Updates the receipt named by model.Id, sending the model as the body. PutAsync with
        /// ReturnType.Model reads the reply.
        /// </summary>
        public async Task<ResponseModel<PurchaseReceipt>> EditPurchaseReceipt(PurchaseReceipt model)
        {
            var cts = new CancellationTokenSource();

            var requestPurchaseReceipt = PurchaseReceiptEndPoint.RemoteRequestAsync(PurchaseReceiptEndPoint.api.GetApi(Fusillade.Priority.UserInitiated).EditPurchaseReceipt(model, model.Id, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, cts.Token));

            PurchaseReceiptEndPoint.runningTasks.Add(requestPurchaseReceipt.Id, cts);

            var json = JsonConvert.SerializeObject(model);

            return await _genericRepository.PutAsync<PurchaseReceipt>(requestPurchaseReceipt, ReturnType.Model);
        }

        /// <summary>
        /// Follows the AddPurchaseReceipt flow against the endpoint that adds and approves in one
        /// request.
        /// </summary>
        public async Task<ResponseModel<PurchaseReceipt>> AddAndApprovePurchaseReceipt(PurchaseReceipt model)
        {
            var cts = new CancellationTokenSource();

            var requestPurchaseReceipt = PurchaseReceiptEndPoint.RemoteRequestAsync(PurchaseReceiptEndPoint.api.GetApi(Fusillade.Priority.UserInitiated).AddAndApprovePurchaseReceipt(model, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, cts.Token));

            PurchaseReceiptEndPoint.runningTasks.Add(requestPurchaseReceipt.Id, cts);

            var json = JsonConvert.SerializeObject(model);

            return await _genericRepository.PostAsync<PurchaseReceipt>(requestPurchaseReceipt, ReturnType.Model);
        }

        /// <summary>
        /// Follows the EditPurchaseReceipt flow, passing model and model.Id, against the
        /// update-and-approve endpoint.
        /// </summary>
        public async Task<ResponseModel<PurchaseReceipt>> UpdateAndApprovePurchaseReceipt(PurchaseReceipt model)
        {
            var cts = new CancellationTokenSource();

            var requestPurchaseReceipt = PurchaseReceiptEndPoint.RemoteRequestAsync(PurchaseReceiptEndPoint.api.GetApi(Fusillade.Priority.UserInitiated).UpdateAndApprovePurchaseReceipt(model, model.Id, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, cts.Token));
            PurchaseReceiptEndPoint.runningTasks.Add(requestPurchaseReceipt.Id, cts);

            var json = JsonConvert.SerializeObject(model);

            return await _genericRepository.PutAsync<PurchaseReceipt>(requestPurchaseReceipt, ReturnType.Model);
        }

        /// <summary>
        /// Sends only the model, with no separate id, to the revise endpoint. PutAsync reads the
        /// reply as one PurchaseReceipt.
        /// </summary>
        public async Task<ResponseModel<PurchaseReceipt>> RevisePurchaseReceipt(PurchaseReceipt model)
        {
            var cts = new CancellationTokenSource();

            var requestPurchaseReceipt = PurchaseReceiptEndPoint.RemoteRequestAsync(PurchaseReceiptEndPoint.api.GetApi(Fusillade.Priority.UserInitiated).RevisePurchaseReceipt(model, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, cts.Token));

            PurchaseReceiptEndPoint.runningTasks.Add(requestPurchaseReceipt.Id, cts);

            var json = JsonConvert.SerializeObject(model);

            return await _genericRepository.PutAsync<PurchaseReceipt>(requestPurchaseReceipt, ReturnType.Model);
        }

        /// <summary>
        /// Calls the endpoint's CreatePurchaseInvoiceFromInvoice with the given id. PostAsync reads
        /// the reply as a PurchaseInvoice, not a PurchaseReceipt.
        /// </summary>
        public async Task<ResponseModel<PurchaseInvoice>> CreatePurchaseReceiptFormInvoice(int id)
        {
            var cts = new CancellationTokenSource();

            var requestPurchaseInvoice = PurchaseReceiptEndPoint.RemoteRequestAsync(PurchaseReceiptEndPoint.api.GetApi(Fusillade.Priority.UserInitiated).CreatePurchaseInvoiceFromInvoice(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, id, cts.Token));

            PurchaseReceiptEndPoint.runningTasks.Add(requestPurchaseInvoice.Id, cts);

            return await _genericRepository.PostAsync<PurchaseInvoice>(requestPurchaseInvoice, ReturnType.Model);
        }

        /// <summary>
        /// Sets the receipt with this id to pending through PatchAsync. The result is typed object,
        /// so no receipt model comes back.
        /// </summary>
        public async Task<ResponseModel<object>> MarkAsPendingPurchaseReceipt(int id)
        {
            var cts = new CancellationTokenSource();

            var requestPurchaseOrder = PurchaseReceiptEndPoint.RemoteRequestAsync(PurchaseReceiptEndPoint.api.GetApi(Fusillade.Priority.UserInitiated).MarkAsPendingPurchaseReceipt(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, id, cts.Token));

            PurchaseReceiptEndPoint.runningTasks.Add(requestPurchaseOrder.Id, cts);

            return await _genericRepository.PatchAsync<object>(requestPurchaseOrder);

        }

        /// <summary>
        /// Same PATCH flow, aimed at the approve endpoint.
        /// </summary>
        public async Task<ResponseModel<object>> MarkAsApprovedPurchaseReceipt(int id)
        {
            var cts = new CancellationTokenSource();

            var requestPurchaseOrder = PurchaseReceiptEndPoint.RemoteRequestAsync(PurchaseReceiptEndPoint.api.GetApi(Fusillade.Priority.UserInitiated).MarkAsApprovedPurchaseReceipt(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, id, cts.Token));

            PurchaseReceiptEndPoint.runningTasks.Add(requestPurchaseOrder.Id, cts);

            return await _genericRepository.PatchAsync<object>(requestPurchaseOrder);
        }

        /// <summary>
        /// Same PATCH flow, aimed at the void endpoint for the given id.
        /// </summary>
        public async Task<ResponseModel<object>> MarkAsVoidPurchaseReceipt(int id)
        {
            var cts = new CancellationTokenSource();

            var requestPurchaseOrder = PurchaseReceiptEndPoint.RemoteRequestAsync(PurchaseReceiptEndPoint.api.GetApi(Fusillade.Priority.UserInitiated).MarkAsVoidPurchaseReceipt(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, id, cts.Token));

            PurchaseReceiptEndPoint.runningTasks.Add(requestPurchaseOrder.Id, cts);

            return await _genericRepository.PatchAsync<object>(requestPurchaseOrder);
        }

        /// <summary>
        /// Requests the PDF for model.Id, the only part of the model that is sent. GetAsync leaves
        /// the reply typed as object, so the caller must interpret its content.
        /// </summary>
        public async Task<ResponseModel<object>> GetPurchaseReceiptPdf(PurchaseReceipt model)
        {
            var cts = new CancellationTokenSource();

            var requestPurchaseOrder = PurchaseReceiptEndPoint.RemoteRequestAsync(PurchaseReceiptEndPoint.api.GetApi(Fusillade.Priority.UserInitiated).GetPurchaseReceiptPdf(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, model.Id, cts.Token));

            PurchaseReceiptEndPoint.runningTasks.Add(requestPurchaseOrder.Id, cts);

            return await _genericRepository.GetAsync<object>(requestPurchaseOrder);
        }

    }
}
