/*
 * Declares two reads of Territory and a Pull that takes a FilterModel and returns a bare Task.
 */
using System.Threading.Tasks;
using LorroTix.Models;
namespace LorroTix.Services.Interface
{
    public interface ITerritoryService
    {
        Task<ResponseModel<Territory>> GetAllTerritories();
        Task<ResponseModel<Territory>> GetAllTerritoriesAPI();
        Task Pull(FilterModel model);
    }
}
