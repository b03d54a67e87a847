/*
 * Reads and adds brands for the active company through the remote API. Each method builds its
 * endpoint call with the company from settings and the token of a new cancellation token source,
 * then starts it through this instance's ApiManager. It records that source in runningTasks under
 * the task's Id and awaits the generic repository, which turns the HTTP response into a
 * ResponseModel. It uses a paginated reader for the paged list, a list reader for all brands and a
 * post reader for adding.
 */
using System;
using System.Threading.Tasks;
using LorroTix.Api.Core;
using LorroTix.Api.Interface;
using LorroTix.Enumerations;
using LorroTix.Models;
using LorroTix.Services.Interface;
using Newtonsoft.Json;

namespace LorroTix.Services
{
    public class BrandService: IBrandService
    {
        readonly IGenericRepository _genericRepository;
        readonly ISettingsService _settingsService;
        readonly ApiManager<IBrandEndPoint> BrandEndPoint;

        public BrandService(IGenericRepository genericRepository, ISettingsService settingsService)
        {
            _genericRepository = genericRepository;
            _settingsService = settingsService;
            BrandEndPoint = new ApiManager<IBrandEndPoint>();
        }

        /// <summary>
        /// PageSize, orderBy, ascsorting and filter are forwarded unchanged; no defaults or range
        /// checks are applied here.
        /// </summary>
        public async Task<ResponseModel<Brand>> GetAllBrandPaginated(int page, int PageSize, string orderBy, bool ascsorting, string filter)
        {
            var tokenSource = new System.Threading.CancellationTokenSource();
            // The token handed to the endpoint comes from the same source that is stored in
            // runningTasks on the next line.
            var taskResponse = BrandEndPoint.RemoteRequestAsync<System.Net.Http.HttpResponseMessage>(
            BrandEndPoint.api.GetApi().GetAllPaginatedBrands(page, PageSize, orderBy, ascsorting, _settingsService.ActiveCompanySetting, filter, tokenSource.Token));
            BrandEndPoint.runningTasks.Add(taskResponse.Id, tokenSource);
            return await _genericRepository.GetAsyncPaginatedList<Brand>(taskResponse);
        }

        public async Task<ResponseModel<Brand>> GetAllBrands()
        {
            var tokenSource = new System.Threading.CancellationTokenSource();
            var taskResponse = BrandEndPoint.RemoteRequestAsync<System.Net.Http.HttpResponseMessage>(
            BrandEndPoint.api.GetApi().GetAllBrands(_settingsService.ActiveCompanySetting, tokenSource.Token));
            BrandEndPoint.runningTasks.Add(taskResponse.Id, tokenSource);
            return await _genericRepository.GetAsyncList<Brand>(taskResponse);
        }

        public async Task<ResponseModel<Brand>> AddNewBrand(Brand model)
        {
            var tokenSource = new System.Threading.CancellationTokenSource();
            var taskResponse = BrandEndPoint.RemoteRequestAsync<System.Net.Http.HttpResponseMessage>(
            BrandEndPoint.api.GetApi().AddNewBrand(model, _settingsService.ActiveCompanySetting, tokenSource.Token));
            BrandEndPoint.runningTasks.Add(taskResponse.Id, tokenSource);
            var modelString = JsonConvert.SerializeObject(model);

            // The returned model is whatever the post reader builds from the HTTP response, not
            // the model passed in.
            return await _genericRepository.PostAsync<Brand>(taskResponse);
        }
    }
}
