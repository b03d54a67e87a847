/*
 * Wraps the remote inventory adjustment endpoint so that each operation is one awaitable call
 * returning a ResponseModel. Every method follows the same path. It creates a fresh
 * CancellationTokenSource and builds the endpoint call at Fusillade's UserInitiated priority,
 * adding the active company and branch from the settings service. It wraps that call with
 * RemoteRequestAsync and records the token source under the task's Id in the endpoint manager's
 * runningTasks. It then awaits a generic repository method (get, paginated get, JSON result, post,
 * put, patch or delete), which turns the task into the ResponseModel. One endpoint manager, built
 * in the constructor, is shared by all calls on the instance.
 */
using LorroTix.Api.Core;
using LorroTix.Api.Interface;
using LorroTix.Models;
using LorroTix.Services.Interface;
using System;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using System.Net.Http;
using Fusillade;
using LorroTix.Enumerations;

namespace LorroTix.Services
{
    /// <summary>
    /// Company and branch are read from the settings service each time a method runs, so a change
    /// to either affects the next call and not a request already built.
    /// </summary>
    public class InventoryAdjustmentService : IInventoryAdjustmentService
    {
        /// <summary>
        /// Receives every request task and produces the ResponseModel that the methods return;
        /// which repository method is called, and the ReturnType passed to post and put, differ by
        /// operation.
        /// </summary>
        private readonly IGenericRepository _genericRepository;
        /// <summary>
        /// Supplies ActiveCompanySetting and BranchIdSetting, which every endpoint call here passes
        /// next to its own arguments.
        /// </summary>
        private readonly ISettingsService _settingsService;

