/*
 * Wraps the server's purchase-invoice endpoint. It can page through invoices, read a single
 * invoice, its proposed number, the series list and its PDF, and create, edit, revise and delete
 * invoices. It also moves an invoice through the pending, approved, sent and void calls and
 * creates a purchase return from an invoice. Every method follows one sequence: get the endpoint
 * with user-initiated priority, start the call with the active company and branch from the
 * settings service, and store the task's Id with a new cancellation source in runningTasks. The
 * task is then awaited through the generic repository method chosen for the result shape. The
 * service keeps no state of its own beyond its three readonly fields.
 */
using System;
using LorroTix.Api.Core;
using LorroTix.Api.Interface;
using LorroTix.Models;
using LorroTix.Enumerations;
using System.Threading.Tasks;
using System.Threading;
using Newtonsoft.Json;
using LorroTix.Services.Interface;
using System.Net.Http;
using Fusillade;

namespace LorroTix.Services
{
    public class PurchaseInvoiceService : IPurchaseInvoiceService
    {
        private readonly IGenericRepository _genericRepository;
        private readonly ISettingsService _settingsService;
        private readonly ApiManager<IPurchaseInvoiceEndPoint> PurchaseInvoiceEndPoint;

        public PurchaseInvoiceService(IGenericRepository genericRepository, ISettingsService settingsService)
        {
            _genericRepository = genericRepository;
            _settingsService = settingsService;
            PurchaseInvoiceEndPoint = new ApiManager<IPurchaseInvoiceEndPoint>();
        }

        /// <summary>
        /// Page, size, sort field, sort direction and filter are forwarded unchanged. Company and
        /// branch sit between the sort flag and the filter in the endpoint's argument order, so any
        /// change here must follow that signature.
        /// </summary>
        public async Task<ResponseModel<PurchaseInvoice>> GetAllPurchaseInvoice(int page, int pageSize, string orderBy, bool ascsorting, string filter)
        {
            var cts = new CancellationTokenSource();
            var listPageTask = PurchaseInvoiceEndPoint.RemoteRequestAsync(PurchaseInvoiceEndPoint.api.GetApi(Priority.UserInitiated).GetPurchaseInvoicePaginated(page, pageSize, orderBy, ascsorting, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, filter, default(CancellationToken)));
            PurchaseInvoiceEndPoint.runningTasks.Add(listPageTask.Id, cts);
            // GetAsyncPaginatedList reads the reply as one page of invoices, unlike the plain list
            // read used elsewhere.
            return await _genericRepository.GetAsyncPaginatedList<PurchaseInvoice>(listPageTask);

        }

        /// <summary>
        /// Creates the invoice only and reads back the created record as a single model.
        /// AddAndApprovePurchaseInvoice below creates and approves in one request.
        /// </summary>
        public async Task<ResponseModel<PurchaseInvoice>> AddPurchaseInvoice(PurchaseInvoice model)
        {
            var cts = new CancellationTokenSource();
            var listPageTask = PurchaseInvoiceEndPoint.RemoteRequestAsync(PurchaseInvoiceEndPoint.api.GetApi(Priority.UserInitiated).AddPurchaseInvoice(model, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, default(CancellationToken)));
            PurchaseInvoiceEndPoint.runningTasks.Add(listPageTask.Id, cts);
            var json = JsonConvert.SerializeObject(model);
            return await _genericRepository.PostAsync<PurchaseInvoice>(listPageTask, ReturnType.Model);

        }

        /// <summary>
        /// Deletes by id; no invoice body is sent, and PurchaseInvoice only sets the type of the
        /// ResponseModel returned.
        /// </summary>
        public async Task<ResponseModel<PurchaseInvoice>> DeletePurchaseInvoices(int id)
        {
            var cts = new CancellationTokenSource();
            var deletePageTask = PurchaseInvoiceEndPoint.RemoteRequestAsync(PurchaseInvoiceEndPoint.api.GetApi(Priority.UserInitiated).DeletePurchaseInvoice(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, id, default(CancellationToken)));
            PurchaseInvoiceEndPoint.runningTasks.Add(deletePageTask.Id, cts);
            return await _genericRepository.DeleteAsync<PurchaseInvoice>(deletePageTask);

        }


        /// <summary>
        /// Takes no invoice, so the number is proposed for the active company and branch alone. The
        /// reply is read through GetJsonResultAsync rather than GetAsync.
        /// </summary>
        public async Task<ResponseModel<PurchaseInvoice>> GetProposedNumber()
        {

            var cts = new CancellationTokenSource();
            var listPageTask = PurchaseInvoiceEndPoint.RemoteRequestAsync(PurchaseInvoiceEndPoint.api.GetApi(Priority.UserInitiated).GetProposedNumber(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, default(CancellationToken)));
            PurchaseInvoiceEndPoint.runningTasks.Add(listPageTask.Id, cts);
            return await _genericRepository.GetJsonResultAsync<PurchaseInvoice>(listPageTask);

        }





