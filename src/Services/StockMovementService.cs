/*
 * Wraps the remote stock movement endpoint for a paginated list, a single fetch, a proposed
 * number, and add, edit and delete. Every method follows the same sequence. It creates a
 * CancellationTokenSource, builds the request at Fusillade's UserInitiated priority with the
 * active company and branch from settings, and stores the token source in runningTasks under the
 * task's Id. It then hands the pending task to the generic repository, which turns the HTTP
 * response into a ResponseModel. Nothing is stored locally.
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
    class StockMovementService : IStockMovementService
    {
        private readonly IGenericRepository _genericRepository;
        private readonly ISettingsService _settingsService;
        /// <summary>
        /// One ApiManager per service instance; every request this service builds goes through its
        /// api and is registered in its runningTasks.
        /// </summary>
        readonly ApiManager<IStockMovementEndPoint> stockMovementEndPoint;
        public StockMovementService(IGenericRepository genericRepository, ISettingsService settingsService)
        {
            _genericRepository = genericRepository;
            _settingsService = settingsService;
            stockMovementEndPoint = new ApiManager<IStockMovementEndPoint>();
        }

        /// <summary>
        /// Page, size, sort column, sort direction and filter are forwarded unchanged; company and
        /// branch are never taken from the caller.
        /// </summary>
        public async Task<ResponseModel<StockMovement>> GetAllStockMovement(int page, int pageSize, string orderBy, bool ascsorting, string filter)
        {
            var tokenSource = new CancellationTokenSource();
            // The same token goes into the request and into runningTasks below, so cancelling the
            // stored source reaches this HTTP call. The argument after filter is always passed as
            // null here.
            Task<HttpResponseMessage> task = stockMovementEndPoint.RemoteRequestAsync(stockMovementEndPoint.api.GetApi(Priority.UserInitiated).GetStockMovementPaginated(page, pageSize, orderBy, ascsorting, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting,filter, null, tokenSource.Token));
            // The entry is keyed by this task's Id, linking the running request to the token
            // source that can cancel it.
            stockMovementEndPoint.runningTasks.Add(task.Id, tokenSource);
            return await _genericRepository.GetAsyncPaginatedList<StockMovement>(task);
        }
        public async Task<ResponseModel<StockMovement>> GetStockMovement(int id)
        {
            var tokenSource = new CancellationTokenSource();
            Task<HttpResponseMessage> task = stockMovementEndPoint.RemoteRequestAsync(stockMovementEndPoint.api.GetApi(Priority.UserInitiated).GetStockMovement(_settingsService.ActiveCompanySetting,_settingsService.BranchIdSetting,id, tokenSource.Token));
            stockMovementEndPoint.runningTasks.Add(task.Id, tokenSource);
            return await _genericRepository.GetAsync<StockMovement>(task);
        }
        public async Task<ResponseModel<StockMovement>> GetProposedNumber()
        {
            var tokenSource = new CancellationTokenSource();
            Task<HttpResponseMessage> task = stockMovementEndPoint.RemoteRequestAsync(stockMovementEndPoint.api.GetApi(Priority.UserInitiated).GetProposedNumber(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, tokenSource.Token));
            stockMovementEndPoint.runningTasks.Add(task.Id, tokenSource);
            // The result is read through GetJsonResultAsync rather than the GetAsync used for a
            // single record.
            return await _genericRepository.GetJsonResultAsync<StockMovement>(task);
        }
        public async Task<ResponseModel<StockMovement>> AddStockMovement(StockMovement model)
        {
            var tokenSource = new CancellationTokenSource();
            // The model is passed to the endpoint along with the company and branch read from
            // settings at call time.
            Task<HttpResponseMessage> task = stockMovementEndPoint.RemoteRequestAsync(stockMovementEndPoint.api.GetApi(Priority.UserInitiated).AddStockMovement(model, _settingsService.ActiveCompanySetting,_settingsService.BranchIdSetting, tokenSource.Token));
            stockMovementEndPoint.runningTasks.Add(task.Id, tokenSource);
            var json = JsonConvert.SerializeObject(model);
            return await _genericRepository.PostAsync<StockMovement>(task, ReturnType.Model);
        }
        public async Task<ResponseModel<StockMovement>> EditStockMovement(StockMovement model)
        {
            var tokenSource = new CancellationTokenSource();
            // The record is addressed by model.Id, passed separately from the model itself, so the
            // Id must be set before editing.
            Task<HttpResponseMessage> task = stockMovementEndPoint.RemoteRequestAsync(stockMovementEndPoint.api.GetApi(Priority.UserInitiated).EditStockMovement(model,model.Id, _settingsService.ActiveCompanySetting,_settingsService.BranchIdSetting, tokenSource.Token));
            stockMovementEndPoint.runningTasks.Add(task.Id, tokenSource);
            return await _genericRepository.PutAsync<StockMovement>(task, ReturnType.Model);
        }
        public async Task<ResponseModel<StockMovement>> DeleteStockMovement(int id)
        {
            var tokenSource = new CancellationTokenSource();
            // Deletion is addressed by id within the active company and branch.
            Task<HttpResponseMessage> task = stockMovementEndPoint.RemoteRequestAsync(stockMovementEndPoint.api.GetApi(Priority.UserInitiated).DeleteStockMovement(_settingsService.ActiveCompanySetting,_settingsService.BranchIdSetting, id, tokenSource.Token));
            stockMovementEndPoint.runningTasks.Add(task.Id, tokenSource);
            return await _genericRepository.DeleteAsync<StockMovement>(task);
        }
    }
}
