/*
 * Wraps each sale order operation on the remote API, including listing, reading, numbering,
 * create, edit, delete, approval and status changes, and creating a delivery or invoice from an
 * order. Every method follows the same three steps: it builds the endpoint call with the active
 * company and branch from settings plus a fresh cancellation token, registers the pending request
 * under its Id in the endpoint manager's running tasks, and awaits the generic repository method
 * that matches the operation. The repository method chosen (GetAsync, GetAsyncPaginatedList,
 * GetJsonResultAsync, PostAsync, PutAsync, PatchAsync or DeleteAsync) and, for PostAsync and
 * PutAsync, the ReturnType passed decide how the response is turned into the ResponseModel. Only
 * the shared endpoint manager and the settings service carry state across calls.
 */
using LorroTix.Api.Core;
using LorroTix.Api.Interface;
using LorroTix.Enumerations;
using LorroTix.Models;
using LorroTix.Services.Interface;
using System;
using System.Threading.Tasks;
using System.Threading;
using System.Net.Http;
using Newtonsoft.Json;
namespace LorroTix.Services
{
    public class SaleOrderService : ISaleOrderService
    {
        private readonly IGenericRepository _genericRepository;
        private readonly ISettingsService _settingsService;

        /// <summary>
        /// Created once in the constructor and shared by every method below, so all their
        /// running-task registrations go into the same registry.
        /// </summary>
        readonly ApiManager<ISaleOrderEndPoint> SaleOrderEndPoint;

        public SaleOrderService(IGenericRepository genericRepository, ISettingsService settingsService)
        {
            _genericRepository = genericRepository;
            _settingsService = settingsService;
            SaleOrderEndPoint = new ApiManager<ISaleOrderEndPoint>();
        }

        /// <summary>
        /// Paging, ordering and filter values go to the endpoint unchanged, and the paginated
        /// repository call builds the result; with page 2 and pageSize 20, for example, both
        /// numbers are passed through as they are.
        /// </summary>
        public async Task<ResponseModel<SaleOrder>> GetAllSaleOrder(int page, int pageSize, string orderBy, bool ascsorting, string filter)
        {
            var cancelToken = new CancellationTokenSource();
            // The argument order here differs from the other calls: company and branch come after
            // the sort flag and before the filter.
            var result = SaleOrderEndPoint.RemoteRequestAsync(SaleOrderEndPoint.api.GetApi().GetSaleOrderPaginated(page, pageSize, orderBy, ascsorting, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, filter, cancelToken.Token));
             SaleOrderEndPoint.runningTasks.Add(result.Id, cancelToken);
            // Passing the request to the repository only after it is registered means a pending
            // list request can already be found by its Id while it is awaited.
            return await _genericRepository.GetAsyncPaginatedList<SaleOrder>(result);
        }

        public async Task<ResponseModel<SaleOrder>> GetSaleOrder(int id)
        {
            var cancelToken = new CancellationTokenSource();
            var result = SaleOrderEndPoint.RemoteRequestAsync(SaleOrderEndPoint.api.GetApi().GetSaleOrder(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, id, cancelToken.Token));
            SaleOrderEndPoint.runningTasks.Add(result.Id, cancelToken);
            return await _genericRepository.GetAsync<SaleOrder>(result);
        }

        /// <summary>
        /// Reads the next proposed order number through GetJsonResultAsync and returns it wrapped
        /// in a SaleOrder response, not as a bare value.
        /// </summary>
        public async Task<ResponseModel<SaleOrder>> GetProposedNumber()
        {
            var cancelToken = new CancellationTokenSource();
            var result = SaleOrderEndPoint.RemoteRequestAsync(SaleOrderEndPoint.api.GetApi().GetProposedNumber(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, cancelToken.Token));
            SaleOrderEndPoint.runningTasks.Add(result.Id, cancelToken);
            return await _genericRepository.GetJsonResultAsync<SaleOrder>(result);
        }

        /// <summary>
        /// Although this only fetches data, it goes through PostAsync with ReturnType.ModelList, so
        /// the response is read as a list of strings.
        /// </summary>
        public async Task<ResponseModel<string>> GetSeries()
        {
            var cancelToken = new CancellationTokenSource();
            var result = SaleOrderEndPoint.RemoteRequestAsync(SaleOrderEndPoint.api.GetApi().GetSeries(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, cancelToken.Token));
            SaleOrderEndPoint.runningTasks.Add(result.Id, cancelToken);
            return await _genericRepository.PostAsync<string>(result, ReturnType.ModelList);
        }

