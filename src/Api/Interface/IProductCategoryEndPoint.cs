/*
 * Declares a Refit client for product categories, scoped by company alone with no branch segment
 * in any route: a filtered, sorted page, the full list, one category by id, and add, edit and
 * delete. Route and query placeholders are filled from the parameters with the same names. Each
 * call hands back the raw HttpResponseMessage for the caller to check.
 */
using Refit;
using LorroTix.Models;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace LorroTix.Api.Interface
{
    public interface IProductCategoryEndPoint
    {
        [Get("/api/{company}/ProductCategories?page={page}&size={pageSize}&orderBy={orderBy}&ascending={sorting}&filter={filter}")]
        Task<HttpResponseMessage> GetProductPaginated(int page, int pageSize, string orderBy, bool sorting, string company, string filter,
            CancellationToken cancellationToken);

        [Get("/api/{company}/ProductCategories")]
        Task<HttpResponseMessage> GetProductCategories(string company, CancellationToken cancellationToken);

        [Get("/api/{company}/ProductCategories/{id}")]
        Task<HttpResponseMessage> GetProductCategory(string company, int id, CancellationToken cancellationToken);

        [Post("/api/{company}/ProductCategories")]
        Task<HttpResponseMessage> AddProductCategory([Body] ProductCategory request, string company, CancellationToken cancellationToken);

        /// <summary>
        /// Refit binds id by name, so its place before company in the signature does not change the
        /// route.
        /// </summary>
        [Put("/api/{company}/ProductCategories/{id}")]
        Task<HttpResponseMessage> EditProductCategory([Body] ProductCategory request, int id, string company, CancellationToken cancellationToken);

        [Delete("/api/{company}/ProductCategories/{id}")]
        Task<HttpResponseMessage> DeleteProductCategory(string company, int id, CancellationToken cancellationToken);
    }
}
