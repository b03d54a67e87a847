/*
 * Refit contract for vendors scoped to a company and branch. It covers paginated listing, create,
 * edit, delete, single lookup, number proposal, series lookup and change queries by start time.
 * Several routes share a base path and differ only in their query string, so the method chosen
 * decides which parameters the server sees. Every method hands back the unparsed
 * HttpResponseMessage, leaving status checks and deserialization to the caller.
 */
using LorroTix.Models;
using Refit;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System;

namespace LorroTix.Api.Interface
{
    public interface IVendorEndPoint {
        /// <summary>
        /// Has the same paging shape as the other paginated endpoints plus a showOutstanding flag
        /// in the query. sorting is sent as ascending and pageSize as size.
        /// </summary>
        [Get("/api/{company}/{branchId}/vendors?page={page}&size={pageSize}&orderBy={orderBy}&ascending={sorting}&filter={filter}&showOutstanding={showOutstanding}")]
        Task<HttpResponseMessage> GetVendorPaginated([AliasAs("page")] int page, [AliasAs("pageSize")] int pageSize, [AliasAs("orderBy")] string orderBy, [AliasAs("sorting")] bool sorting, [AliasAs("company")] string company, [AliasAs("branchId")] int branchId, [AliasAs("filter")] string filter, [AliasAs("showOutstanding")] bool showOutstanding, CancellationToken cancellationToken);

        [Post("/api/{company}/{branchId}/vendors")]
        Task<HttpResponseMessage> AddVendor([Body] Vendor request, [AliasAs("company")] string company, [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);

        [Put("/api/{company}/{branchId}/vendors/{id}")]
        Task<HttpResponseMessage> EditVendor([Body] Vendor request, [AliasAs("id")] int id, [AliasAs("company")] string company, [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);

        [Get("/api/{company}/{branchId}/vendors/GetProposedNumber")]
        Task<HttpResponseMessage> GetProposedNumber([AliasAs("company")] string company, [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);

        [Get("/api/{company}/{branchId}/vendors/GetSeries")]
        Task<HttpResponseMessage> GetSeries([AliasAs("company")] string company, [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);

        /// <summary>
        /// Calls /vendors/Default without a query string, whereas GetVendorDefault below calls the
        /// same path with currencyId added.
        /// </summary>
        [Get("/api/{company}/{branchId}/vendors/Default")]
        Task<HttpResponseMessage> GetAllDefaultVendors([AliasAs("company")] string company, [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);

        [Delete("/api/{company}/{branchId}/vendors/{id}")]
        Task<HttpResponseMessage> DeleteVendor([AliasAs("company")] string company, [AliasAs("branchId")] int branchId, [AliasAs("id")] int id, CancellationToken cancellationToken);

        [Get("/api/{company}/{branchId}/vendors/{id}")]
        Task<HttpResponseMessage> GetVendorById([AliasAs("company")] string company, [AliasAs("branchId")] int branchId, [AliasAs("id")] int id, CancellationToken cancellationToken);

        /// <summary>
        /// currencyId is an int? bound to the query placeholder by its AliasAs name.
        /// </summary>
        [Get("/api/{company}/{branchId}/vendors/Default?currencyId={currencyId}")]
        Task<HttpResponseMessage> GetVendorDefault([AliasAs("company")] string company, [AliasAs("branchId")] int branchId, [AliasAs("currencyId")]int? currencyId, CancellationToken cancellationToken);

        /// <summary>
        /// Shares the /vendors base path with GetVendorPaginated but sends only currencyId, with no
        /// paging, sorting or filter parameters.
        /// </summary>
        [Get("/api/{company}/{branchId}/vendors?currencyId={currencyId}")]
        Task<HttpResponseMessage> GetAllVendors([AliasAs("company")] string company, [AliasAs("branchId")] int branchId, [AliasAs("currencyId")]int? currencyId, CancellationToken cancellationToken);

        /// <summary>
        /// Unlike the vendor-category change queries, these carry branchId in the route as well as
        /// company. Deleted below has the same shape and differs only in its last path segment.
        /// </summary>
        [Get("/api/{company}/{branchId}/vendors/Updated?start={start}")]
        Task<HttpResponseMessage> Updated([AliasAs("start")] DateTime? start, [AliasAs("company")] string company, [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);

        [Get("/api/{company}/{branchId}/vendors/Deleted?start={start}")]
        Task<HttpResponseMessage> Deleted([AliasAs("start")] DateTime? start, [AliasAs("company")] string company, [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);
    }
}
