/*
 * Wraps the product category endpoints of the remote API as async calls, with no local storage.
 * Every method follows the same steps: it creates a cancellation token source, builds the endpoint
 * request scoped by ActiveCompanySetting, stores the token in the manager's runningTasks under the
 * request's Id, and hands the request to the generic repository. The repository method chosen for
 * each call (paginated list, list, post, put or delete) decides how the response is turned into a
 * ResponseModel.
 */
using Fusillade;
using Newtonsoft.Json;
using LorroTix.Api.Core;
using LorroTix.Api.Interface;
using LorroTix.Enumerations;
using LorroTix.Models;
using LorroTix.Services.Interface;
using System.Threading;
using System.Threading.Tasks;

namespace LorroTix.Services
{
    public class ProductCategoryService : IProductCategoryService
    {
        private readonly IGenericRepository _genericRepository;
        private readonly ISettingsService _settingsService;
        private readonly ApiManager<IProductCategoryEndPoint> productCategoryEndPoint;
        public ProductCategoryService(IGenericRepository genericRepository, ISettingsService settingsService)
        {
            _genericRepository = genericRepository;
            _settingsService = settingsService;
            productCategoryEndPoint = new ApiManager<IProductCategoryEndPoint>();
        }
        /// <summary>
        /// Paging, sort column, sort direction and filter text are passed straight to the endpoint;
        /// this call sends no branch.
        /// </summary>
        public async Task<ResponseModel<ProductCategory>> GetAllProductCategory(int page, int pageSize, string orderBy, bool ascsorting, string filter)
        {
            var cancellationTokenSource = new CancellationTokenSource();
            var request = productCategoryEndPoint.RemoteRequestAsync(productCategoryEndPoint.api.GetApi(Priority.UserInitiated).GetProductPaginated(page, pageSize, orderBy, ascsorting, _settingsService.ActiveCompanySetting, filter, cancellationTokenSource.Token));
            // Registering under the request's Id links this pending call to its token; every other
            // method here repeats the step.
            productCategoryEndPoint.runningTasks.Add(request.Id, cancellationTokenSource);

            // Uses the paginated reader, unlike GetProductCategories, which reads the full list.
            return await _genericRepository.GetAsyncPaginatedList<ProductCategory>(request);
        }

        public async Task<ResponseModel<ProductCategory>> AddProductCategory(ProductCategory model)
        {
            var cancellationTokenSource = new CancellationTokenSource();
            var request = productCategoryEndPoint.RemoteRequestAsync(productCategoryEndPoint.api.GetApi(Priority.UserInitiated).AddProductCategory(model, _settingsService.ActiveCompanySetting, cancellationTokenSource.Token));
            productCategoryEndPoint.runningTasks.Add(request.Id, cancellationTokenSource);

            // ReturnType.Model tells the repository to expect a single category back from the
            // post.
            return await _genericRepository.PostAsync<ProductCategory>(request,ReturnType.Model);
        }

        public async Task<ResponseModel<ProductCategory>> EditProductCategory(ProductCategory model)
        {
            var cancellationTokenSource = new CancellationTokenSource();
            // The category's own Id is sent separately beside the model, so model.Id must already
            // hold the target record.
            var request = productCategoryEndPoint.RemoteRequestAsync(productCategoryEndPoint.api.GetApi(Priority.UserInitiated).EditProductCategory(model, model.Id, _settingsService.ActiveCompanySetting, cancellationTokenSource.Token));
            productCategoryEndPoint.runningTasks.Add(request.Id, cancellationTokenSource);

            // Sent as a put, and one updated category is expected back.
            return await _genericRepository.PutAsync<ProductCategory>(request, ReturnType.Model);
        }

        public async Task<ResponseModel<ProductCategory>> GetProductCategories()
        {
            var cancellationTokenSource = new CancellationTokenSource();
            var request = productCategoryEndPoint.RemoteRequestAsync(productCategoryEndPoint.api.GetApi(Priority.UserInitiated).GetProductCategories(_settingsService.ActiveCompanySetting, cancellationTokenSource.Token));
            productCategoryEndPoint.runningTasks.Add(request.Id, cancellationTokenSource);

            return await _genericRepository.GetAsyncList<ProductCategory>(request);
        }
        public async Task<ResponseModel<ProductCategory>> DeleteProductCategory(int id)
        {
            var cancellationTokenSource = new CancellationTokenSource();
            var request = productCategoryEndPoint.RemoteRequestAsync(productCategoryEndPoint.api.GetApi(Priority.UserInitiated).DeleteProductCategory(_settingsService.ActiveCompanySetting, id, cancellationTokenSource.Token));
            productCategoryEndPoint.runningTasks.Add(request.Id, cancellationTokenSource);

            // The delete result comes back through the same ResponseModel wrapper as the other
            // calls.
            return await _genericRepository.DeleteAsync<ProductCategory>(request);
        }

        public async Task<ResponseModel<ProductCategory>> GetProductCategory(int id)
        {
            var cancellationTokenSource = new CancellationTokenSource();
            var request = productCategoryEndPoint.RemoteRequestAsync(productCategoryEndPoint.api.GetApi(Priority.UserInitiated).GetProductCategory(_settingsService.ActiveCompanySetting, id, cancellationTokenSource.Token));
            productCategoryEndPoint.runningTasks.Add(request.Id, cancellationTokenSource);

            // Although a single Id is requested, the response is read through the list reader.
            return await _genericRepository.GetAsyncList<ProductCategory>(request);
        }
    }
}
