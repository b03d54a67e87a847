/*
 * Pages and deletes customer settlements through a remote endpoint, scoped to the active company
 * and branch from settings. Each method creates a CancellationTokenSource and wraps the endpoint
 * call, made at UserInitiated priority, with RemoteRequestAsync. It stores the token source in
 * runningTasks under the wrapped task's Id, then awaits the generic repository for a
 * ResponseModel.
 */
using LorroTix.Api.Core;
using LorroTix.Api.Interface;
using LorroTix.Models;
using LorroTix.Services.Interface;
using System;
using System.Threading.Tasks;
using System.Threading;


namespace LorroTix.Services
{
    public class CustomerSettlementService : ICustomerSettlementService
    {
        private readonly IGenericRepository _genericRepository;
        private readonly ISettingsService _settingsService;
        private readonly ApiManager<ICustomerSettlementEndPoint> CustomerSettlementEndPoint;

        public CustomerSettlementService(IGenericRepository genericRepository, ISettingsService settingsService)
        {
            _genericRepository = genericRepository;
            _settingsService = settingsService;
            CustomerSettlementEndPoint = new ApiManager<ICustomerSettlementEndPoint>();
        }

        public async Task<ResponseModel<CustomerSettlement>> GetAllCustomerSettlement(int page, int pageSize, string orderBy, bool ascsorting, string filter)
        {
            var reqid = new CancellationTokenSource();
            // page, pageSize, orderBy, ascsorting and filter reach the server unchanged, and the
            // result is read as a paginated list.
            var request = CustomerSettlementEndPoint.RemoteRequestAsync(CustomerSettlementEndPoint.api.GetApi(Fusillade.Priority.UserInitiated).GetCustomerSettlementPaginated(page, pageSize, orderBy, ascsorting, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, filter));
            CustomerSettlementEndPoint.runningTasks.Add(request.Id, reqid);
            return await _genericRepository.GetAsyncPaginatedList<CustomerSettlement>(request);
        }
        public async Task<ResponseModel<CustomerSettlement>> DeleteCustomerSettlements(int id)
        {
            var reqid = new CancellationTokenSource();
            // The settlement is identified by id together with the active company and branch; the
            // outcome is read through the repository's delete path.
            var request = CustomerSettlementEndPoint.RemoteRequestAsync(CustomerSettlementEndPoint.api.GetApi(Fusillade.Priority.UserInitiated).DeleteCustomerSettlement(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, id));
            CustomerSettlementEndPoint.runningTasks.Add(request.Id, reqid);
            return await _genericRepository.DeleteAsync<CustomerSettlement>(request);
        }
    }
}
