/*
 * Declares vendor category maintenance: paged listing, add, edit, delete and lookup by id, plus
 * FilterModel-driven Pull and DeleteCategories operations and a synchronous Save.
 */
using System.Threading.Tasks;
using LorroTix.Models;

namespace LorroTix.Services.Interface
{
    public interface IVendorCategoryService
    {
        Task<ResponseModel<VendorCategory>> GetAllVendorCategory(int page, int PageSize, string orderBy, bool ascsorting, string filter);
        Task<ResponseModel<VendorCategory>> AddVendorCategory(VendorCategory model);
        Task<ResponseModel<VendorCategory>> EditVendorCategory(VendorCategory model);
        /// <summary>
        /// The parameterless lookup and the FilterModel lookup return ContactCategory payloads
        /// rather than VendorCategory.
        /// </summary>
        Task<ResponseModel<ContactCategory>> GetVendorCategory();
        Task<ResponseModel<VendorCategory>> DeleteVendorCategory(int id);
        Task<ResponseModel<VendorCategory>> GetVendorCategory(int id);
        Task<ResponseModel<ContactCategory>> GetVendorCategoryAPI(FilterModel filter);

        Task Pull(FilterModel model);
        Task DeleteCategories(FilterModel model);

        void Save(VendorCategory model);
    }
}