        /// <summary>
        /// The series are read through PostAsync with ReturnType.ModelList, so the response holds a
        /// list of strings for the active company and branch.
        /// </summary>
        public async Task<ResponseModel<string>> GetSeries()
        {

            var cts = new CancellationTokenSource();
            var listPageTask = PurchaseInvoiceEndPoint.RemoteRequestAsync(PurchaseInvoiceEndPoint.api.GetApi(Priority.UserInitiated).GetSeries(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, default(CancellationToken)));
            PurchaseInvoiceEndPoint.runningTasks.Add(listPageTask.Id, cts);
            return await _genericRepository.PostAsync<string>(listPageTask, ReturnType.ModelList);
        }






        /// <summary>
        /// Only model.Id is used, so a model with just the Id set is enough. A null model throws
        /// NullReferenceException while the arguments are evaluated, before any request starts.
        /// </summary>
        public async Task<ResponseModel<PurchaseInvoice>> GetPurchaseInvoiceById(PurchaseInvoice model)
        {
            var cts = new CancellationTokenSource();
            var listPageTask = PurchaseInvoiceEndPoint.RemoteRequestAsync(PurchaseInvoiceEndPoint.api.GetApi(Priority.UserInitiated).GetPurchaseInvoiceById(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, model.Id, default(CancellationToken)));
            PurchaseInvoiceEndPoint.runningTasks.Add(listPageTask.Id, cts);
            return await _genericRepository.GetAsync<PurchaseInvoice>(listPageTask);

        }



        /// <summary>
        /// The target id is taken from model.Id and passed next to the body, so both always refer
        /// to the same invoice. The updated invoice is read back as one model through PutAsync.
        /// </summary>
        public async Task<ResponseModel<PurchaseInvoice>> EditPurchaseInvoice(PurchaseInvoice model)
        {
            var cts = new CancellationTokenSource();
            var listPageTask = PurchaseInvoiceEndPoint.RemoteRequestAsync(PurchaseInvoiceEndPoint.api.GetApi(Priority.UserInitiated).EditPurchaseInvoice(model, model.Id, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, default(CancellationToken)));
            PurchaseInvoiceEndPoint.runningTasks.Add(listPageTask.Id, cts);
            var json = JsonConvert.SerializeObject(model);
            return await _genericRepository.PutAsync<PurchaseInvoice>(listPageTask, ReturnType.Model);
        }





        /// <summary>
        /// allowOutOfStock and allowCreditLimit default to false and are forwarded with the
        /// invoice, so callers that omit them send false for both.
        /// </summary>
        public async Task<ResponseModel<PurchaseInvoice>> AddAndApprovePurchaseInvoice(PurchaseInvoice model, bool allowOutOfStock = false, bool allowCreditLimit = false)
        {
            var cts = new CancellationTokenSource();
            var listPageTask = PurchaseInvoiceEndPoint.RemoteRequestAsync(PurchaseInvoiceEndPoint.api.GetApi(Priority.UserInitiated).AddAndApprovePurchaseInvoice(model, allowOutOfStock,allowCreditLimit, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, default(CancellationToken)));

            PurchaseInvoiceEndPoint.runningTasks.Add(listPageTask.Id, cts);

            var json = JsonConvert.SerializeObject(model);

            return await _genericRepository.PostAsync<PurchaseInvoice>(listPageTask, ReturnType.Model);
        }
        /// <summary>
        /// Takes the same two flags as the add-and-approve call, but goes through PutAsync and
        /// passes model.Id as the target, like EditPurchaseInvoice.
        /// </summary>
        public async Task<ResponseModel<PurchaseInvoice>> UpdateAndApprovePurchaseInvoice(PurchaseInvoice model, bool allowOutOfStock = false, bool allowCreditLimit = false)
        {
            var cts = new CancellationTokenSource();
            var listPageTask = PurchaseInvoiceEndPoint.RemoteRequestAsync(PurchaseInvoiceEndPoint.api.GetApi(Priority.UserInitiated).UpdateAndApprovePurchaseInvoice(model, allowOutOfStock, allowCreditLimit, model.Id, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, default(CancellationToken)));
            PurchaseInvoiceEndPoint.runningTasks.Add(listPageTask.Id, cts);
            var json = JsonConvert.SerializeObject(model);
            return await _genericRepository.PutAsync<PurchaseInvoice>(listPageTask, ReturnType.Model);
        }

        /// <summary>
        /// Unlike the update call, no separate id is passed, so the invoice is identified only by
        /// what travels inside the model.
        /// </summary>
        public async Task<ResponseModel<PurchaseInvoice>> RevisePurchaseInvoice(PurchaseInvoice model, bool allowOutOfStock = false, bool allowCreditLimit = false)
        {
            var cts = new CancellationTokenSource();
            var listPageTask = PurchaseInvoiceEndPoint.RemoteRequestAsync(PurchaseInvoiceEndPoint.api.GetApi(Priority.UserInitiated).RevisePurchaseInvoice(model, allowOutOfStock, allowCreditLimit,  _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, default(CancellationToken)));
            PurchaseInvoiceEndPoint.runningTasks.Add(listPageTask.Id, cts);
            var json = JsonConvert.SerializeObject(model);
            return await _genericRepository.PutAsync<PurchaseInvoice>(listPageTask, ReturnType.Model);
        }

