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
    public interface IDesignationsEndPoint
    {
        /// <summary>
        /// The paging and sorting values go in the URL, while company travels only as a header and
        /// never in the query.
        /// </summary>
        [Get("/Designation/GetDesignationsPaginated?Page={page}&PageSize={pageSize}&OrderBy={orderBy}&Sorting={sorting}&Filter={filter}")]
        Task<HttpResponseMessage> GetDesignationsPaginated(int page, int pageSize,
                                                 string orderBy, bool sorting, [Header("Company")]string company, string filter, CancellationToken cancellationToken);

        [Get("/Designation/GetDesignations")]
        Task<HttpResponseMessage> GetDesignations([Header("Company")] string company, CancellationToken cancellationToken);

        [Get("/Designation/GetDesignation?id={id}")]
        Task<HttpResponseMessage> GetDesignation([Header("Company")] string company, int id, CancellationToken cancellationToken);

        /// <summary>
        /// The Designation is sent as the request body, and the Company header is the only other
        /// value.
        /// </summary>
        [Post("/Designation/Define")]
        Task<HttpResponseMessage> AddDesignation(Designation request, [Header("Company")] string company, CancellationToken cancellationToken);

        /// <summary>
        /// id is taken from the template, not from the Designation body. The two are sent
        /// separately.
        /// </summary>
        [Post("/Designation/Edit?id={id}")]
        Task<HttpResponseMessage> EditDesignation(Designation request, int id, [Header("Company")] string company, CancellationToken cancellationToken);

        [Get("/Designation/DeleteDesignationById?id={id}")]
        Task<HttpResponseMessage> DeleteDesignations([Header("Company")] string company, int id, CancellationToken cancellationToken);
    }
}
