/*
 * Declares two area reads, one named for the API, plus a Pull that takes a FilterModel.
 */
using System.Threading.Tasks;
using LorroTix.Models;

namespace LorroTix.Services.Interface
{
    public interface IAreaService
    {
        Task<ResponseModel<Area>> GetAllAreasAPI();
        Task<ResponseModel<Area>> GetAllAreas();
        Task Pull(FilterModel model);
    }
}
