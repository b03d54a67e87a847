/*
 * Currency listing with nullable page and page size, unpaged and API variants, and a Pull over a
 * FilterModel that returns no value.
 */
using System.Threading.Tasks;
using LorroTix.Models;
namespace LorroTix.Services.Interface
{
    public interface ICurrencyService
    {
        Task<ResponseModel<Currency>> GetAllCurrencyPaginated(int? page,int? pageSize,string orderBy,bool ascsorting, string filter);
        Task<ResponseModel<Currency>> GetAllCurrency();
        Task<ResponseModel<Currency>> GetAllCurrencyAPI();
        Task Pull(FilterModel model);
    }
}
