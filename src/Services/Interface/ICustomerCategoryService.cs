/*
 * Customer category operations: paged listing, add, edit, lookup, delete, a Pull and a category
 * delete over FilterModel, and a synchronous Save that returns nothing.
 */
using LorroTix.Models;
using System.Threading.Tasks;
namespace LorroTix.Services.Interface
{
    public interface ICustomerCategoryService
    {
        Task<ResponseModel<CustomerCategory>> GetAllCustomerCategory(int page, int PageSize, string orderBy, bool ascsorting, string filter);
        Task<ResponseModel<CustomerCategory>> AddCustomerCategory(CustomerCategory model);
        Task<ResponseModel<CustomerCategory>> EditCustomerCategory(CustomerCategory model);
        /// <summary>
        /// This parameterless overload and the API variant return ContactCategory items, while the
        /// int overload returns CustomerCategory, so the two overloads differ in result type.
        /// </summary>
        Task<ResponseModel<ContactCategory>> GetCustomerCategory();
        Task<ResponseModel<CustomerCategory>> DeleteCustomerCategory(int id);
        Task<ResponseModel<CustomerCategory>> GetCustomerCategory(int id);
        Task<ResponseModel<ContactCategory>> GetCustomerCategoryAPI(FilterModel filter);
        Task Pull(FilterModel model);
        Task DeleteCategories(FilterModel model);
        void Save(CustomerCategory model);
    }
}
