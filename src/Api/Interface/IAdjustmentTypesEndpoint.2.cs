using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using LorroTix.Models;
using Refit;


namespace LorroTix.Api.Interface
{
    /// <summary>
    /// These routes are scoped by company only; none takes a branchId. Calls return the raw
    /// response, so a non-success status reaches the caller as a response, not an exception.
    /// </summary>
    public interface IAdjustmentTypesEndPoint
    {
        /// <summary>
        /// Arguments bind to the template placeholders by alias name. pageSize fills the size key
        /// and sorting fills ascending, so renaming an alias breaks the query string.
        /// </summary>
        [Get("/api/{company}/AdjustmentTypes?page={page}&size={pageSize}&orderBy={orderBy}&ascending={sorting}&filter={filter}")]
        Task<HttpResponseMessage> GetAdjustmentTypesPaginated([AliasAs("page")] int page, [AliasAs("pageSize")] int pageSize, [AliasAs("orderBy")] string orderBy, [AliasAs("sorting")] bool sorting, [AliasAs("company")] string company, [AliasAs("filter")] string filter, CancellationToken cancellationToken);

        [Post("/api/{company}/AdjustmentTypes")]
        Task<HttpResponseMessage> AddAdjustmentTypes([Body]  AdjustmentTypes request, [AliasAs("company")] string company, CancellationToken cancellationToken);

        /// <summary>
        /// The record id comes from the id argument, not from the body object.
        /// </summary>
        [Put("/api/{company}/AdjustmentTypes/{id}")]
        Task<HttpResponseMessage> EditAdjustmentTypes([Body]  AdjustmentTypes request, [AliasAs("id")] int id, [AliasAs("company")] string company, CancellationToken cancellationToken);

        [Delete("/api/{company}/AdjustmentTypes/{id}")]
        Task<HttpResponseMessage> DeleteAdjustmentType([AliasAs("company")] string company, [AliasAs("id")] int id, CancellationToken cancellationToken);

        [Get("/api/{company}/AdjustmentTypes/{id}")]
        Task<HttpResponseMessage> GetAdjustmentTypeById([AliasAs("company")] string company, [AliasAs("id")] int id, CancellationToken cancellationToken);


        [Get("/api/{company}/AdjustmentTypes")]
        Task<HttpResponseMessage> GetAdjustmentTypes([AliasAs("company")] string company, CancellationToken cancellationToken);
    }

}
