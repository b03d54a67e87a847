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
    public interface ICustomFieldEndPoint
    {
        /// <summary>
        /// Each placeholder is filled from the parameter of the same name. company goes only into
        /// the Company header, and the token only cancels the call and is never sent.
        /// </summary>
        [Get("/CustomField/GetAllPaginated?Page={page}&PageSize={pageSize}&OrderBy={orderBy}&Sorting={sorting}&Filter={filter}")]
        Task<HttpResponseMessage> GetAllCustomFieldsPaginated(int page, int pageSize,
                                                 string orderBy, bool sorting, [Header("Company")]string company, string filter, CancellationToken cancellationToken);

        [Get("/CustomField/GetAllCustomFields")]
        Task<HttpResponseMessage> GetAllCustomFields([Header("Company")]string company, CancellationToken cancellationToken);

        /// <summary>
        /// The id is sent in the query string of a GET request.
        /// </summary>
        [Get("/CustomField/DeleteCustomFieldById?id={id}")]
        Task<HttpResponseMessage> DeleteCustomFieldById([Header("Company")] string company, int id, CancellationToken cancellationToken);
    }
}
