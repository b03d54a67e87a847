/*
 * Declares asynchronous stock movement operations: paged listing, lookup by id, numbering, add,
 * edit and delete. It has no series, approval or status members.
 */
using System.Threading.Tasks;
using LorroTix.Models;

namespace LorroTix.Services.Interface
{
    public interface IStockMovementService
    {
        Task<ResponseModel<StockMovement>> GetAllStockMovement(int page, int PageSize, string orderBy, bool ascsorting, string filter);
        Task<ResponseModel<StockMovement>> GetStockMovement(int id);
        Task<ResponseModel<StockMovement>> GetProposedNumber();
        Task<ResponseModel<StockMovement>> AddStockMovement(StockMovement model);
        Task<ResponseModel<StockMovement>> EditStockMovement(StockMovement model);
        Task<ResponseModel<StockMovement>> DeleteStockMovement(int id);
    }
}
