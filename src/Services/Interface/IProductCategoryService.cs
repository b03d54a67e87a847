/*
 * Declares product category calls that each return ResponseModel<ProductCategory>. There are two
 * list calls: one paged with five arguments, and one with none.
 */
using LorroTix.Models;
using System.Threading.Tasks;

namespace LorroTix.Services.Interface
{
    public interface IProductCategoryService
    {
        Task<ResponseModel<ProductCategory>> GetAllProductCategory(int page, int PageSize, string orderBy, bool ascsorting, string filter);
        /// <summary>
        /// Takes no paging, ordering or filter arguments, unlike GetAllProductCategory above.
        /// </summary>
        Task<ResponseModel<ProductCategory>> GetProductCategories();
        Task<ResponseModel<ProductCategory>> AddProductCategory(ProductCategory model);
        Task<ResponseModel<ProductCategory>> EditProductCategory(ProductCategory model);
        /// <summary>
        /// Delete and fetch both take an int id, unlike the add and edit calls, which take a model.
        /// </summary>
        Task<ResponseModel<ProductCategory>> DeleteProductCategory(int id);
        Task<ResponseModel<ProductCategory>> GetProductCategory(int id);
    }
}