        /// <summary>
        /// The pending and void calls read their result as ResponseModel&lt;object&gt;, while
        /// approved and sent read a PurchaseInvoice. All four send only the id with the company and
        /// branch, through PatchAsync.
        /// </summary>
        public async Task<ResponseModel<object>> MarkAsPendingPurchaseInvoice(int id)
        {
            var cts = new CancellationTokenSource();
            var listPageTask = PurchaseInvoiceEndPoint.RemoteRequestAsync(PurchaseInvoiceEndPoint.api.GetApi(Priority.UserInitiated).MarkAsPendingPurchaseInvoice(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, id, default(CancellationToken)));
            PurchaseInvoiceEndPoint.runningTasks.Add(listPageTask.Id, cts);
            return await _genericRepository.PatchAsync<object>(listPageTask);
        }

        /// <summary>
        /// Approval takes the same stock and credit-limit flags as the add and update calls, both
        /// false unless the caller says otherwise.
        /// </summary>
        public async Task<ResponseModel<PurchaseInvoice>> MarkAsApprovedPurchaseInvoice(int id, bool allowOutOfStock = false, bool allowCreditLimit = false)
        {
            var cts = new CancellationTokenSource();
            var listPageTask = PurchaseInvoiceEndPoint.RemoteRequestAsync(PurchaseInvoiceEndPoint.api.GetApi(Priority.UserInitiated).MarkAsApprovedPurchaseInvoice(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, id, allowOutOfStock, allowCreditLimit, default(CancellationToken)));
            PurchaseInvoiceEndPoint.runningTasks.Add(listPageTask.Id, cts);
            return await _genericRepository.PatchAsync<PurchaseInvoice>(listPageTask);
        }

        public async Task<ResponseModel<PurchaseInvoice>> MarkAsSentPurchaseInvoice(int id)
        {
            var cts = new CancellationTokenSource();
            var listPageTask = PurchaseInvoiceEndPoint.RemoteRequestAsync(PurchaseInvoiceEndPoint.api.GetApi(Priority.UserInitiated).MarkAsSentPurchaseInvoice(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, id, default(CancellationToken)));
            PurchaseInvoiceEndPoint.runningTasks.Add(listPageTask.Id, cts);
            return await _genericRepository.PatchAsync<PurchaseInvoice>(listPageTask);
        }
        public async Task<ResponseModel<object>> MarkAsVoidPurchaseInvoice(int id)
        {
            var cts = new CancellationTokenSource();
            var listPageTask = PurchaseInvoiceEndPoint.RemoteRequestAsync(PurchaseInvoiceEndPoint.api.GetApi(Priority.UserInitiated).MarkAsVoidPurchaseInvoice(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, id, default(CancellationToken)));
            PurchaseInvoiceEndPoint.runningTasks.Add(listPageTask.Id, cts);
            return await _genericRepository.PatchAsync<object>(listPageTask);
        }
        /// <summary>
        /// Only model.Id is read from the invoice. The two boolean arguments are fixed at false and
        /// the page size at A4, so callers cannot change them through this method, and the result
        /// is typed only as object.
        /// </summary>
        public async Task<ResponseModel<object>> GetPurchaseInvoicePdf(PurchaseInvoice model)
        {
            var cts = new CancellationTokenSource();
            var listPageTask = PurchaseInvoiceEndPoint.RemoteRequestAsync(PurchaseInvoiceEndPoint.api.GetApi(Priority.UserInitiated).GetPurchaseInvoicePdf(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting,
                model.Id,false,false, Enumerations.PageSize.A4, default(CancellationToken)));
            PurchaseInvoiceEndPoint.runningTasks.Add(listPageTask.Id, cts);
            return await _genericRepository.GetAsync<object>(listPageTask);
        }

        /// <summary>
        /// Starts from the invoice id alone and sends no body. The new PurchaseReturn is read back
        /// as a single model through PostAsync.
        /// </summary>
        public async Task<ResponseModel<PurchaseReturn>> CreatePurchasesReturnFromInvoice(int id) {

            var cts = new CancellationTokenSource();
            var listPageTask = PurchaseInvoiceEndPoint.RemoteRequestAsync(PurchaseInvoiceEndPoint.api.GetApi(Priority.UserInitiated).CreatePurchasesReturnFromInvoice(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, id, default(CancellationToken)));
            PurchaseInvoiceEndPoint.runningTasks.Add(listPageTask.Id, cts);
            return await _genericRepository.PostAsync<PurchaseReturn>(listPageTask, ReturnType.Model);
        }


    }
}
