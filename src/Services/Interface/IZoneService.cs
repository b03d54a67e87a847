/*
 * Declares two zone list queries and a FilterModel-driven Pull.
 */
using System.Threading.Tasks;
using LorroTix.Models;

namespace LorroTix.Services.Interface
{
    public interface IZoneService
    {
        Task<ResponseModel<Zone>> GetAllZones();
        Task<ResponseModel<Zone>> GetAllZonesAPI();
        Task Pull(FilterModel model);
    }
}
