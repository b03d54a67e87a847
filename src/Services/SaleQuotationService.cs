/*
 * Runs every sale quotation request through the same steps. Each method creates a fresh
 * CancellationTokenSource, calls one endpoint method at Fusillade's UserInitiated priority with
 * the token and the current company and branch ids, starts the call through the ApiManager, and
 * records the token source in its runningTasks under the task's Id. It then awaits a generic
 * repository helper chosen to match the request's verb and reply shape. Company and branch are
 * read from the settings service on each call, so a change of active company or branch applies to
 * the next request without rebuilding the service.
 */
using LorroTix.Api.Core;
using LorroTix.Api.Interface;
using LorroTix.Enumerations;
using LorroTix.Models;
using LorroTix.Services.Interface;
using Fusillade;
using Newtonsoft.Json;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace LorroTix.Services
{
    public class SaleQuotationService : ISaleQuotationService
    {
        private readonly IGenericRepository _genericRepository;
        /// <summary>
        /// Supplies ActiveCompanySetting and BranchIdSetting, which are passed to every endpoint
        /// call in this class and so scope each request to one company and branch.
        /// </summary>
        private readonly ISettingsService _settingsService;
        /// <summary>
        /// Created once per service instance and shared by every method; each method adds one entry
        /// to its runningTasks, keyed by the Id of the task it started.
        /// </summary>
        readonly ApiManager<ISaleQuotationEndPoint> SaleQuotationEndPoint;

        public SaleQuotationService(IGenericRepository genericRepository, ISettingsService settingsService)
        {
            _genericRepository = genericRepository;
            _settingsService = settingsService;
            SaleQuotationEndPoint = new ApiManager<ISaleQuotationEndPoint>();
        }

        /// <summary>
        /// Paging, sort column, sort direction and filter are forwarded unchanged; for example page
        /// 2, pageSize 20, orderBy "Date", ascsorting false reach the endpoint exactly so, with no
        /// range check here. The reply is read through the paginated-list helper rather than
        /// GetAsync.
        /// </summary>
        public async Task<ResponseModel<SaleQuotation>> GetAllSaleQuotation(int page, int pageSize, string orderBy, bool ascsorting, string filter)
        {
            var cts = new CancellationTokenSource();
            var SaleQuotationTask = SaleQuotationEndPoint.RemoteRequestAsync(SaleQuotationEndPoint
                .api
                .GetApi(Priority.UserInitiated)
                .GetSaleQuotationPaginated(page, pageSize, orderBy, ascsorting, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, filter, cts.Token));
            // Registration has to follow RemoteRequestAsync because the key is the Id of the task
            // it returns; the token passed into the endpoint call belongs to this source, so
            // cancelling the stored source cancels this request.
            SaleQuotationEndPoint.runningTasks.Add(SaleQuotationTask.Id, cts);
            return await _genericRepository.GetAsyncPaginatedList<SaleQuotation>(SaleQuotationTask);
        }

        /// <summary>
        /// Company and branch come before the id in this endpoint call, while the add, edit and
        /// revise calls put the model first.
        /// </summary>
        public async Task<ResponseModel<SaleQuotation>> GetSaleQuotation(int id)
        {
            var cts = new CancellationTokenSource();
            var SaleQuotationTask = SaleQuotationEndPoint.RemoteRequestAsync(SaleQuotationEndPoint
                .api
                .GetApi(Priority.UserInitiated)
                .GetSaleQuotation(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, id, cts.Token));
            SaleQuotationEndPoint.runningTasks.Add(SaleQuotationTask.Id, cts);
            return await _genericRepository.GetAsync<SaleQuotation>(SaleQuotationTask);
        }

        /// <summary>
        /// Asks for the next proposed quotation number for the current company and branch; the
        /// reply is parsed with GetJsonResultAsync instead of GetAsync and typed as a
        /// SaleQuotation.
        /// </summary>
        public async Task<ResponseModel<SaleQuotation>> GetProposedNumber()
        {
            var cts = new CancellationTokenSource();
            var SaleQuotationTask = SaleQuotationEndPoint.RemoteRequestAsync(SaleQuotationEndPoint
                .api
                .GetApi(Priority.UserInitiated)
                .GetProposedNumber(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, cts.Token));
            SaleQuotationEndPoint.runningTasks.Add(SaleQuotationTask.Id, cts);
            return await _genericRepository.GetJsonResultAsync<SaleQuotation>(SaleQuotationTask);
        }

        /// <summary>
        /// Fetches the series for the current company and branch; ReturnType.ModelList tells the
        /// repository to treat the reply as a list, with string as the element type.
        /// </summary>
        public async Task<ResponseModel<string>> GetSeries()
        {
            var cts = new CancellationTokenSource();
            var SaleQuotationTask = SaleQuotationEndPoint.RemoteRequestAsync(SaleQuotationEndPoint
                .api
                .GetApi(Priority.UserInitiated)
                .GetSeries(
                    _settingsService.ActiveCompanySetting,
                    _settingsService.BranchIdSetting, cts.Token
                ));
            SaleQuotationEndPoint.runningTasks.Add(SaleQuotationTask.Id, cts);
            return await _genericRepository.PostAsync<string>(SaleQuotationTask, ReturnType.ModelList);
        }

        /// <summary>
        /// Removes one quotation by id within the current company and branch; DeleteAsync maps the
        /// reply into a ResponseModel typed as SaleQuotation.
        /// </summary>
        public async Task<ResponseModel<SaleQuotation>> DeleteSaleQuotations(int id)
        {
            var cts = new CancellationTokenSource();
            var SaleQuotationTask = SaleQuotationEndPoint.RemoteRequestAsync(SaleQuotationEndPoint
                .api
                .GetApi(Priority.UserInitiated)
                .DeleteSaleQuotation(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, id, cts.Token));

            SaleQuotationEndPoint.runningTasks.Add(SaleQuotationTask.Id, cts);
            return await _genericRepository.DeleteAsync<SaleQuotation>(SaleQuotationTask);
        }

        /// <summary>
        /// Sends the whole model as the new quotation; ReturnType.Model makes the repository expect
        /// a single quotation in the reply rather than a list.
        /// </summary>
        public async Task<ResponseModel<SaleQuotation>> AddSaleQuotation(SaleQuotation model)
        {
            var cts = new CancellationTokenSource();
            var SaleQuotationTask = SaleQuotationEndPoint.RemoteRequestAsync(SaleQuotationEndPoint
                .api
                .GetApi(Priority.UserInitiated)
                .AddSaleQuotation(model, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, cts.Token));

            SaleQuotationEndPoint.runningTasks.Add(SaleQuotationTask.Id, cts);
            return await _genericRepository.PostAsync<SaleQuotation>(SaleQuotationTask, ReturnType.Model);
        }

        /// <summary>
        /// The route id is taken from model.Id, so the model must already carry the id of the
        /// quotation being changed; the model is also sent in full as the body.
        /// </summary>
        public async Task<ResponseModel<SaleQuotation>> EditSaleQuotation(SaleQuotation model)
        {
            var cts = new CancellationTokenSource();
            var SaleQuotationTask = SaleQuotationEndPoint.RemoteRequestAsync(SaleQuotationEndPoint
                .api
                .GetApi(Priority.UserInitiated)
                .EditSaleQuotation(model, model.Id, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, cts.Token));

            SaleQuotationEndPoint.runningTasks.Add(SaleQuotationTask.Id, cts);
            return await _genericRepository.PutAsync<SaleQuotation>(SaleQuotationTask, ReturnType.Model);
        }

        /// <summary>
        /// Creation and approval go out as one request, whereas AddSaleQuotation followed by
        /// MarkAsApprovedSaleQuotation would take two requests and could leave a created but
        /// unapproved quotation if the second one failed.
        /// </summary>
        public async Task<ResponseModel<SaleQuotation>> AddAndApproveSaleQuotation(SaleQuotation model)
        {
            var cts = new CancellationTokenSource();
            var SaleQuotationTask = SaleQuotationEndPoint.RemoteRequestAsync(SaleQuotationEndPoint
                .api
                .GetApi(Priority.UserInitiated)
                .AddAndApproveSaleQuotation(model, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, cts.Token));

            SaleQuotationEndPoint.runningTasks.Add(SaleQuotationTask.Id, cts);
            var obj = JsonConvert.SerializeObject(model);
            return await _genericRepository.PostAsync<SaleQuotation>(SaleQuotationTask, ReturnType.Model);
        }

        /// <summary>
        /// Like EditSaleQuotation, the route id comes from model.Id, and the full model goes with
        /// it; the reply is read as a single quotation through PutAsync.
        /// </summary>
        public async Task<ResponseModel<SaleQuotation>> UpdateAndApproveSaleQuotation(SaleQuotation model)
        {
            var cts = new CancellationTokenSource();
            var SaleQuotationTask = SaleQuotationEndPoint.RemoteRequestAsync(SaleQuotationEndPoint
                .api
                .GetApi(Priority.UserInitiated)
                .UpdateAndApproveSaleQuotation(model, model.Id, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, cts.Token));

            SaleQuotationEndPoint.runningTasks.Add(SaleQuotationTask.Id, cts);
            var obj = JsonConvert.SerializeObject(model);
            return await _genericRepository.PutAsync<SaleQuotation>(SaleQuotationTask, ReturnType.Model);
        }

        /// <summary>
        /// No separate id is passed here, unlike the edit and update calls, so the quotation to
        /// revise is identified only by what the model itself contains.
        /// </summary>
        public async Task<ResponseModel<SaleQuotation>> ReviseSaleQuotation(SaleQuotation model)
        {
            var cts = new CancellationTokenSource();
            var SaleQuotationTask = SaleQuotationEndPoint.RemoteRequestAsync(SaleQuotationEndPoint
                .api
                .GetApi(Priority.UserInitiated)
                .ReviseSaleQuotation(model, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, cts.Token));

            SaleQuotationEndPoint.runningTasks.Add(SaleQuotationTask.Id, cts);
            var obj = JsonConvert.SerializeObject(model);
            return await _genericRepository.PutAsync<SaleQuotation>(SaleQuotationTask, ReturnType.Model);
        }

        /// <summary>
        /// Each of the five MarkAs methods sends only the id and reads the reply through PatchAsync
        /// with object as the result type, so callers get the outcome of the status change but no
        /// typed quotation back.
        /// </summary>
        public async Task<ResponseModel<object>> MarkAsPendingSaleQuotation(int id)
        {
            var cts = new CancellationTokenSource();
            var SaleQuotationTask = SaleQuotationEndPoint.RemoteRequestAsync(SaleQuotationEndPoint
                .api
                .GetApi(Priority.UserInitiated)
                .MarkAsPendingSaleQuotation(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, id, cts.Token));
            SaleQuotationEndPoint.runningTasks.Add(SaleQuotationTask.Id, cts);
            return await _genericRepository.PatchAsync<object>(SaleQuotationTask);
        }

        /// <summary>
        /// Same PATCH pattern as MarkAsPendingSaleQuotation, aimed at the approved status endpoint.
        /// </summary>
        public async Task<ResponseModel<object>> MarkAsApprovedSaleQuotation(int id)
        {
            var cts = new CancellationTokenSource();
            var SaleQuotationTask = SaleQuotationEndPoint.RemoteRequestAsync(SaleQuotationEndPoint
                .api
                .GetApi(Priority.UserInitiated)
                .MarkAsApprovedSaleQuotation(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, id, cts.Token));
            SaleQuotationEndPoint.runningTasks.Add(SaleQuotationTask.Id, cts);
            return await _genericRepository.PatchAsync<object>(SaleQuotationTask);
        }

        /// <summary>
        /// Same PATCH pattern, aimed at the void status endpoint.
        /// </summary>
        public async Task<ResponseModel<object>> MarkAsVoidSaleQuotation(int id)
        {
            var cts = new CancellationTokenSource();
            var SaleQuotationTask = SaleQuotationEndPoint.RemoteRequestAsync(SaleQuotationEndPoint
                .api
                .GetApi(Priority.UserInitiated)
                .MarkAsVoidSaleQuotation(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, id, cts.Token));
            SaleQuotationEndPoint.runningTasks.Add(SaleQuotationTask.Id, cts);
            return await _genericRepository.PatchAsync<object>(SaleQuotationTask);
        }

        /// <summary>
        /// Same PATCH pattern, aimed at the declined status endpoint.
        /// </summary>
        public async Task<ResponseModel<object>> MarkAsDeclinedSaleQuotation(int id)
        {
            var cts = new CancellationTokenSource();
            var SaleQuotationTask = SaleQuotationEndPoint.RemoteRequestAsync(SaleQuotationEndPoint
                .api
                .GetApi(Priority.UserInitiated)
                .MarkAsDeclinedSaleQuotation(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, id, cts.Token));
            SaleQuotationEndPoint.runningTasks.Add(SaleQuotationTask.Id, cts);
            return await _genericRepository.PatchAsync<object>(SaleQuotationTask);
        }

        /// <summary>
        /// Same PATCH pattern, aimed at the accepted status endpoint.
        /// </summary>
        public async Task<ResponseModel<object>> MarkAsAcceptedSaleQuotation(int id)
        {
            var cts = new CancellationTokenSource();
            var SaleQuotationTask = SaleQuotationEndPoint.RemoteRequestAsync(SaleQuotationEndPoint
                .api
                .GetApi(Priority.UserInitiated)
                .MarkAsAcceptedSaleQuotation(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, id, cts.Token));
            SaleQuotationEndPoint.runningTasks.Add(SaleQuotationTask.Id, cts);
            return await _genericRepository.PatchAsync<object>(SaleQuotationTask);
        }

        /// <summary>
        /// Only model.Id is sent, so a model holding just the id is enough; the reply is read
        /// through GetAsync as object rather than as a SaleQuotation.
        /// </summary>
        public async Task<ResponseModel<object>> GetSaleQuotationPdf(SaleQuotation model)
        {
            var cts = new CancellationTokenSource();
            var SaleQuotationTask = SaleQuotationEndPoint.RemoteRequestAsync(SaleQuotationEndPoint
                .api
                .GetApi(Priority.UserInitiated)
                .GetSaleQuotationPdf(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, model.Id, cts.Token));
            SaleQuotationEndPoint.runningTasks.Add(SaleQuotationTask.Id, cts);
            return await _genericRepository.GetAsync<object>(SaleQuotationTask);
        }

        /// <summary>
        /// Builds a sale order from the quotation with this id; the reply is read as a single
        /// SaleOrder, not a quotation.
        /// </summary>
        public async Task<ResponseModel<SaleOrder>> CreateSalesOrderFromQuotation(int id)
        {
            var cts = new CancellationTokenSource();
            var SaleQuotationTask = SaleQuotationEndPoint.RemoteRequestAsync(SaleQuotationEndPoint
                .api
                .GetApi(Priority.UserInitiated)
                .CreateSalesOrderFromQuotation(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, id, cts.Token));

            SaleQuotationEndPoint.runningTasks.Add(SaleQuotationTask.Id, cts);
            return await _genericRepository.PostAsync<SaleOrder>(SaleQuotationTask, ReturnType.Model);
        }

        /// <summary>
        /// Same conversion pattern, producing a single SaleInvoice from the quotation with this id.
        /// </summary>
        public async Task<ResponseModel<SaleInvoice>> CreateSalesInvoiceFromQuotation(int id)
        {
            var cts = new CancellationTokenSource();
            var SaleQuotationTask = SaleQuotationEndPoint.RemoteRequestAsync(SaleQuotationEndPoint
                .api
                .GetApi(Priority.UserInitiated)
                .CreateSalesInvoiceFromQuotation(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, id, cts.Token));

            SaleQuotationEndPoint.runningTasks.Add(SaleQuotationTask.Id, cts);
            return await _genericRepository.PostAsync<SaleInvoice>(SaleQuotationTask, ReturnType.Model);
        }

        /// <summary>
        /// Same conversion pattern, producing a single SaleDelivery from the quotation with this
        /// id.
        /// </summary>
        public async Task<ResponseModel<SaleDelivery>> CreateSalesDeliveryFromQuotation(int id)
        {
            var cts = new CancellationTokenSource();
            var SaleQuotationTask = SaleQuotationEndPoint.RemoteRequestAsync(SaleQuotationEndPoint
                .api
                .GetApi(Priority.UserInitiated)
                .CreateSalesDeliveryFromQuotation(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, id, cts.Token));

            SaleQuotationEndPoint.runningTasks.Add(SaleQuotationTask.Id, cts);
            return await _genericRepository.PostAsync<SaleDelivery>(SaleQuotationTask, ReturnType.Model);
        }
    }
}
