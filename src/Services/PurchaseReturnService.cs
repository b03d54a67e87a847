/*
 * Wraps the purchase-return remote API for the active company and branch. It lists pages, fetches
 * one return by id, gets the proposed number and the series, and creates, edits, deletes,
 * approves, revises and changes the status of returns, plus fetches a PDF. Every method follows
 * the same sequence: create a CancellationTokenSource, build the endpoint call through the
 * ApiManager's api at UserInitiated priority with that token, wrap it in RemoteRequestAsync,
 * record the token source in runningTasks under the returned task's Id, then await the generic
 * repository helper that turns the task into a ResponseModel. Company and branch are read from the
 * settings service at each call, so a settings change affects the next request, not one already
 * started.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using LorroTix.Api.Core;
using LorroTix.Api.Interface;
using LorroTix.Enumerations;
using LorroTix.Models;
using LorroTix.SQLLIteDB;
using LorroTix.SQLLIteDB.Entity;
using Newtonsoft.Json;
using LorroTix.Services.Interface;
using SQLite;

namespace LorroTix.Services
{
    /// <summary>
    /// Holds no per-call state; every method shares the two injected services and the one
    /// ApiManager.
    /// </summary>
    public class PurchaseReturnService : IPurchaseReturnService
    {
        #region Variables

        /// <summary>
        /// Turns each endpoint task into a ResponseModel; the helper each method picks (GetAsync,
        /// PostAsync, PutAsync, PatchAsync, DeleteAsync or a list variant) decides how the result
        /// is read.
        /// </summary>
        private readonly IGenericRepository _genericRepository;
        /// <summary>
        /// Supplies ActiveCompanySetting and BranchIdSetting, which every request in this class
        /// sends.
        /// </summary>
        private readonly ISettingsService _settingsService;

        /// <summary>
        /// Typed client for IPurchaseReturnEndPoint; its runningTasks collection receives one token
        /// source per request started here.
        /// </summary>
        private readonly ApiManager<IPurchaseReturnEndPoint> PurchaseReturnEndPoint;

        #endregion

        #region Constructors

        /// <summary>
        /// The ApiManager is created here rather than injected, so nothing else has to be set up
        /// before the methods are called.
        /// </summary>
        public PurchaseReturnService(IGenericRepository genericRepository, ISettingsService settingsService)
        {
            _genericRepository = genericRepository;
            _settingsService = settingsService;

            PurchaseReturnEndPoint = new ApiManager<IPurchaseReturnEndPoint>();
        }

        #endregion


        #region  Get

        /// <summary>
        /// Requests one page of purchase returns for the current company and branch. page,
        /// pageSize, orderBy, ascsorting and filter are forwarded unchanged, and
        /// GetAsyncPaginatedList reads the paged response.
        /// </summary>
        public async Task<ResponseModel<PurchaseReturn>> GetAllPurchaseReturn(int page, int pageSize, string orderBy, bool ascsorting, string filter)
        {
            var ctok = new CancellationTokenSource();
            var task = PurchaseReturnEndPoint.RemoteRequestAsync(PurchaseReturnEndPoint.api.GetApi(Fusillade.Priority.UserInitiated).GetPurchaseReturnPaginated(page, pageSize, orderBy, ascsorting, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, filter, ctok.Token));
            // Registration has to come after RemoteRequestAsync because the key is the Id of the
            // task it returns. The token of this same source was already passed into the endpoint
            // call above, which pairs the stored source with this request.
            PurchaseReturnEndPoint.runningTasks.Add(task.Id, ctok);
            return await _genericRepository.GetAsyncPaginatedList<PurchaseReturn>(task);
        }


        #endregion


        #region POST
        /// <summary>
        /// Creates a purchase return from the model and asks PostAsync for the ReturnType.Model
        /// shape of the result.
        /// </summary>
        public async Task<ResponseModel<PurchaseReturn>> AddPurchaseReturn(PurchaseReturn model)
        {
            var ctok = new CancellationTokenSource();
            var task = PurchaseReturnEndPoint.RemoteRequestAsync(PurchaseReturnEndPoint.api.GetApi(Fusillade.Priority.UserInitiated).AddPurchaseReturn(model, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, ctok.Token));
            PurchaseReturnEndPoint.runningTasks.Add(task.Id, ctok);
            var data = JsonConvert.SerializeObject(model);
            return await _genericRepository.PostAsync<PurchaseReturn>(task, ReturnType.Model);
        }
        #endregion

        #region DELETE
        /// <summary>
        /// Deletes by id alone. The endpoint takes company and branch before the id, unlike the
        /// edit call, where the model and id come first.
        /// </summary>
        public async Task<ResponseModel<PurchaseReturn>> DeletePurchaseReturns(int id)
        {
            var ctok = new CancellationTokenSource();
            var task = PurchaseReturnEndPoint.RemoteRequestAsync(PurchaseReturnEndPoint.api.GetApi(Fusillade.Priority.UserInitiated).DeletePurchaseReturn(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, id, ctok.Token));
            PurchaseReturnEndPoint.runningTasks.Add(task.Id, ctok);
            return await _genericRepository.DeleteAsync<PurchaseReturn>(task);
        }

        #endregion


        #region GET
        /// <summary>
        /// Fetches the number the server proposes for a new return, read through GetJsonResultAsync
        /// rather than GetAsync.
        /// </summary>
        public async Task<ResponseModel<PurchaseReturn>> GetProposedNumber()
        {
            var ctok = new CancellationTokenSource();
            var task = PurchaseReturnEndPoint.RemoteRequestAsync(PurchaseReturnEndPoint.api.GetApi(Fusillade.Priority.UserInitiated).GetProposedNumber(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, ctok.Token));
            PurchaseReturnEndPoint.runningTasks.Add(task.Id, ctok);
            return await _genericRepository.GetJsonResultAsync<PurchaseReturn>(task);
        }

        /// <summary>
        /// Returns ResponseModel&lt;string&gt;. The result is read with PostAsync using
        /// ReturnType.ModelList, the list shape, rather than a single model.
        /// </summary>
        public async Task<ResponseModel<string>> GetSeries()
        {
            var ctok = new CancellationTokenSource();
            var task = PurchaseReturnEndPoint.RemoteRequestAsync(PurchaseReturnEndPoint.api.GetApi(Fusillade.Priority.UserInitiated).GetSeries(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, ctok.Token));
            PurchaseReturnEndPoint.runningTasks.Add(task.Id, ctok);
            return await _genericRepository.PostAsync<string>(task, ReturnType.ModelList);
        }

        /// <summary>
        /// Only model.Id is sent and the rest of the model is not used. A null model throws
        /// NullReferenceException before any request starts.
        /// </summary>
        public async Task<ResponseModel<PurchaseReturn>> GetPurchaseReturnById(PurchaseReturn model)
        {
            var ctok = new CancellationTokenSource();
            var task = PurchaseReturnEndPoint.RemoteRequestAsync(PurchaseReturnEndPoint.api.GetApi(Fusillade.Priority.UserInitiated).GetPurchaseReturnById(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, model.Id, ctok.Token));
            PurchaseReturnEndPoint.runningTasks.Add(task.Id, ctok);
            return await _genericRepository.GetAsync<PurchaseReturn>(task);
        }

        #endregion

        #region PUT
        /// <summary>
        /// Sends the whole model plus model.Id as the target id, so the body and the id argument
        /// always come from the same object.
        /// </summary>
        public async Task<ResponseModel<PurchaseReturn>> EditPurchaseReturn(PurchaseReturn model)
        {
            var ctok = new CancellationTokenSource();
            var task = PurchaseReturnEndPoint.RemoteRequestAsync(PurchaseReturnEndPoint.api.GetApi(Fusillade.Priority.UserInitiated).EditPurchaseReturn(model, model.Id,
                _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, ctok.Token));
            PurchaseReturnEndPoint.runningTasks.Add(task.Id, ctok);
            var data = JsonConvert.SerializeObject(model);
            return await _genericRepository.PutAsync<PurchaseReturn>(task, ReturnType.Model);
        }

        #endregion

        #region Additional Actions

        /// <summary>
        /// Creates and approves in one call. allowOutOfStock defaults to false and is passed
        /// straight to the endpoint after the model.
        /// </summary>
        public async Task<ResponseModel<PurchaseReturn>> AddAndApprovePurchaseReturn(PurchaseReturn model, bool allowOutOfStock = false)
        {
            var ctok = new CancellationTokenSource();
            var task = PurchaseReturnEndPoint.RemoteRequestAsync(PurchaseReturnEndPoint.api.GetApi(Fusillade.Priority.UserInitiated).AddAndApprovePurchaseReturn(model, allowOutOfStock, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, ctok.Token));
            PurchaseReturnEndPoint.runningTasks.Add(task.Id, ctok);
            var data = JsonConvert.SerializeObject(model);
            return await _genericRepository.PostAsync<PurchaseReturn>(task, ReturnType.Model);
        }

        /// <summary>
        /// Same shape as EditPurchaseReturn but approving. model.Id and allowOutOfStock go before
        /// company and branch in the endpoint call.
        /// </summary>
        public async Task<ResponseModel<PurchaseReturn>> UpdateAndApprovePurchaseReturn(PurchaseReturn model, bool allowOutOfStock = false)
        {
            var ctok = new CancellationTokenSource();
            var task = PurchaseReturnEndPoint.RemoteRequestAsync(PurchaseReturnEndPoint.api.GetApi(Fusillade.Priority.UserInitiated).UpdateAndApprovePurchaseReturn(model, model.Id, allowOutOfStock,
                _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, ctok.Token));
            PurchaseReturnEndPoint.runningTasks.Add(task.Id, ctok);
            var data = JsonConvert.SerializeObject(model);
            return await _genericRepository.PutAsync<PurchaseReturn>(task, ReturnType.Model);
        }

        /// <summary>
        /// Sends the model without a separate id argument, unlike UpdateAndApprovePurchaseReturn,
        /// and reads the result through PutAsync.
        /// </summary>
        public async Task<ResponseModel<PurchaseReturn>> RevisePurchaseReturn(PurchaseReturn model, bool allowOutOfStock = false)
        {
            var ctok = new CancellationTokenSource();
            var task = PurchaseReturnEndPoint.RemoteRequestAsync(PurchaseReturnEndPoint.api.GetApi(Fusillade.Priority.UserInitiated).RevisePurchaseReturn(model, allowOutOfStock, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, ctok.Token));
            PurchaseReturnEndPoint.runningTasks.Add(task.Id, ctok);
            var data = JsonConvert.SerializeObject(model);
            return await _genericRepository.PutAsync<PurchaseReturn>(task, ReturnType.Model);
        }

        /// <summary>
        /// Status changes are made by id. The three Mark methods read their result through
        /// PatchAsync as ResponseModel&lt;Object&gt;, so callers get no typed purchase return back.
        /// </summary>
        public async Task<ResponseModel<Object>> MarkAsPendingPurchaseReturn(int id)
        {
            var ctok = new CancellationTokenSource();
            var task = PurchaseReturnEndPoint.RemoteRequestAsync(PurchaseReturnEndPoint.api.GetApi(Fusillade.Priority.UserInitiated).MarkAsPendingPurchaseReturn(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, id, ctok.Token));
            PurchaseReturnEndPoint.runningTasks.Add(task.Id, ctok);
            return await _genericRepository.PatchAsync<Object>(task);
        }

        /// <summary>
        /// Of the three status changes, only this one carries allowOutOfStock, placed after the id
        /// in the endpoint call.
        /// </summary>
        public async Task<ResponseModel<Object>> MarkAsApprovedPurchaseReturn(int id, bool allowOutOfStock = false)
        {
            var ctok = new CancellationTokenSource();
            var task = PurchaseReturnEndPoint.RemoteRequestAsync(PurchaseReturnEndPoint.api.GetApi(Fusillade.Priority.UserInitiated).MarkAsApprovedPurchaseReturn(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, id, allowOutOfStock, ctok.Token));
            PurchaseReturnEndPoint.runningTasks.Add(task.Id, ctok);
            return await _genericRepository.PatchAsync<Object>(task);
        }

        public async Task<ResponseModel<Object>> MarkAsVoidPurchaseReturn(int id)
        {
            var ctok = new CancellationTokenSource();
            var task = PurchaseReturnEndPoint.RemoteRequestAsync(PurchaseReturnEndPoint.api.GetApi(Fusillade.Priority.UserInitiated).MarkAsVoidPurchaseReturn(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, id, ctok.Token));
            PurchaseReturnEndPoint.runningTasks.Add(task.Id, ctok);
            return await _genericRepository.PatchAsync<Object>(task);
        }

        /// <summary>
        /// Uses only model.Id. The PDF result comes back as an untyped Object through GetAsync, so
        /// its form depends on the repository helper.
        /// </summary>
        public async Task<ResponseModel<Object>> GetPurchaseReturnPdf(PurchaseReturn model)
        {
            var ctok = new CancellationTokenSource();
            var task = PurchaseReturnEndPoint.RemoteRequestAsync(PurchaseReturnEndPoint.api.GetApi(Fusillade.Priority.UserInitiated).GetPurchaseReturnPdf(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, model.Id, ctok.Token));
            PurchaseReturnEndPoint.runningTasks.Add(task.Id, ctok);
            return await _genericRepository.GetAsync<Object>(task);
        }

        #endregion
    }
}
