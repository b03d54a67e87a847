using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Refit;

namespace LorroTix.Api.Interface
{
    /// <summary>
    /// Tax routes are scoped by company only; no branch is sent.
    /// </summary>
    public interface ITaxesEndPoint
    {
        [Get("/Taxes/paginated")]
        Task<HttpResponseMessage> GetTaxesPaginated(int page, int pageSize, string orderBy, bool sorting, string company, string filter, CancellationToken cancellationToken);
        [Get("/Taxes/outputsales")]
        Task<HttpResponseMessage> GetTaxesOutForPurchase(string company, CancellationToken cancellationToken);

        [Get("/Taxes/inputsales")]
        Task<HttpResponseMessage> GetTaxesInForSale(string company, CancellationToken cancellationToken);


        /// <summary>
        /// In delete, get and edit, id travels as a query value rather than in the route.
        /// </summary>
        [Delete("/Taxes/delete")]
        Task<HttpResponseMessage> DeleteTax(string company, int id, CancellationToken cancellationToken);

        [Get("/Taxes/get")]
        Task<HttpResponseMessage> GetTax(string company, int id, CancellationToken cancellationToken);

        [Post("/Taxes/create")]
        Task<HttpResponseMessage> AddTax(Models.AddTaxModel request, string company, CancellationToken cancellationToken);

        [Put("/Taxes/edit")]
        Task<HttpResponseMessage> EditTax(Models.Tax request, int id, string company, CancellationToken cancellationToken);
    }
}
