using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace LorroTix.Api.Interface
{

    public partial interface IContactEndPoint
    {
        Task<HttpResponseMessage> GetAllDefaultContacts(string company, int branchId, CancellationToken cancellationToken);
        Task<HttpResponseMessage> GetAllContactsByFilter(string company, int branchId, bool isActive, string filter, CancellationToken cancellationToken);
        /// <summary>
        /// currencyId is nullable, so a default contact can be requested without naming a currency.
        /// </summary>
        Task<HttpResponseMessage> GetContactDefault(string company, int branchId, int? currencyId, CancellationToken cancellationToken);
        /// <summary>
        /// page, categoryId and isActive accept null. size must always be given.
        /// </summary>
        Task<HttpResponseMessage> GetAllContacts(string company, int branchId, int? page, int size, string orderBy, bool ascending, string filter, int? categoryId, bool? isActive, CancellationToken cancellationToken);
    }

}
