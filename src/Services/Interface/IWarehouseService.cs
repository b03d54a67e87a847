/*
 * Declares warehouse maintenance: paged listing, add, edit, delete, lookup by model, several list
 * queries, and MarkAsDefault by id. Unlike the FilterModel-driven Pull of the other services, Pull
 * here takes no arguments, and Save is synchronous.
 */
using System.Threading.Tasks;
using LorroTix.Models;

namespace LorroTix.Services.Interface
{
    public interface IWarehouseService
    {
        Task<ResponseModel<Warehouse>> GetAllWarehouse(int page, int PageSize, string orderBy, bool ascsorting, string filter);
        Task<ResponseModel<Warehouse>> AddWarehouse(Warehouse model);
        Task<ResponseModel<Warehouse>> EditWarehouse(Warehouse model);
        Task<ResponseModel<Warehouse>> DeleteWarehouse(int id);
        Task<ResponseModel<Warehouse>> GetWarehouseById(Warehouse model);
        Task<ResponseModel<Warehouse>> GetWarehousesApi();
        Task<ResponseModel<Warehouse>> GetAllWarehousesApi();
        Task<ResponseModel<Warehouse>> MarkAsDefault(int id);
        Task<ResponseModel<Warehouse>> GetWarehouses();

        Task Pull();
        void Save(Warehouse model);
    }
}