        /// <summary>
        /// Its api yields the typed endpoint at a given priority, and its runningTasks receives the
        /// token source of each request this service starts.
        /// </summary>
        readonly ApiManager<IInventoryAdjustmentEndPoint> inventoryAdjustmentEndPoint;
        public InventoryAdjustmentService(IGenericRepository genericRepository, ISettingsService settingsService)
        {
            _genericRepository = genericRepository;
            _settingsService = settingsService;
            inventoryAdjustmentEndPoint = new ApiManager<IInventoryAdjustmentEndPoint>();
        }
        /// <summary>
        /// Deletes by Id; here the Id comes after company and branch in the endpoint call, whereas
        /// Add and Edit pass the model first.
        /// </summary>
        public async Task<ResponseModel<InventoryAdjustment>> DeleteInventoryAdjustment(int Id)
        {

            // A separate source per call, so cancelling one request's token does not touch any
            // other request.
            var cts = new CancellationTokenSource();
            var task = inventoryAdjustmentEndPoint
                .RemoteRequestAsync(inventoryAdjustmentEndPoint
                .api.GetApi(Priority.UserInitiated).DeleteInventoryAdjustments(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, Id, cts.Token));

            // Recorded under task.Id before the await, so the source can be found by the task's Id
            // while the request is pending; these methods do not remove the entry themselves.
            inventoryAdjustmentEndPoint.runningTasks.Add(task.Id, cts);
            return await _genericRepository.DeleteAsync<InventoryAdjustment>(task);

        }
        /// <summary>
        /// page, PageSize, orderBy, ascsorting and filter are forwarded unchanged, with filter
        /// placed after company and branch; the reply goes through GetAsyncPaginatedList rather
        /// than GetAsync.
        /// </summary>
        public async Task<ResponseModel<InventoryAdjustment>> GetAllInventoryAdjustment(int page, int PageSize, string orderBy, bool ascsorting, string filter)
        {
            var cts = new CancellationTokenSource();
            var task = inventoryAdjustmentEndPoint
                .RemoteRequestAsync(inventoryAdjustmentEndPoint
                .api.GetApi(Priority.UserInitiated).GetInventoryAdjustmentsPaginated(page, PageSize, orderBy, ascsorting, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, filter, cts.Token));

            inventoryAdjustmentEndPoint.runningTasks.Add(task.Id, cts);
            return await _genericRepository.GetAsyncPaginatedList<InventoryAdjustment>(task);

        }
        /// <summary>
        /// Takes no arguments of its own: the proposed number depends only on the current company
        /// and branch, and the reply is read with GetJsonResultAsync.
        /// </summary>
        public async Task<ResponseModel<InventoryAdjustment>> GetProposedNumber()
        {

            var cts = new CancellationTokenSource();

            var task = inventoryAdjustmentEndPoint.RemoteRequestAsync(inventoryAdjustmentEndPoint.api.GetApi(Priority.UserInitiated).GetProposedNumber(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, cts.Token));

            inventoryAdjustmentEndPoint.runningTasks.Add(task.Id, cts);
            return await _genericRepository.GetJsonResultAsync<InventoryAdjustment>(task);

        }
        /// <summary>
        /// Sends the new model and passes ReturnType.Model to PostAsync, the same choice Edit and
        /// the approve methods make.
        /// </summary>
        public async Task<ResponseModel<InventoryAdjustment>> AddInventoryAdjustment(InventoryAdjustment model)
        {
            var cts = new CancellationTokenSource();
            var task = inventoryAdjustmentEndPoint.RemoteRequestAsync(inventoryAdjustmentEndPoint.api.GetApi(Priority.UserInitiated).AddInventoryAdjustment(model, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, cts.Token));
            inventoryAdjustmentEndPoint.runningTasks.Add(task.Id, cts);
            return await _genericRepository.PostAsync<InventoryAdjustment>(task, ReturnType.Model);

        }
        /// <summary>
        /// model and model.Id go to the endpoint as separate arguments, so model must be non-null
        /// and its Id set before calling.
        /// </summary>
        public async Task<ResponseModel<InventoryAdjustment>> EditInventoryAdjustment(InventoryAdjustment model)
        {
            var cts = new CancellationTokenSource();
            var task = inventoryAdjustmentEndPoint.RemoteRequestAsync(inventoryAdjustmentEndPoint.api.GetApi(Priority.UserInitiated).EditInventoryAdjustment(model, model.Id, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, cts.Token));
            inventoryAdjustmentEndPoint.runningTasks.Add(task.Id, cts);
            return await _genericRepository.PutAsync<InventoryAdjustment>(task, ReturnType.Model);
        }
        /// <summary>
        /// Loads one adjustment by id through GetAsync, with the id placed after company and
        /// branch.
        /// </summary>
        public async Task<ResponseModel<InventoryAdjustment>> GetInventoryAdjustment(int id)
        {
            var cts = new CancellationTokenSource();
            var task = inventoryAdjustmentEndPoint.RemoteRequestAsync(inventoryAdjustmentEndPoint.api.GetApi(Priority.UserInitiated).GetInventoryAdjustment(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, id, cts.Token));
            inventoryAdjustmentEndPoint.runningTasks.Add(task.Id, cts);
            return await _genericRepository.GetAsync<InventoryAdjustment>(task);
        }

        /// <summary>
        /// Returns ResponseModel&lt;string&gt; rather than an adjustment; the request carries only
        /// company and branch, and its task goes to PostAsync with ReturnType.ModelList.
        /// </summary>
        public async Task<ResponseModel<string>> GetSeries()
        {

            var cts = new CancellationTokenSource();
            var task = inventoryAdjustmentEndPoint.RemoteRequestAsync(inventoryAdjustmentEndPoint.api.GetApi(Priority.UserInitiated).GetSeries(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, cts.Token));
            inventoryAdjustmentEndPoint.runningTasks.Add(task.Id, cts);
            return await _genericRepository.PostAsync<string>(task, ReturnType.ModelList);

        }

