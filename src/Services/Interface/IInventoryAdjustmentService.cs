/*
 * Declares inventory adjustment calls wrapped in ResponseModel. The payload is InventoryAdjustment
 * except for GetSeries, which returns a string, and the two MarkAs calls, which return object.
 */
using LorroTix.Models;
using System.Threading.Tasks;

namespace LorroTix.Services.Interface
{
    public interface IInventoryAdjustmentService
    {
        Task<ResponseModel<InventoryAdjustment>> GetAllInventoryAdjustment(int page, int PageSize, string orderBy, bool ascsorting, string filter);
        Task<ResponseModel<InventoryAdjustment>> DeleteInventoryAdjustment(int Id);
        /// <summary>
        /// Differs from GetProposedNumber below, whose payload is an InventoryAdjustment rather
        /// than a string.
        /// </summary>
        Task<ResponseModel<string>> GetSeries();
        Task<ResponseModel<InventoryAdjustment>> GetProposedNumber();
        Task<ResponseModel<InventoryAdjustment>> EditInventoryAdjustment(InventoryAdjustment model);
        Task<ResponseModel<InventoryAdjustment>> AddInventoryAdjustment(InventoryAdjustment model);
        Task<ResponseModel<InventoryAdjustment>> GetInventoryAdjustment(int id);
        /// <summary>
        /// When allowOutOfStock is omitted, calls through this interface pass false, because the
        /// default comes from the declared type at the call site.
        /// </summary>
        Task<ResponseModel<InventoryAdjustment>> AddAndApproveInventoryAdjustment(InventoryAdjustment model, bool allowOutOfStock = false);
        Task<ResponseModel<InventoryAdjustment>> UpdateAndApproveInventoryAdjustment(InventoryAdjustment model, bool allowOutOfStock = false);
        /// <summary>
        /// Uses the same optional allowOutOfStock flag, defaulting to false, as the add-and-approve
        /// and update-and-approve calls.
        /// </summary>
        Task<ResponseModel<InventoryAdjustment>> ReviseInventoryAdjustment(InventoryAdjustment model, bool allowOutOfStock = false);
        /// <summary>
        /// This call and the void call below return an untyped object payload, so a caller cannot
        /// read an InventoryAdjustment from their result.
        /// </summary>
        Task<ResponseModel<object>> MarkAsPendingInventoryAdjustment(int Id);
        Task<ResponseModel<object>> MarkAsVoidInventoryAdjustment(int Id);
    }
}
