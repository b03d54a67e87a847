/*
 * Declares vendor maintenance and lookup: paged listing with an optional showOutstanding flag that
 * defaults to false, add, edit, delete, numbering and series lookup, and queries by id, default
 * status, currency or date. Pull, Push and PullDeletedVendors take a FilterModel, and Save is
 * synchronous.
 */
using System.Threading.Tasks;
using LorroTix.Models;


namespace LorroTix.Services.Interface
{
    public interface IVendorService
    {
        Task<ResponseModel<Vendor>> GetAllVendor(int page, int PageSize, string orderBy, bool ascsorting, string filter,bool showOutstanding =false);
        Task<ResponseModel<Vendor>> AddVendor(Vendor model);
        Task<ResponseModel<Vendor>> EditVendor(Vendor model);
        Task<ResponseModel<Vendor>> GetProposedNumber();
        Task<ResponseModel<string>> GetSeries();
        Task<ResponseModel<Vendor>> GetAllDefaultVendors();
        Task<ResponseModel<Vendor>> DeleteVendors(int Id);
        Task<ResponseModel<Vendor>> GetVendorById(Vendor model);
        Task<ResponseModel<Vendor>> GetVendorByDefault(int? currencyId);
        Task<ResponseModel<Vendor>> GetAllVendors(int? currencyId);
        /// <summary>
        /// Returns Contact payloads rather than Vendor; the signature allows a null currencyId.
        /// </summary>
        Task<ResponseModel<Contact>> GetAllContacts(int? currencyId);
        Task<ResponseModel<Vendor>> GetVendorsByDate(FilterModel filter);

        Task Pull(FilterModel model);
        Task Push(FilterModel model);
        Task PullDeletedVendors(FilterModel model);

        void Save(Vendor model);
    }
}
