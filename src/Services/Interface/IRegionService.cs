/*
 * Declares two reads of Regions and a Pull that takes a FilterModel and returns a bare Task.
 */
using System.Threading.Tasks;
using LorroTix.Models;
namespace LorroTix.Services.Interface
{
    public interface IRegionService
    {
        Task<ResponseModel<Models.Regions>> GetAllRegions();
        Task<ResponseModel<Regions>> GetAllRegionsAPI();
        Task Pull(FilterModel model);

    }
}
