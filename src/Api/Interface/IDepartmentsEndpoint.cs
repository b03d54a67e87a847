/*
 * Declares Refit routes for departments keyed by company only: a paged list, a full list, a single
 * fetch, create, update and delete. All of them return the raw HttpResponseMessage, so the caller
 * handles the status and deserialization.
 */
using Refit;
using Newtonsoft.Json;
using LorroTix.Models;
using System.Threading;
using System.Net.Http;
using System.Threading.Tasks;

namespace LorroTix.Api.Interface
{
    public interface IDepartmentsEndPoint
    {
        /// <summary>
        /// sorting supplies the ascending value. The paged and plain GETs share the /Departments
        /// path, so only the query string tells them apart.
        /// </summary>
        [Get("/api/{company}/Departments?page={page}&size={pageSize}&orderBy={orderBy}&ascending={sorting}&filter={filter}")]
        Task<HttpResponseMessage> GetDepartmentsPaginated(int page, int pageSize,
                                                 string orderBy, bool sorting, string company, string filter, CancellationToken cancellationToken);

        [Get("/api/{company}/Departments")]
        Task<HttpResponseMessage> GetDepartments(string company, CancellationToken cancellationToken);

        [Get("/api/{company}/Departments/{id}")]
        Task<HttpResponseMessage> GetDepartment(string company, int id, CancellationToken cancellationToken);

        /// <summary>
        /// The Department is sent as the request body, and no branch is passed.
        /// </summary>
        [Post("/api/{company}/Departments")]
        Task<HttpResponseMessage> AddDepartment([Body] Department request, string company, CancellationToken cancellationToken);

        /// <summary>
        /// id fills the path segment while the Department travels as the body.
        /// </summary>
        [Put("/api/{company}/Departments/{id}")]
        Task<HttpResponseMessage> EditDepartment([Body] Department request, int id, string company, CancellationToken cancellationToken);

        [Delete("/api/{company}/Departments/{id}")]
        Task<HttpResponseMessage> DeleteDepartments(string company, int id, CancellationToken cancellationToken);
    }
}
