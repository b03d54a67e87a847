/*
 * Reads lists of product batches from the remote API, scoped to the active company only, with no
 * branch argument. Each of the three lookups builds its endpoint call and starts it through this
 * instance's ApiManager. It then registers a fresh cancellation token source in runningTasks under
 * the task's Id and awaits the generic repository's list reader for the result. The lookups differ
 * only in what narrows the batches: warehouse plus product, product alone, or the product's
 * default batches.
 */
using System.Threading.Tasks;
using LorroTix.Api.Core;
using LorroTix.Api.Interface;
using LorroTix.Enumerations;
using LorroTix.Models;
using LorroTix.Services.Interface;

namespace LorroTix.Services
{
    internal class BatchService : IBatchService
    {
        readonly IGenericRepository _genericRepository;
        readonly ISettingsService _settingsService;
        readonly ApiManager<IBatchEndPoint> batchEndPoint;

        public BatchService(IGenericRepository genericRepository, ISettingsService settingsService)
        {
            _genericRepository = genericRepository;
            _settingsService = settingsService;
            batchEndPoint = new ApiManager<IBatchEndPoint>();
        }

        /// <summary>
        /// filter defaults to null and is forwarded unchanged to the endpoint, so a caller that
        /// omits it sends null.
        /// </summary>
        public async Task<ResponseModel<Batch>> GetByProductWarehouse(int WarehouseId, int ProductId, string filter = null)
        {
            var tokenSource = new System.Threading.CancellationTokenSource();
            var taskResponse = batchEndPoint.RemoteRequestAsync<System.Net.Http.HttpResponseMessage>(
            batchEndPoint.api.GetApi().GetByProductWarehouse(_settingsService.ActiveCompanySetting, WarehouseId, ProductId, filter));
            batchEndPoint.runningTasks.Add(taskResponse.Id, tokenSource);
            return await _genericRepository.GetAsyncList<Batch>(taskResponse);
        }

        /// <summary>
        /// Same as the warehouse lookup but without a warehouse, so batches are narrowed by product
        /// and the optional filter only.
        /// </summary>
        public async Task<ResponseModel<Batch>> GetBatchesByProductId(int ProductId, string filter = null)
        {
            var tokenSource = new System.Threading.CancellationTokenSource();
            var taskResponse = batchEndPoint.RemoteRequestAsync<System.Net.Http.HttpResponseMessage>(
            batchEndPoint.api.GetApi().GetBatchesByProductId(_settingsService.ActiveCompanySetting, ProductId, filter));
            batchEndPoint.runningTasks.Add(taskResponse.Id, tokenSource);
            return await _genericRepository.GetAsyncList<Batch>(taskResponse);
        }

        /// <summary>
        /// Takes no filter, unlike the two lookups above, and asks the endpoint for the product's
        /// default batches.
        /// </summary>
        public async Task<ResponseModel<Batch>> GetDefaultAllBatchesByProductId(int ProductId)
        {
            var tokenSource = new System.Threading.CancellationTokenSource();
            var taskResponse = batchEndPoint.RemoteRequestAsync<System.Net.Http.HttpResponseMessage>(
            batchEndPoint.api.GetApi().GetDefaultBatchesByProductId(_settingsService.ActiveCompanySetting, ProductId));
            batchEndPoint.runningTasks.Add(taskResponse.Id, tokenSource);
            return await _genericRepository.GetAsyncList<Batch>(taskResponse);
        }


    }
}
