using Refit;
using Newtonsoft.Json;
using LorroTix.Models;
using System.Threading;
using System.Net.Http;
using System.Threading.Tasks;

namespace LorroTix.Api.Interface
{
    /// <summary>
    /// Definitions of all methods will give rest service client code async method
    /// </summary>
    public interface IDepartmentsEndPoint
    {
        /// <summary>
        /// No branch is passed. The Company header alone tells the server which company's
        /// departments to page through.
        /// </summary>
        [Get("/Department/GetDepartmentsPaginated?Page={page}&PageSize={pageSize}&OrderBy={orderBy}&Sorting={sorting}&Filter={filter}")]
        Task<HttpResponseMessage> GetDepartmentsPaginated(int page, int pageSize,
                                                 string orderBy, bool sorting, [Header("Company")]string company, string filter, CancellationToken cancellationToken);

        [Get("/Department/GetDepartments")]
        Task<HttpResponseMessage> GetDepartments([Header("Company")] string company, CancellationToken cancellationToken);

        [Get("/Department/GetDepartment?id={id}")]
        Task<HttpResponseMessage> GetDepartment([Header("Company")] string company, int id, CancellationToken cancellationToken);

        /// <summary>
        /// The Department is sent as the request body. Only the Company header accompanies it, and
        /// no branch is passed.
        /// </summary>
        [Post("/Department/Define")]
        Task<HttpResponseMessage> AddDepartment(Department request, [Header("Company")] string company, CancellationToken cancellationToken);

        /// <summary>
        /// id goes in the query string and the edited Department in the body, so both must refer to
        /// the same record.
        /// </summary>
        [Post("/Department/Edit?id={id}")]
        Task<HttpResponseMessage> EditDepartment(Department request, int id, [Header("Company")] string company, CancellationToken cancellationToken);

        [Get("/Department/DeleteDepartmentById?id={id}")]
        Task<HttpResponseMessage> DeleteDepartments([Header("Company")] string company, int id, CancellationToken cancellationToken);
    }
}
