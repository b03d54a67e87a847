/*
 * Declares a Refit HTTP client for customer categories under a company route segment: paging,
 * listing, changes since a start time, and create, edit, delete and fetch by id. Refit builds the
 * implementation from the attributes, and each method returns the raw HttpResponseMessage, so
 * callers check the status and read the body themselves.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using LorroTix.Models;
using Refit;

namespace LorroTix.Api.Interface
{
    public interface ICustomerCategoryEndPoint
    {
        /// <summary>
        /// Each AliasAs name fills the matching brace in the route, so pageSize goes out under the
        /// query key size and sorting under ascending; renaming an alias without the template
        /// breaks the request.
        /// </summary>
        [Get("/api/{company}/CustomerCategories?page={page}&size={pageSize}&orderBy={orderBy}&ascending={sorting}&filter={filter}")]
        Task<HttpResponseMessage> GetCustomerPaginated([AliasAs("page")] int page, [AliasAs("pageSize")] int pageSize, [AliasAs("orderBy")] string orderBy, [AliasAs("sorting")] bool sorting, [AliasAs("company")] string company, [AliasAs("filter")] string filter, CancellationToken cancellationToken);

        [Get("/api/{company}/CustomerCategories")]
        Task<HttpResponseMessage> GetAllCustomerCategories([AliasAs("company")] string company, CancellationToken cancellationToken);

        /// <summary>
        /// Updated and Deleted share one route shape and put the nullable start time into the
        /// query.
        /// </summary>
        [Get("/api/{company}/CustomerCategories/Updated?start={start}")]
        Task<HttpResponseMessage> Updated([AliasAs("start")] DateTime? start, [AliasAs("company")] string company, CancellationToken cancellationToken);

        [Get("/api/{company}/CustomerCategories/Deleted?start={start}")]
        Task<HttpResponseMessage> Deleted([AliasAs("start")] DateTime? start, [AliasAs("company")] string company, CancellationToken cancellationToken);

        [Post("/api/{company}/CustomerCategories")]
        Task<HttpResponseMessage> AddCustomerCategory([Body]  CustomerCategory request, [AliasAs("company")] string company, CancellationToken cancellationToken);

        [Put("/api/{company}/CustomerCategories/{id}")]
        Task<HttpResponseMessage> EditCustomerCategory([Body]  CustomerCategory request, [AliasAs("id")] int id, [AliasAs("company")] string company, CancellationToken cancellationToken);

        [Delete("/api/{company}/CustomerCategories/{id}")]
        Task<HttpResponseMessage> DeleteCustomerCategory([AliasAs("company")] string company, [AliasAs("id")] int id, CancellationToken cancellationToken);

        [Get("/api/{company}/CustomerCategories/{id}")]
        Task<HttpResponseMessage> GetCustomerCategory([AliasAs("company")] string company, [AliasAs("id")] int id, CancellationToken cancellationToken);

    }
}