        /// <summary>
        /// Creates and approves in one request; allowOutOfStock defaults to false and is forwarded
        /// as given, ahead of company and branch.
        /// </summary>
        public async Task<ResponseModel<InventoryAdjustment>> AddAndApproveInventoryAdjustment(InventoryAdjustment model, bool allowOutOfStock = false)
        {

            var cts = new CancellationTokenSource();
            var task = inventoryAdjustmentEndPoint.RemoteRequestAsync(inventoryAdjustmentEndPoint.api.GetApi(Priority.UserInitiated).AddAndApproveInventoryAdjustment(model, allowOutOfStock, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, cts.Token));
            inventoryAdjustmentEndPoint.runningTasks.Add(task.Id, cts);
            var json = JsonConvert.SerializeObject(model);
            return await _genericRepository.PostAsync<InventoryAdjustment>(task, ReturnType.Model);

        }
        /// <summary>
        /// Same arguments as AddAndApprove plus model.Id as a separate argument, and the task is
        /// awaited through PutAsync instead of PostAsync.
        /// </summary>
        public async Task<ResponseModel<InventoryAdjustment>> UpdateAndApproveInventoryAdjustment(InventoryAdjustment model, bool allowOutOfStock = false)
        {

            var cts = new CancellationTokenSource();
            var task = inventoryAdjustmentEndPoint.RemoteRequestAsync(inventoryAdjustmentEndPoint.api.GetApi(Priority.UserInitiated).UpdateAndApproveInventoryAdjustment(model, allowOutOfStock, model.Id, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, cts.Token));
            inventoryAdjustmentEndPoint.runningTasks.Add(task.Id, cts);
            var json = JsonConvert.SerializeObject(model);
            return await _genericRepository.PutAsync<InventoryAdjustment>(task, ReturnType.Model);

        }
        /// <summary>
        /// Unlike UpdateAndApprove, no separate id argument is passed, only model and
        /// allowOutOfStock; the task still goes through PutAsync.
        /// </summary>
        public async Task<ResponseModel<InventoryAdjustment>> ReviseInventoryAdjustment(InventoryAdjustment model, bool allowOutOfStock = false)
        {

            var cts = new CancellationTokenSource();
            var task = inventoryAdjustmentEndPoint.RemoteRequestAsync(inventoryAdjustmentEndPoint.api.GetApi(Priority.UserInitiated).ReviseInventoryAdjustment(model, allowOutOfStock, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, cts.Token));
            inventoryAdjustmentEndPoint.runningTasks.Add(task.Id, cts);
            var json = JsonConvert.SerializeObject(model);
            return await _genericRepository.PutAsync<InventoryAdjustment>(task, ReturnType.Model);

        }
        /// <summary>
        /// Takes only an id, no model, and goes through PatchAsync&lt;Object&gt;, so callers get an
        /// untyped ResponseModel&lt;object&gt; rather than an adjustment.
        /// </summary>
        public async Task<ResponseModel<object>> MarkAsPendingInventoryAdjustment(int id)
        {
            var cts = new CancellationTokenSource();
            var task = inventoryAdjustmentEndPoint.RemoteRequestAsync(inventoryAdjustmentEndPoint.api.GetApi(Priority.UserInitiated).MarkAsPendingInventoryAdjustment(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, id, cts.Token));
            inventoryAdjustmentEndPoint.runningTasks.Add(task.Id, cts);
            return await _genericRepository.PatchAsync<Object>(task);

        }

        /// <summary>
        /// Same shape as MarkAsPending, differing only in the endpoint method it calls.
        /// </summary>
        public async Task<ResponseModel<object>> MarkAsVoidInventoryAdjustment(int id)
        {
            var cts = new CancellationTokenSource();
            var task = inventoryAdjustmentEndPoint.RemoteRequestAsync(inventoryAdjustmentEndPoint.api.GetApi(Priority.UserInitiated).MarkAsVoidInventoryAdjustment(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, id, cts.Token));
            inventoryAdjustmentEndPoint.runningTasks.Add(task.Id, cts);
            return await _genericRepository.PatchAsync<Object>(task);

        }




    }

}
