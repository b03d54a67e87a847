/*
 * Sends vendor settlement requests to the remote API: a paged list and a delete by id. Each method
 * builds its call on the settlement endpoint with the active company and branch from the settings
 * service, stores a token source in the endpoint's runningTasks under the request's Id, and awaits
 * the generic repository to turn the reply into a ResponseModel. No local store is used.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Fusillade;
using LorroTix.Api.Core;
using LorroTix.Api.Interface;
using LorroTix.Enumerations;
using LorroTix.Models;
using LorroTix.Services.Interface;

namespace LorroTix.Services
{
    public class VendorSettlementService : IVendorSettlementService
    {
        private readonly IGenericRepository _genericRepository;
        readonly ISettingsService _settingsService;
        readonly ApiManager<IVendorSettlementEndPoint> VendorSettlementEndPoint;
        public VendorSettlementService(IGenericRepository genericRepository, ISettingsService settingsService)
        {
            _genericRepository = genericRepository;
            _settingsService = settingsService;
            VendorSettlementEndPoint = new ApiManager<IVendorSettlementEndPoint>();
        }
        /// <summary>
        /// orderBy and ascsorting set the sort and filter narrows the rows; the reply is read as a
        /// paginated list.
        /// </summary>
        public async Task<ResponseModel<VendorSettlement>> GetAllVendorSettlement(int page, int pageSize, string orderBy, bool ascsorting, string filter)
        {
            var token = new CancellationTokenSource();
            var httpMessage = VendorSettlementEndPoint.RemoteRequestAsync<HttpResponseMessage>(VendorSettlementEndPoint.api.GetApi(Priority.UserInitiated).GetVendorSettlementPaginated(page, pageSize, orderBy, ascsorting, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, filter, default(CancellationToken)));
            VendorSettlementEndPoint.runningTasks.Add(httpMessage.Id, token);
            return await _genericRepository.GetAsyncPaginatedList<VendorSettlement>(httpMessage);
        }
        /// <summary>
        /// Deletes on the server only; id is passed after the company and branch values.
        /// </summary>
        public async Task<ResponseModel<VendorSettlement>> DeleteVendorSettlements(int id)
        {
            var token = new CancellationTokenSource();
            var httpMessage = VendorSettlementEndPoint.RemoteRequestAsync<HttpResponseMessage>(VendorSettlementEndPoint.api.GetApi(Priority.UserInitiated).DeleteVendorSettlement(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting,id, default(CancellationToken)));
            VendorSettlementEndPoint.runningTasks.Add(httpMessage.Id, token);
            return await _genericRepository.DeleteAsync<VendorSettlement>(httpMessage);
        }
    }
}
