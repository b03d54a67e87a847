/*
 * Country listing, cities and time zones fetched by an integer id, and a Pull step over a
 * FilterModel that returns no value.
 */
using System.Threading.Tasks;
using LorroTix.Models;
namespace LorroTix.Services.Interface
{
    public interface ICountryService
    {
        Task<ResponseModel<Country>> GetAllCountry();
        Task<ResponseModel<Country>> GetAllCountryAPi();
        Task<ResponseModel<City>> GetAllCity(int id);
        Task<ResponseModel<Timezone>> GetAllTimeZone(int id);
        Task Pull(FilterModel model);
    }
}
