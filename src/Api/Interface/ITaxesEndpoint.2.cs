using Refit;
using LorroTix.Models;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace LorroTix.Api.Interface
{
    /// <summary>
    /// Taxes are company-wide: no route in this interface takes a branch.
    /// </summary>
    public interface ITaxesEndPoint
    {
        /// <summary>
        /// The query keys come in a different order here than in the other paginated calls. The
        /// aliases bind by name, so only the key names matter.
        /// </summary>
        [Get("/api/{company}/taxes?page={page}&size={pageSize}&filter={filter}&orderBy={orderBy}&ascending={sorting}")]
        Task<HttpResponseMessage> GetTaxesPaginated([AliasAs("page")] int page, [AliasAs("pageSize")] int pageSize, [AliasAs("orderBy")] string orderBy, [AliasAs("sorting")] bool sorting, [AliasAs("company")] string company, [AliasAs("filter")] string filter, CancellationToken cancellationToken);
        
        [Get("/api/{company}/taxes/Out")]
        Task<HttpResponseMessage> GetTaxesOutForPurchase([AliasAs("company")] string company, CancellationToken cancellationToken);
        [Get("/api/{company}/taxes/In")]
        Task<HttpResponseMessage> GetTaxesInForSale([AliasAs("company")] string company, CancellationToken cancellationToken);
        [Delete("/api/{company}/taxes/{id}")]
        Task<HttpResponseMessage> DeleteTax([AliasAs("company")] string company, [AliasAs("id")] int id, CancellationToken cancellationToken);
        [Get("/api/{company}/taxes/{id}")]
        Task<HttpResponseMessage> GetTax([AliasAs("company")] string company, [AliasAs("id")] int id, CancellationToken cancellationToken);
        /// <summary>
        /// Adding posts an AddTaxModel while editing puts a Tax, so the two bodies can differ in
        /// shape.
        /// </summary>
        [Post("/api/{company}/taxes")]
        Task<HttpResponseMessage> AddTax([Body] AddTaxModel request, [AliasAs("company")] string company, CancellationToken cancellationToken);
        [Put("/api/{company}/taxes/{id}")]
        Task<HttpResponseMessage> EditTax([Body] Tax request, [AliasAs("id")] int id, [AliasAs("company")] string company, CancellationToken cancellationToken);
    }
}
