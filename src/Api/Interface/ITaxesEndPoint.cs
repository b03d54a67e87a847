/*
 * Declares Refit calls for tax records scoped by company alone, with no branch in any route. They
 * cover a paged list, two fixed lookups under taxes/Out and taxes/In, and fetch, add, edit and
 * delete by id. Each call returns the raw HttpResponseMessage.
 */
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Refit;

namespace LorroTix.Api.Interface
{
    public interface ITaxesEndPoint
    {
        /// <summary>
        /// Here filter comes before orderBy in the query, and sorting fills ascending, so true
        /// requests ascending order.
        /// </summary>
        [Get("/api/{company}/taxes?page={page}&size={pageSize}&filter={filter}&orderBy={orderBy}&ascending={sorting}")]
        Task<HttpResponseMessage> GetTaxesPaginated(int page, int pageSize, string orderBy, bool sorting, string company, string filter, CancellationToken cancellationToken);
        [Get("/api/{company}/taxes/Out")]
        Task<HttpResponseMessage> GetTaxesOutForPurchase(string company, CancellationToken cancellationToken);

        [Get("/api/{company}/taxes/In")]
        Task<HttpResponseMessage> GetTaxesInForSale(string company, CancellationToken cancellationToken);


        [Delete("/api/{company}/taxes/{id}")]
        Task<HttpResponseMessage> DeleteTax(string company, int id, CancellationToken cancellationToken);

        [Get("/api/{company}/taxes/{id}")]
        Task<HttpResponseMessage> GetTax(string company, int id, CancellationToken cancellationToken);

        /// <summary>
        /// Creating a tax posts an AddTaxModel, while EditTax puts a Tax model, so the two bodies
        /// are separate types.
        /// </summary>
        [Post("/api/{company}/taxes")]
        Task<HttpResponseMessage> AddTax([Body] Models.AddTaxModel request, string company, CancellationToken cancellationToken);

        [Put("/api/{company}/taxes/{id}")]
        Task<HttpResponseMessage> EditTax([Body] Models.Tax request, int id, string company, CancellationToken cancellationToken);
    }
}
