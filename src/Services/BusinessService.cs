/*
 * Fetches every business from the remote API. The endpoint call takes only the token of a new
 * cancellation token source, with no company or branch from settings. The call is started through
 * this instance's ApiManager, the source is recorded in runningTasks under the task's Id, and the
 * generic repository's list reader turns the response into a ResponseModel.
 */
using System.Threading.Tasks;
using LorroTix.Api.Core;
using LorroTix.Api.Interface;
using LorroTix.Enumerations;
using LorroTix.Models;
using LorroTix.Services.Interface;

namespace LorroTix.Services
{
    public class BusinessService: IBusinessService
    {
        readonly IGenericRepository _genericRepository;
        readonly ISettingsService _settingsService;
        readonly ApiManager<IBusinessEndpoint> BusinessEndPoint;

        public BusinessService(IGenericRepository genericRepository, ISettingsService settingsService)
        {
            _genericRepository = genericRepository;
            _settingsService = settingsService;
            BusinessEndPoint = new ApiManager<IBusinessEndpoint>();
        }

        public async Task<ResponseModel<Business>> GetAllBusinesses()
        {
            var tokenSource = new System.Threading.CancellationTokenSource();
            var taskResponse = BusinessEndPoint.RemoteRequestAsync<System.Net.Http.HttpResponseMessage>(
                BusinessEndPoint.api.GetApi().GetAllBusinesses(tokenSource.Token));
            BusinessEndPoint.runningTasks.Add(taskResponse.Id, tokenSource);
            return await _genericRepository.GetAsyncList<Business>(taskResponse);
        }
    }
}
