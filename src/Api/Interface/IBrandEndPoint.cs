/*
 * Refit client for brands under a company path segment: it creates a brand from a Brand body,
 * lists one page of brands, or lists all of them. Each call returns the raw HttpResponseMessage.
 */
using LorroTix.Models;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Refit;

namespace LorroTix.Api.Interface
{
    public partial interface IBrandEndPoint
    {
        [Post("/api/{company}/Brands")]
        Task<HttpResponseMessage> AddNewBrand([Body] Brand request, string company, CancellationToken cancellationToken);
        /// <summary>
        /// Refit binds arguments to placeholders by parameter name, so pageSize fills the size key
        /// and sorting fills ascending.
        /// </summary>
        [Get("/api/{company}/Brands?page={page}&size={pageSize}&filter={filter}&orderBy={orderBy}&ascending={sorting}")]
        Task<HttpResponseMessage> GetAllPaginatedBrands(int page, int pageSize, string orderBy, bool sorting, string company, string filter, CancellationToken cancellationToken);
        [Get("/api/{company}/Brands")]
        Task<HttpResponseMessage> GetAllBrands(string company, CancellationToken cancellationToken);
    }

}
