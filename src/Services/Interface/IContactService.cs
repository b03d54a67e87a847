/*
 * Contact queries returning ResponseModel<Contact>: default contacts, a default picked by an
 * optional currency, an activity and text filter, and a paged listing.
 */
using LorroTix.Models;
using System.Threading.Tasks;
namespace LorroTix.Services.Interface
{
    public interface IContactService
    {
        Task<ResponseModel<Contact>> GetAllDefaultContacts();
        Task<ResponseModel<Contact>> GetContactByDefault(int? currencyId);
        Task<ResponseModel<Contact>> GetAllContactsByFilter(bool isActive,string filter);

        /// <summary>
        /// Every parameter has a default: page null, size 10, ordered by "Id" ascending, no filter
        /// or category, and isActive true, so GetAllContacts() with no arguments uses those.
        /// </summary>
        Task<ResponseModel<Contact>> GetAllContacts(int? page=null, int size = 10,string orderBy="Id",bool ascending=true, string filter =null, int? categoryId = null, bool? isActive = true);
    }
}
