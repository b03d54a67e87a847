using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Refit;

namespace LorroTix.Api.Interface
{
    public interface IContactEndPoint
    {
        [Get("/api/{company}/{branchId}/Contacts/Default")]
        Task<HttpResponseMessage> GetAllDefaultContacts( [AliasAs("company")] string company, [AliasAs("branchId")] int branchId,
            CancellationToken cancellationToken);


        /// <summary>
        /// Shares the Contacts route with GetAllContacts but fills only isActive and filter, with
        /// no paging keys.
        /// </summary>
        [Get("/api/{company}/{branchId}/Contacts?isActive={isActive}&filter={filter}")]
        Task<HttpResponseMessage> GetAllContactsByFilter([AliasAs("company")] string company, [AliasAs("branchId")] int branchId, [AliasAs("isActive")] bool isActive, [AliasAs("filter")] string filter,
            CancellationToken cancellationToken);


        /// <summary>
        /// Goes to the customers route, not Contacts. currencyId is nullable.
        /// </summary>
        [Get("/api/{company}/{branchId}/customers/Default?currencyId={currencyId}")]
        Task<HttpResponseMessage> GetContactDefault([AliasAs("company")] string company, [AliasAs("branchId")] int branchId,
        [AliasAs("currencyId")] int? currencyId,  CancellationToken cancellationToken);

        /// <summary>
        /// Here the query keys match the alias names directly. page, categoryId and isActive are
        /// nullable, while size is required.
        /// </summary>
        [Get("/api/{company}/{branchId}/Contacts?page={page}&size={size}&orderBy={orderBy}&ascending={ascending}&filter={filter}&categoryId={categoryId}&isActive={isActive}")]
        Task<HttpResponseMessage> GetAllContacts([AliasAs("company")] string company, [AliasAs("branchId")] int branchId, [AliasAs("page")] int? page, [AliasAs("size")] int size, [AliasAs("orderBy")] string orderBy, [AliasAs("ascending")] bool ascending, [AliasAs("filter")] string filter, [AliasAs("categoryId")] int? categoryId, [AliasAs("isActive")] bool? isActive, CancellationToken cancellationToken);
    }
}
