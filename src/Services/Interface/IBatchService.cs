/*
 * Batch lookups by product, optionally narrowed to a warehouse; every filter parameter defaults to
 * null, so callers may leave it out.
 */
using System.Threading.Tasks;
using LorroTix.Models;

namespace LorroTix.Services.Interface
{
    public interface IBatchService
    {
        Task<ResponseModel<Batch>> GetByProductWarehouse(int WarehouseId, int ProductId, string filter = null);
        Task<ResponseModel<Batch>> GetBatchesByProductId(int ProductId, string filter = null);
        Task<ResponseModel<Batch>> GetDefaultAllBatchesByProductId(int ProductId);
    }
}
