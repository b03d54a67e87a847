using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Refit;

namespace LorroTix.Api.Interface
{
    public interface ICustomFieldEndPoint
    {
        /// <summary>
        /// pageSize fills the size key and sorting fills ascending.
        /// </summary>
        [Get("/api/{company}/CustomFields?page={page}&size={pageSize}&orderBy={orderBy}&ascending={sorting}&filter={filter}")]
        Task<HttpResponseMessage> GetAllCustomFieldsPaginated([AliasAs("page")] int page, [AliasAs("pageSize")] int pageSize, [AliasAs("orderBy")] string orderBy, [AliasAs("sorting")] bool sorting, [AliasAs("company")] string company, [AliasAs("filter")] string filter, CancellationToken cancellationToken);

        /// <summary>
        /// Reads from the vendors/CustomFields route, while the paginated and delete calls use
        /// CustomFields directly.
        /// </summary>
        [Get("/api/{company}/vendors/CustomFields")]
        Task<HttpResponseMessage> GetAllCustomFields([AliasAs("company")] string company, CancellationToken cancellationToken);

        [Delete("/api/{company}/CustomFields/{id}")]
        Task<HttpResponseMessage> DeleteCustomFieldById([AliasAs("company")] string company, [AliasAs("id")] int id, CancellationToken cancellationToken);

    }
}
