/*
 * Fetches, pages and deletes custom fields through a remote endpoint, scoped to the active company
 * from settings. Each method follows the same steps: it makes a CancellationTokenSource, passes
 * its token into the endpoint call made at UserInitiated priority, and wraps that call with
 * RemoteRequestAsync. It then records the token source in runningTasks under the wrapped task's Id
 * and awaits the generic repository, which turns the task into a ResponseModel. The repository
 * method chosen sets the response shape: paginated list, plain list or delete result.
 */
using System;
using LorroTix.Api.Interface;
using LorroTix.Services.Interface;
using LorroTix.Api.Core;
using System.Threading.Tasks;
using LorroTix.Models;
using System.Threading;

namespace LorroTix.Services
{
    class CustomFieldService : ICustomFieldService
    {
        private readonly IGenericRepository _genericRepository;
        private readonly ISettingsService _settingsService;
        private readonly ApiManager<ICustomFieldEndPoint> customFieldEndPoint;

        public CustomFieldService(IGenericRepository genericRepository, ISettingsService settingsService)
        {
            _genericRepository = genericRepository;
            _settingsService = settingsService;
            customFieldEndPoint = new ApiManager<ICustomFieldEndPoint>();
        }

        public async Task<ResponseModel<CustomField>> GetAllCustomFieldPaginated(int page, int PageSize, string orderBy, bool ascsorting, string filter)
        {
            var reqid = new CancellationTokenSource();
            var request = customFieldEndPoint.RemoteRequestAsync(customFieldEndPoint.api.GetApi(Fusillade.Priority.UserInitiated).GetAllCustomFieldsPaginated(page, PageSize, orderBy, ascsorting, _settingsService.ActiveCompanySetting, filter, reqid.Token));
            // Keyed by the Id of the task RemoteRequestAsync returned, and added before the await,
            // so the token source is on record while the request is in flight.
            customFieldEndPoint.runningTasks.Add(request.Id, reqid);
            return await _genericRepository.GetAsyncPaginatedList<CustomField>(request);
        }
        public async Task<ResponseModel<CustomField>> GetAllCustomField()
        {
            var reqid = new CancellationTokenSource();
            var request = customFieldEndPoint.RemoteRequestAsync(customFieldEndPoint.api.GetApi(Fusillade.Priority.UserInitiated).GetAllCustomFields(_settingsService.ActiveCompanySetting, reqid.Token));
            customFieldEndPoint.runningTasks.Add(request.Id, reqid);
            return await _genericRepository.GetAsyncList<CustomField>(request);
        }

        public async Task<ResponseModel<CustomField>> DeleteCustomField(int id)
        {
            var reqid = new CancellationTokenSource();
            // The field to delete is identified by id and the active company only; unlike the
            // customer calls, no branch is sent.
            var request = customFieldEndPoint.RemoteRequestAsync(customFieldEndPoint.api.GetApi(Fusillade.Priority.UserInitiated).DeleteCustomFieldById(_settingsService.ActiveCompanySetting, id, reqid.Token));
            customFieldEndPoint.runningTasks.Add(request.Id, reqid);

            return await _genericRepository.DeleteAsync<CustomField>(request);
        }
    }
}
