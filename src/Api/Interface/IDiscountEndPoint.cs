/*
 * Declares a Refit contract for company-scoped discount requests. Refit turns each attributed
 * method into an HTTP call and fills the route placeholders from the matching AliasAs parameters.
 * It returns the raw HttpResponseMessage, so the caller checks the status and reads the body.
 */
using Refit;
using LorroTix.Models;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace LorroTix.Api.Interface
{
    public interface IDiscountEndPoint
    {
        /// <summary>
        /// Fills page, size, orderBy, ascending and filter from the arguments. sorting maps to the
        /// ascending query key and pageSize to size, so a call with 2, 25, "Name", true sends
        /// page=2&amp;size=25&amp;orderBy=Name&amp;ascending=True.
        /// </summary>
        [Get("/api/{company}/Discounts?page={page}&size={pageSize}&orderBy={orderBy}&ascending={sorting}&filter={filter}")]
        Task<HttpResponseMessage> GetDiscountsPaginated([AliasAs("page")] int page,
                                                             [AliasAs("pageSize")] int pageSize,
                                                             [AliasAs("orderBy")] string orderBy,
                                                             [AliasAs("sorting")] bool sorting,
                                                             [AliasAs("company")] string company,
                                                             [AliasAs("filter")] string filter,
                                                             CancellationToken cancellationToken);
        [Get("/api/{company}/Discounts")]
        Task<HttpResponseMessage> GetDiscounts([AliasAs("company")] string company,
                                                CancellationToken cancellationToken);
        
    }
}
