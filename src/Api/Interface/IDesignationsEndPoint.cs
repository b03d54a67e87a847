/*
 * Declares Refit routes for designations keyed by company only, matching the department set: paged
 * list, full list, single fetch, create, update and delete. Each returns the raw
 * HttpResponseMessage.
 */
using Refit;
using Newtonsoft.Json;
using LorroTix.Models;
using System.Threading;
using System.Net.Http;
using System.Threading.Tasks;

namespace LorroTix.Api.Interface
{
    public interface IDesignationsEndPoint
    {
        /// <summary>
        /// Refit fills each query name from the parameter of the same name, and sorting feeds
        /// ascending. For example, page 1 and pageSize 10 yield
        /// …/Designations?page=1&amp;size=10&amp;orderBy=…
        /// </summary>
        [Get("/api/{company}/Designations?page={page}&size={pageSize}&orderBy={orderBy}&ascending={sorting}&filter={filter}")]
        Task<HttpResponseMessage> GetDesignationsPaginated(int page, int pageSize,
                                                 string orderBy, bool sorting, string company, string filter, CancellationToken cancellationToken);

        [Get("/api/{company}/Designations")]
        Task<HttpResponseMessage> GetDesignations(string company, CancellationToken cancellationToken);

        [Get("/api/{company}/Designations/{id}")]
        Task<HttpResponseMessage> GetDesignation(string company, int id, CancellationToken cancellationToken);

        /// <summary>
        /// The Designation is sent as the request body, and company is the only other value.
        /// </summary>
        [Post("/api/{company}/Designations")]
        Task<HttpResponseMessage> AddDesignation([Body] Designation request, string company, CancellationToken cancellationToken);

        /// <summary>
        /// The int id fills the path segment and the Designation goes in the body.
        /// </summary>
        [Put("/api/{company}/Designations/{id}")]
        Task<HttpResponseMessage> EditDesignation([Body] Designation request, int id, string company, CancellationToken cancellationToken);

        [Delete("/api/{company}/Designations/{id}")]
        Task<HttpResponseMessage> DeleteDesignations(string company, int id, CancellationToken cancellationToken);
    }
}
