using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Refit;
using System.Diagnostics.CodeAnalysis;

namespace LorroTix.Api.Interface
{
    /// <summary>
    /// Scoped by company only; no branchId appears in any route here.
    /// </summary>
    [ExcludeFromCodeCoverage]
    [Headers("Content-Type: application/json")]
    public interface IAdjustmentTypesEndPoint
    {
        /// <summary>
        /// Page, pageSize, orderBy, sorting and filter are not in the route, so Refit sends them as
        /// query-string values.
        /// </summary>
        [Get("/api/{company}/adjustmenttype/paginated")]
        Task<HttpResponseMessage> GetAdjustmentTypesPaginated(int page, int pageSize, string orderBy, bool sorting, string company, string filter, CancellationToken cancellationToken = default);

        [Post("/api/{company}/adjustmenttype")]
        Task<HttpResponseMessage> AddAdjustmentTypes(Models.AdjustmentTypes request, string company, CancellationToken cancellationToken = default);

        /// <summary>
        /// Arguments bind to route values by name, not by position, so signature order need not
        /// match the route.
        /// </summary>
        [Put("/api/{company}/adjustmenttype/{id}")]
        Task<HttpResponseMessage> EditAdjustmentTypes(Models.AdjustmentTypes request, int id, string company, CancellationToken cancellationToken = default);

        [Delete("/api/{company}/adjustmenttype/{id}")]
        Task<HttpResponseMessage> DeleteAdjustmentType(string company, int id, CancellationToken cancellationToken = default);

        [Get("/api/{company}/adjustmenttype/{id}")]
        Task<HttpResponseMessage> GetAdjustmentTypeById(string company, int id, CancellationToken cancellationToken = default);

        [Get("/api/{company}/adjustmenttype")]
        Task<HttpResponseMessage> GetAdjustmentTypes(string company, CancellationToken cancellationToken = default);
    }
}
