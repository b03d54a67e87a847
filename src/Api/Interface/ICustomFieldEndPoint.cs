/*
 * Declares Refit routes for custom fields scoped by company alone, with no branch segment. Each
 * call returns the raw HttpResponseMessage, so callers check the status and read the body
 * themselves.
 */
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
        /// sorting supplies the ascending value. For example, page 2, pageSize 20, orderBy Name and
        /// company c1 build
        /// /api/c1/CustomFields?page=2&amp;size=20&amp;orderBy=Name&amp;ascending=…&amp;filter=….
        /// </summary>
        [Get("/api/{company}/CustomFields?page={page}&size={pageSize}&orderBy={orderBy}&ascending={sorting}&filter={filter}")]
        Task<HttpResponseMessage> GetAllCustomFieldsPaginated(int page, int pageSize,
                                                 string orderBy, bool sorting, string company, string filter, CancellationToken cancellationToken);

        [Get("/api/{company}/vendors/CustomFields")]
        Task<HttpResponseMessage> GetAllCustomFields(string company, CancellationToken cancellationToken);

        [Delete("/api/{company}/CustomFields/{id}")]
        Task<HttpResponseMessage> DeleteCustomFieldById(string company, int id, CancellationToken cancellationToken);
    }
}
