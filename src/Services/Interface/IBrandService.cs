/*
 * Brand operations wrapped in ResponseModel<Brand>: a paginated, sortable and filterable listing,
 * adding a brand, and an unpaged list.
 */
using LorroTix.Models;
using System.Threading.Tasks;
namespace LorroTix.Services.Interface
{
    public interface IBrandService
    {
        Task<ResponseModel<Brand>> GetAllBrandPaginated(int page, int PageSize, string orderBy, bool ascsorting, string filter);
        Task<ResponseModel<Brand>> AddNewBrand(Brand model);
        Task<ResponseModel<Brand>> GetAllBrands();
    }
}
