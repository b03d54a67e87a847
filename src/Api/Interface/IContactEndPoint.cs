/*
 * Refit client for contacts scoped by company and branch. It fetches defaults, filtered lists and
 * paginated lists.
 */
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Refit;

namespace LorroTix.Api.Interface
{

    public partial interface IContactEndPoint
    {
        [Get("/api/{company}/{branchId}/Contacts/Default")]
        Task<HttpResponseMessage> GetAllDefaultContacts(string company, int branchId, CancellationToken cancellationToken);
        /// <summary>
        /// isActive and filter go into the query string, with no paging values.
        /// </summary>
        [Get("/api/{company}/{branchId}/Contacts?isActive={isActive}&filter={filter}")]
        Task<HttpResponseMessage> GetAllContactsByFilter(string company, int branchId, bool isActive, string filter, CancellationToken cancellationToken);
        /// <summary>
        /// This route uses the customers segment rather than Contacts, and currencyId is a nullable
        /// query value.
        /// </summary>
        [Get("/api/{company}/{branchId}/customers/Default?currencyId={currencyId}")]
        Task<HttpResponseMessage> GetContactDefault(string company, int branchId, int? currencyId, CancellationToken cancellationToken);
        /// <summary>
        /// Arguments bind by name, so their order here need not match the query; page, categoryId
        /// and isActive are nullable.
        /// </summary>
        [Get("/api/{company}/{branchId}/Contacts?page={page}&size={size}&orderBy={orderBy}&ascending={ascending}&filter={filter}&categoryId={categoryId}&isActive={isActive}")]
        Task<HttpResponseMessage> GetAllContacts(string company, int branchId, int? page, int size, string orderBy, bool ascending, string filter, int? categoryId, bool? isActive, CancellationToken cancellationToken);
    }

}
