/*
 * Forwards designation reads and writes to the remote designations API for the active company
 * setting, and turns each HTTP reply into a ResponseModel<Designation> through the shared generic
 * repository. Every method follows the same steps. It creates a fresh cancellation source and
 * starts the request with that source's token through the endpoint manager. It then stores the
 * source in runningTasks under the request's Id and awaits the repository method that reads the
 * reply. Nothing is cached locally, and no state is kept besides the injected collaborators and
 * the endpoint manager.
 */
using System.Net.Http;
using LorroTix.Api.Core;
using LorroTix.Api.Interface;
using LorroTix.Enumerations;
using LorroTix.Models;
using LorroTix.Services.Interface;
using LorroTix.SQLLIteDB;
using System;
using System.Threading.Tasks;
using System.Threading;

namespace LorroTix.Services
{
    public class DesignationsService : IDesignationsService
    {
        private readonly IGenericRepository _genericRepository;

        private readonly ISettingsService _settingsService;

        /// <summary>
        /// Created in the constructor rather than injected, so each service instance works through
        /// its own endpoint manager.
        /// </summary>
        private readonly ApiManager<IDesignationsEndPoint> designationsEndPoint;

        public DesignationsService(IGenericRepository genericRepository, ISettingsService settingsService)
        {
            _genericRepository = genericRepository;

            _settingsService = settingsService;
            
            designationsEndPoint = new ApiManager<IDesignationsEndPoint>();
        }


        /// <summary>
        /// Paginated read. page, PageSize, orderBy, ascsorting and filter go to the server
        /// unchanged, with no local range or null checks. GetAsyncPaginatedList reads the reply as
        /// a page rather than a flat list.
        /// </summary>
        public async Task<ResponseModel<Designation>> GetAllDesignation(int page, int PageSize, string orderBy, bool ascsorting, string filter)
        {
            var cancellationTokenSource = new CancellationTokenSource();
            var httpResponse = designationsEndPoint.RemoteRequestAsync<HttpResponseMessage>(designationsEndPoint.api.GetApi().GetDesignationsPaginated(page, PageSize, orderBy, ascsorting, _settingsService.ActiveCompanySetting, filter, cancellationTokenSource.Token));
            // The source is stored before the await, so the entry exists while the call is in
            // flight. The token passed to the API call comes from this source, so cancelling it is
            // what stops the request.
            designationsEndPoint.runningTasks.Add(httpResponse.Id, cancellationTokenSource);
            return await _genericRepository.GetAsyncPaginatedList<Designation>(httpResponse);
        }

        public async Task<ResponseModel<Designation>> GetDesignations()
        {
            var cancellationTokenSource = new CancellationTokenSource();
            var httpResponse = designationsEndPoint.RemoteRequestAsync<HttpResponseMessage>(designationsEndPoint.api.GetApi().GetDesignations(_settingsService.ActiveCompanySetting, cancellationTokenSource.Token));
            designationsEndPoint.runningTasks.Add(httpResponse.Id, cancellationTokenSource);
            return await _genericRepository.GetAsyncList<Designation>(httpResponse);
        }

        /// <summary>
        /// Reads one designation with GetAsync, where GetDesignations reads a flat list with
        /// GetAsyncList.
        /// </summary>
        public async Task<ResponseModel<Designation>> GetDesignation(int id)
        {
            var cancellationTokenSource = new CancellationTokenSource();
            var httpResponse = designationsEndPoint.RemoteRequestAsync<HttpResponseMessage>(designationsEndPoint.api.GetApi().GetDesignation(_settingsService.ActiveCompanySetting, id, cancellationTokenSource.Token));
            designationsEndPoint.runningTasks.Add(httpResponse.Id, cancellationTokenSource);
            return await _genericRepository.GetAsync<Designation>(httpResponse);
        }

        /// <summary>
        /// ReturnType.Model makes the repository read a single Designation back from the POST
        /// reply.
        /// </summary>
        public async Task<ResponseModel<Designation>> AddDesignation(Designation model)
        {
            var cancellationTokenSource = new CancellationTokenSource();
            var httpResponse = designationsEndPoint.RemoteRequestAsync<HttpResponseMessage>(designationsEndPoint.api.GetApi().AddDesignation(model, _settingsService.ActiveCompanySetting, cancellationTokenSource.Token));
            designationsEndPoint.runningTasks.Add(httpResponse.Id, cancellationTokenSource);
            return await _genericRepository.PostAsync<Designation>(httpResponse, ReturnType.Model);
        }

        /// <summary>
        /// model.Id is sent separately from the body as the identifier of the record to edit, so
        /// the model must already carry an existing Id. A null model throws before any request
        /// starts.
        /// </summary>
        public async Task<ResponseModel<Designation>> EditDesignation(Designation model)
        {
            var cancellationTokenSource = new CancellationTokenSource();
            var httpResponse = designationsEndPoint.RemoteRequestAsync<HttpResponseMessage>(designationsEndPoint.api.GetApi().EditDesignation(model,model.Id, _settingsService.ActiveCompanySetting, cancellationTokenSource.Token));
            designationsEndPoint.runningTasks.Add(httpResponse.Id, cancellationTokenSource);
            return await _genericRepository.PutAsync<Designation>(httpResponse, ReturnType.Model);
        }

        /// <summary>
        /// Only the Id and company are sent. The reply is read by DeleteAsync into the same
        /// ResponseModel shape as the other calls.
        /// </summary>
        public async Task<ResponseModel<Designation>> DeleteDesignations(int Id)
        {
            var cancellationTokenSource = new CancellationTokenSource();
            var httpResponse = designationsEndPoint.RemoteRequestAsync<HttpResponseMessage>(designationsEndPoint.api.GetApi().DeleteDesignations(_settingsService.ActiveCompanySetting, Id, cancellationTokenSource.Token));
            designationsEndPoint.runningTasks.Add(httpResponse.Id, cancellationTokenSource);
            return await _genericRepository.DeleteAsync<Designation>(httpResponse);
        }
    }
}
