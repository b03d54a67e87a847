/*
 * Refit contract for vendor categories, which are addressed by company alone, since no route here
 * has a branchId segment. Besides paginated and full listings and single-record create, edit,
 * delete and lookup, it exposes Updated and Deleted queries keyed by a start time. All calls
 * return the raw HttpResponseMessage, leaving the status check and parsing to the caller.
 */
using LorroTix.Models;
using Refit;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System;

namespace LorroTix.Api.Interface
{
    public interface IVendorCategoryEndPoint {
        [Get("/api/{company}/VendorCategories?page={page}&size={pageSize}&orderBy={orderBy}&ascending={sorting}&filter={filter}")]
        Task<HttpResponseMessage> GetVendorPaginated([AliasAs("page")] int page, [AliasAs("pageSize")] int pageSize, [AliasAs("orderBy")] string orderBy, [AliasAs("sorting")] bool sorting, [AliasAs("company")] string company, [AliasAs("filter")] string filter, CancellationToken cancellationToken);

        [Get("/api/{company}/VendorCategories")]
        Task<HttpResponseMessage> GetAllVendorCategories([AliasAs("company")] string company, CancellationToken cancellationToken);

        /// <summary>
        /// start is a nullable DateTime bound to the query placeholder by its alias. Deleted below
        /// takes the same parameters and differs only in its last path segment.
        /// </summary>
        [Get("/api/{company}/VendorCategories/Updated?start={start}")]
        Task<HttpResponseMessage> Updated([AliasAs("start")] DateTime? start, [AliasAs("company")] string company, CancellationToken cancellationToken);

        [Get("/api/{company}/VendorCategories/Deleted?start={start}")]
        Task<HttpResponseMessage> Deleted([AliasAs("start")] DateTime? start, [AliasAs("company")] string company, CancellationToken cancellationToken);

        [Post("/api/{company}/VendorCategories")]
        Task<HttpResponseMessage> AddVendorCategory([Body] VendorCategory request,[AliasAs("company")] string company, CancellationToken cancellationToken);

        [Put("/api/{company}/VendorCategories/{id}")]
        Task<HttpResponseMessage> EditVendorCategory([Body] VendorCategory request, [AliasAs("id")] int id, [AliasAs("company")] string company, CancellationToken cancellationToken);

        /// <summary>
        /// Delete and the single lookup below carry the id in the path only and send no body.
        /// </summary>
        [Delete("/api/{company}/VendorCategories/{id}")]
        Task<HttpResponseMessage> DeleteVendorCategory([AliasAs("company")] string company, [AliasAs("id")] int id, CancellationToken cancellationToken);

        [Get("/api/{company}/VendorCategories/{id}")]
        Task<HttpResponseMessage> GetVendorCategory([AliasAs("company")] string company, [AliasAs("id")] int id, CancellationToken cancellationToken);
    }
}