        /// <summary>
        /// Sends the delete for one order by id and returns the repository's DeleteAsync result
        /// typed as SaleOrder.
        /// </summary>
        public async Task<ResponseModel<SaleOrder>> DeleteSaleOrders(int id)
        {
            var cancelToken = new CancellationTokenSource();
            var result = SaleOrderEndPoint.RemoteRequestAsync(SaleOrderEndPoint.api.GetApi().DeleteSaleOrder(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, id, cancelToken.Token));
            SaleOrderEndPoint.runningTasks.Add(result.Id, cancelToken);
            return await _genericRepository.DeleteAsync<SaleOrder>(result);
        }

        public async Task<ResponseModel<SaleOrder>> AddSaleOrder(SaleOrder model)
        {
            var cancelToken = new CancellationTokenSource();
            // Unlike EditSaleOrder, create passes no separate id; the model alone describes the
            // new order.
            var result = SaleOrderEndPoint.RemoteRequestAsync(SaleOrderEndPoint.api.GetApi().AddSaleOrder(model, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, cancelToken.Token));
            SaleOrderEndPoint.runningTasks.Add(result.Id, cancelToken);
            var json = JsonConvert.SerializeObject(model);
            return await _genericRepository.PostAsync<SaleOrder>(result, ReturnType.Model);
        }

        public async Task<ResponseModel<SaleOrder>> EditSaleOrder(SaleOrder model)
        {
            var cancelToken = new CancellationTokenSource();
            // The model's own Id is sent as a separate argument next to the body, so it has to be
            // set on the model before calling.
            var result = SaleOrderEndPoint.RemoteRequestAsync(SaleOrderEndPoint.api.GetApi().EditSaleOrder(model, model.Id, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, cancelToken.Token));
            SaleOrderEndPoint.runningTasks.Add(result.Id, cancelToken);
            // Edits go through PutAsync and expect a single model back, the same as
            // ReviseSaleOrder and UpdateAndApproveSaleOrder.
            return await _genericRepository.PutAsync<SaleOrder>(result, ReturnType.Model);
        }

        public async Task<ResponseModel<SaleOrder>> AddAndApproveSaleOrder(SaleOrder model)
        {
            var cancelToken = new CancellationTokenSource();
            // Create and approve happen in one request to a separate endpoint, not as AddSaleOrder
            // followed by MarkAsApprovedSaleOrder.
            var result = SaleOrderEndPoint.RemoteRequestAsync(SaleOrderEndPoint.api.GetApi().AddAndApproveSaleOrder(model, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, cancelToken.Token));
            SaleOrderEndPoint.runningTasks.Add(result.Id, cancelToken);
            var json = JsonConvert.SerializeObject(model);
            return await _genericRepository.PostAsync<SaleOrder>(result, ReturnType.Model);
        }

        public async Task<ResponseModel<SaleOrder>> UpdateAndApproveSaleOrder(SaleOrder model)
        {
            var cancelToken = new CancellationTokenSource();
            // Like EditSaleOrder, this takes model.Id as the id argument, so the model must
            // already carry the id of an existing order.
            var result = SaleOrderEndPoint.RemoteRequestAsync(SaleOrderEndPoint.api.GetApi().UpdateAndApproveSaleOrder(model, model.Id, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, cancelToken.Token));
            SaleOrderEndPoint.runningTasks.Add(result.Id, cancelToken);
            var json = JsonConvert.SerializeObject(model);
            return await _genericRepository.PutAsync<SaleOrder>(result, ReturnType.Model);
        }

        public async Task<ResponseModel<SaleOrder>> ReviseSaleOrder(SaleOrder model)
        {
            var cancelToken = new CancellationTokenSource();
            // Revise sends the whole model without a separate id but still goes through PutAsync
            // rather than PostAsync.
            var result = SaleOrderEndPoint.RemoteRequestAsync(SaleOrderEndPoint.api.GetApi().ReviseSaleOrder(model, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, cancelToken.Token));
            SaleOrderEndPoint.runningTasks.Add(result.Id, cancelToken);
            var json = JsonConvert.SerializeObject(model);
            return await _genericRepository.PutAsync<SaleOrder>(result, ReturnType.Model);
        }

