/*
 * Declares a Refit client for company-level adjustment types. It offers a paged listing, a full
 * listing, lookup by id, and create, update and delete calls, and each call is scoped by the
 * company route value and returns the raw response.
 */
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Refit;

namespace LorroTix.Api.Interface
{
    [Headers("Content-Type: application/json")]
    public interface IAdjustmentTypesEndPoint
    {
        /// <summary>
        /// Refit fills each brace in the route and query from the parameter with the same name, so
        /// the sorting argument becomes the ascending flag.
        /// </summary>
        [Get("/api/{company}/AdjustmentTypes?page={page}&size={pageSize}&orderBy={orderBy}&ascending={sorting}&filter={filter}")]
        Task<HttpResponseMessage> GetAdjustmentTypesPaginated(int page, int pageSize, string orderBy, bool sorting, string company, string filter, CancellationToken cancellationToken = default);

        [Post("/api/{company}/AdjustmentTypes")]
        Task<HttpResponseMessage> AddAdjustmentTypes([Body] Models.AdjustmentTypes request, string company, CancellationToken cancellationToken = default);

        /// <summary>
        /// Route values bind by name, so id and company may come in any order after the body.
        /// </summary>
        [Put("/api/{company}/AdjustmentTypes/{id}")]
        Task<HttpResponseMessage> EditAdjustmentTypes([Body] Models.AdjustmentTypes request, int id, string company, CancellationToken cancellationToken = default);

        [Delete("/api/{company}/AdjustmentTypes/{id}")]
        Task<HttpResponseMessage> DeleteAdjustmentType(string company, int id, CancellationToken cancellationToken = default);

        [Get("/api/{company}/AdjustmentTypes/{id}")]
        Task<HttpResponseMessage> GetAdjustmentTypeById(string company, int id, CancellationToken cancellationToken = default);

        [Get("/api/{company}/AdjustmentTypes")]
        Task<HttpResponseMessage> GetAdjustmentTypes(string company, CancellationToken cancellationToken = default);
    }
}
