/*
 * Customer operations: paged listing, add, edit, numbering and series, default and currency-based
 * lookups, contacts by currency, a date-filtered query, a Pull, a Push and a Pull of deleted
 * customers, and a synchronous Save.
 */
using LorroTix.Models;
using System.Threading.Tasks;
namespace LorroTix.Services.Interface
{
    public interface ICustomerService
    {
        /// <summary>
        /// showOutstanding defaults to false, so the other callers of this listing need not pass
        /// it.
        /// </summary>
        Task<ResponseModel<Customer>> GetAllCustomer(int page, int PageSize, string orderBy, bool ascsorting, string filter, bool showOutstanding = false);
        Task<ResponseModel<Customer>> AddCustomer(Customer model);
        Task<ResponseModel<Customer>> EditCustomer(Customer model);
        Task<ResponseModel<Customer>> GetProposedNumber();
        Task<ResponseModel<string>> GetSeries();
        Task<ResponseModel<Customer>> GetAllDefaultCustomers();
        Task<ResponseModel<Customer>> DeleteCustomers(int Id);
        Task<ResponseModel<Customer>> GetCustomerById(Customer model);
        Task<ResponseModel<Customer>> GetCustomerByDefault(int? currencyId);
        /// <summary>
        /// currencyId is nullable and filter defaults to null, so a call may give just the currency
        /// or null.
        /// </summary>
        Task<ResponseModel<Customer>> GetAllCustomers(int? currencyId,string filter=null);
        /// <summary>
        /// Returns Contact items rather than Customer, though it sits among the customer calls.
        /// </summary>
        Task<ResponseModel<Contact>> GetAllContacts(int? currencyId);
        Task<ResponseModel<Customer>> GetCustomersByDate(FilterModel filter);
        /// <summary>
        /// The Pull and Push calls take a FilterModel and return a bare Task, so callers learn only
        /// of completion or failure.
        /// </summary>
        Task Pull(FilterModel model);
        Task Push(FilterModel model);
        Task PullDeletedCustomers(FilterModel model);
        void Save(Customer model);
    }
}