        /// <summary>
        /// Each of the four MarkAs methods changes the status of an order by id through PatchAsync
        /// and returns an untyped object response; they differ only in the endpoint called.
        /// </summary>
        public async Task<ResponseModel<object>> MarkAsPendingSaleOrder(int id)
        {
            var cancelToken = new CancellationTokenSource();
            var result = SaleOrderEndPoint.RemoteRequestAsync(SaleOrderEndPoint.api.GetApi().MarkAsPendingSaleOrder(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, id, cancelToken.Token));
            SaleOrderEndPoint.runningTasks.Add(result.Id, cancelToken);
            return await _genericRepository.PatchAsync<object>(result);
        }

        public async Task<ResponseModel<object>> MarkAsApprovedSaleOrder(int id)
        {
            var cancelToken = new CancellationTokenSource();
            var result = SaleOrderEndPoint.RemoteRequestAsync(SaleOrderEndPoint.api.GetApi().MarkAsApprovedSaleOrder(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, id, cancelToken.Token));
            SaleOrderEndPoint.runningTasks.Add(result.Id, cancelToken);
            return await _genericRepository.PatchAsync<object>(result);
        }

        public async Task<ResponseModel<object>> MarkAsCancelledSaleOrder(int id)
        {
            var cancelToken = new CancellationTokenSource();
            var result = SaleOrderEndPoint.RemoteRequestAsync(SaleOrderEndPoint.api.GetApi().MarkAsCancelledSaleOrder(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, id, cancelToken.Token));
            SaleOrderEndPoint.runningTasks.Add(result.Id, cancelToken);
            return await _genericRepository.PatchAsync<object>(result);
        }

        public async Task<ResponseModel<object>> MarkAsCompletedSaleOrder(int id)
        {
            var cancelToken = new CancellationTokenSource();
            var result = SaleOrderEndPoint.RemoteRequestAsync(SaleOrderEndPoint.api.GetApi().MarkAsCompletedSaleOrder(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, id, cancelToken.Token));
            SaleOrderEndPoint.runningTasks.Add(result.Id, cancelToken);
            return await _genericRepository.PatchAsync<object>(result);
        }

        /// <summary>
        /// Creating a delivery from an order posts only the order id, and the result is parsed as a
        /// SaleDelivery rather than a SaleOrder.
        /// </summary>
        public async Task<ResponseModel<SaleDelivery>> CreateSalesDeliveryFromOrder(int id)
        {
            var cancelToken = new CancellationTokenSource();
            var result = SaleOrderEndPoint.RemoteRequestAsync(SaleOrderEndPoint.api.GetApi().CreateSalesDeliveryFromOrder(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, id, cancelToken.Token));
            SaleOrderEndPoint.runningTasks.Add(result.Id, cancelToken);
            return await _genericRepository.PostAsync<SaleDelivery>(result, ReturnType.Model);
        }

        /// <summary>
        /// Like the delivery call, but the response is parsed as a SaleInvoice.
        /// </summary>
        public async Task<ResponseModel<SaleInvoice>> CreateSalesInvoiceFromOrder(int id)
        {
            var cancelToken = new CancellationTokenSource();
            var result = SaleOrderEndPoint.RemoteRequestAsync(SaleOrderEndPoint.api.GetApi().CreateSalesInvoiceFromOrder(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, id, cancelToken.Token));
            SaleOrderEndPoint.runningTasks.Add(result.Id, cancelToken);
            return await _genericRepository.PostAsync<SaleInvoice>(result, ReturnType.Model);
        }

        public async Task<ResponseModel<object>> GetSaleOrderPdf(SaleOrder model)
        {
            var cancelToken = new CancellationTokenSource();
            // Only model.Id is sent; no other field of the model is used in this request.
            var result = SaleOrderEndPoint.RemoteRequestAsync(SaleOrderEndPoint.api.GetApi().GetSaleOrderPdf(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, model.Id, cancelToken.Token));
            SaleOrderEndPoint.runningTasks.Add(result.Id, cancelToken);
            // The PDF response comes back through GetAsync typed as object, so callers receive it
            // without a model type applied.
            return await _genericRepository.GetAsync<object>(result);
        }
    }
}
