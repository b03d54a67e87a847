/*
 * Wraps the remote sale-return endpoints: paged listing, create, edit, approve, revise, status
 * changes, delete, number proposal, series and PDF retrieval. Every method follows one pattern:
 * create a CancellationTokenSource, build the endpoint call through the shared ApiManager with the
 * active company and branch read from settings at call time, register the token source in the
 * manager's runningTasks under the task's Id, and hand the task to the generic repository. The
 * repository call each method picks turns the HTTP response into a ResponseModel. Nothing is kept
 * between calls beyond the manager and the injected services.
 */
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
    public class SaleReturnService : ISaleReturnService
    {
        /// <summary>
        /// Turns each pending HTTP task into a ResponseModel; every method ends in one of its
        /// calls.
        /// </summary>
        private readonly IGenericRepository _genericRepository;
        /// <summary>
        /// Supplies ActiveCompanySetting and BranchIdSetting, which every request below carries.
        /// </summary>
        private readonly ISettingsService _settingsService;
        /// <summary>
        /// Created once per service instance; its api and runningTasks members are used by every
        /// method, so all requests of this instance share one runningTasks collection.
        /// </summary>
        private readonly ApiManager<ISaleReturnEndPoint> SaleReturnEndPoint;


        public SaleReturnService(IGenericRepository genericRepository, ISettingsService settingsService)
        {
            _genericRepository = genericRepository;
            _settingsService = settingsService;
            SaleReturnEndPoint = new ApiManager<ISaleReturnEndPoint>();

        }

        /// <summary>
        /// Fetches one page of sale returns. page, pageSize, orderBy, ascsorting and filter go to
        /// the endpoint unchanged, so paging and filtering happen on the server, and
        /// GetAsyncPaginatedList reads the paged reply.
        /// </summary>
        public async Task<ResponseModel<SaleReturn>> GetAllSaleReturn(int page, int pageSize, string orderBy, bool ascsorting, string filter)
        {
            var cancellationTokenSource = new CancellationTokenSource();

            // Company and branch are read from settings on each call, so switching the active
            // company or branch takes effect on the next request without rebuilding the service.
            var task = SaleReturnEndPoint.RemoteRequestAsync<HttpResponseMessage>((SaleReturnEndPoint.api.GetApi()).GetSaleReturnPaginated(page, pageSize, orderBy, ascsorting, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, filter, cancellationTokenSource.Token));
            // The token source can only be registered after the call is created, because task.Id
            // exists only once the task does; this ties the token given to the endpoint to that
            // task's Id.
            SaleReturnEndPoint.runningTasks.Add(task.Id, cancellationTokenSource);
            // The caller receives the mapped ResponseModel, never the raw HttpResponseMessage.
            return await _genericRepository.GetAsyncPaginatedList<SaleReturn>(task);
        }

        /// <summary>
        /// Sends the whole model as a new sale return; ReturnType.Model makes the repository read
        /// the reply as a single SaleReturn.
        /// </summary>
        public async Task<ResponseModel<SaleReturn>> AddSaleReturn(SaleReturn model)
        {
            var cancellationTokenSource = new CancellationTokenSource();

            var task = SaleReturnEndPoint.RemoteRequestAsync<HttpResponseMessage>((SaleReturnEndPoint.api.GetApi()).AddSaleReturn(model, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, cancellationTokenSource.Token));
            SaleReturnEndPoint.runningTasks.Add(task.Id, cancellationTokenSource);

            var json = JsonConvert.SerializeObject(model);
            return await _genericRepository.PostAsync<SaleReturn>(task, ReturnType.Model);
        }

        /// <summary>
        /// Deletes by id alone; no model is sent.
        /// </summary>
        public async Task<ResponseModel<SaleReturn>> DeleteSaleReturns(int id)
        {
            var cancellationTokenSource = new CancellationTokenSource();

            var task = SaleReturnEndPoint.RemoteRequestAsync<HttpResponseMessage>((SaleReturnEndPoint.api.GetApi()).DeleteSaleReturn(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, id, cancellationTokenSource.Token));
            SaleReturnEndPoint.runningTasks.Add(task.Id, cancellationTokenSource);
            return await _genericRepository.DeleteAsync<SaleReturn>(task);
        }
        /// <summary>
        /// Asks the server for the number to propose for a new sale return in the active company
        /// and branch; GetJsonResultAsync maps the reply into a SaleReturn response.
        /// </summary>
        public async Task<ResponseModel<SaleReturn>> GetProposedNumber()
        {
            var cancellationTokenSource = new CancellationTokenSource();

            var task = SaleReturnEndPoint.RemoteRequestAsync<HttpResponseMessage>((SaleReturnEndPoint.api.GetApi()).GetProposedNumber(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, cancellationTokenSource.Token));
            SaleReturnEndPoint.runningTasks.Add(task.Id, cancellationTokenSource);
            return await _genericRepository.GetJsonResultAsync<SaleReturn>(task);
        }

        /// <summary>
        /// Series come back as strings and go through PostAsync with ReturnType.ModelList, where
        /// the single-record writes pass ReturnType.Model.
        /// </summary>
        public async Task<ResponseModel<string>> GetSeries()
        {

            var cancellationTokenSource = new CancellationTokenSource();

            var task = SaleReturnEndPoint.RemoteRequestAsync<HttpResponseMessage>((SaleReturnEndPoint.api.GetApi()).GetSeries(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, cancellationTokenSource.Token));
            SaleReturnEndPoint.runningTasks.Add(task.Id, cancellationTokenSource);
            return await _genericRepository.PostAsync<string>(task, ReturnType.ModelList);
        }

        /// <summary>
        /// Only model.Id is sent, so a model with just Id set is enough.
        /// </summary>
        public async Task<ResponseModel<SaleReturn>> GetSaleReturnById(SaleReturn model)
        {
            var cancellationTokenSource = new CancellationTokenSource();

            var task = SaleReturnEndPoint.RemoteRequestAsync<HttpResponseMessage>((SaleReturnEndPoint.api.GetApi()).GetSaleReturnById(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, model.Id, cancellationTokenSource.Token));
            SaleReturnEndPoint.runningTasks.Add(task.Id, cancellationTokenSource);
            return await _genericRepository.GetAsync<SaleReturn>(task);
        }

        /// <summary>
        /// The model travels as the body and model.Id separately, so Id must be set before calling;
        /// PutAsync reads back a single SaleReturn.
        /// </summary>
        public async Task<ResponseModel<SaleReturn>> EditSaleReturn(SaleReturn model)
        {
            var cancellationTokenSource = new CancellationTokenSource();

            var task = SaleReturnEndPoint.RemoteRequestAsync<HttpResponseMessage>((SaleReturnEndPoint.api.GetApi()).EditSaleReturn(model, model.Id, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, cancellationTokenSource.Token));
            SaleReturnEndPoint.runningTasks.Add(task.Id, cancellationTokenSource);


            var json = JsonConvert.SerializeObject(model);
            return await _genericRepository.PutAsync<SaleReturn>(task, ReturnType.Model);
        }
        /// <summary>
        /// Same request shape as AddSaleReturn, against the AddAndApproveSaleReturn endpoint.
        /// </summary>
        public async Task<ResponseModel<SaleReturn>> AddAndApproveSaleReturn(SaleReturn model)
        {
            var cancellationTokenSource = new CancellationTokenSource();

            var task = SaleReturnEndPoint.RemoteRequestAsync<HttpResponseMessage>((SaleReturnEndPoint.api.GetApi()).AddAndApproveSaleReturn(model, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, cancellationTokenSource.Token));
            SaleReturnEndPoint.runningTasks.Add(task.Id, cancellationTokenSource);

            var json = JsonConvert.SerializeObject(model);
            return await _genericRepository.PostAsync<SaleReturn>(task, ReturnType.Model);
        }
        /// <summary>
        /// Mirrors EditSaleReturn, including model.Id as a separate argument, against the
        /// UpdateAndApproveSaleReturn endpoint.
        /// </summary>
        public async Task<ResponseModel<SaleReturn>> UpdateAndApproveSaleReturn(SaleReturn model)
        {
            var cancellationTokenSource = new CancellationTokenSource();

            var task = SaleReturnEndPoint.RemoteRequestAsync<HttpResponseMessage>((SaleReturnEndPoint.api.GetApi()).UpdateAndApproveSaleReturn(model, model.Id, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, cancellationTokenSource.Token));
            SaleReturnEndPoint.runningTasks.Add(task.Id, cancellationTokenSource);


            var json = JsonConvert.SerializeObject(model);
            return await _genericRepository.PutAsync<SaleReturn>(task, ReturnType.Model);
        }
        /// <summary>
        /// Takes no separate id, like AddSaleReturn, yet its reply goes through PutAsync as the
        /// edits do.
        /// </summary>
        public async Task<ResponseModel<SaleReturn>> ReviseSaleReturn(SaleReturn model)
        {
            var cancellationTokenSource = new CancellationTokenSource();

            var task = SaleReturnEndPoint.RemoteRequestAsync<HttpResponseMessage>((SaleReturnEndPoint.api.GetApi()).ReviseSaleReturn(model, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, cancellationTokenSource.Token));
            SaleReturnEndPoint.runningTasks.Add(task.Id, cancellationTokenSource);

            var json = JsonConvert.SerializeObject(model);
            return await _genericRepository.PutAsync<SaleReturn>(task, ReturnType.Model);
        }

        /// <summary>
        /// The three MarkAs methods differ only in the endpoint called: each sends company, branch
        /// and id with no model and reads the reply through PatchAsync as an untyped object.
        /// </summary>
        public async Task<ResponseModel<object>> MarkAsPendingSaleReturn(int id)
        {
            var cancellationTokenSource = new CancellationTokenSource();

            var task = SaleReturnEndPoint.RemoteRequestAsync<HttpResponseMessage>((SaleReturnEndPoint.api.GetApi()).MarkAsPendingSaleReturn(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, id, cancellationTokenSource.Token));
            SaleReturnEndPoint.runningTasks.Add(task.Id, cancellationTokenSource);
            return await _genericRepository.PatchAsync<object>(task);
        }
        public async Task<ResponseModel<object>> MarkAsApprovedSaleReturn(int id)
        {
            var cancellationTokenSource = new CancellationTokenSource();

            var task = SaleReturnEndPoint.RemoteRequestAsync<HttpResponseMessage>((SaleReturnEndPoint.api.GetApi()).MarkAsApprovedSaleReturn(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, id, cancellationTokenSource.Token));
            SaleReturnEndPoint.runningTasks.Add(task.Id, cancellationTokenSource);
            return await _genericRepository.PatchAsync<object>(task);
        }
        public async Task<ResponseModel<object>> MarkAsVoidSaleReturn(int id)
        {
            var cancellationTokenSource = new CancellationTokenSource();

            var task = SaleReturnEndPoint.RemoteRequestAsync<HttpResponseMessage>((SaleReturnEndPoint.api.GetApi()).MarkAsVoidSaleReturn(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, id, cancellationTokenSource.Token));
            SaleReturnEndPoint.runningTasks.Add(task.Id, cancellationTokenSource);
            return await _genericRepository.PatchAsync<object>(task);
        }

        /// <summary>
        /// Only model.Id is used; the reply is read as object, so callers must inspect the payload
        /// themselves.
        /// </summary>
        public async Task<ResponseModel<object>> GetSaleReturnPdf(SaleReturn model)
        {
            var cancellationTokenSource = new CancellationTokenSource();

            var task = SaleReturnEndPoint.RemoteRequestAsync<HttpResponseMessage>((SaleReturnEndPoint.api.GetApi()).GetSaleReturnPdf(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, model.Id, cancellationTokenSource.Token));
            SaleReturnEndPoint.runningTasks.Add(task.Id, cancellationTokenSource);

            return await _genericRepository.GetAsync<object>(task);
        }
    }
}
