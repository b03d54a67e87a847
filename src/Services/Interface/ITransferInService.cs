/*
 * Declares the asynchronous contract for transfer-in documents: paged listing with ordering and a
 * filter string, add, edit, delete, lookup, proposed numbering, series lookup, and approval-state
 * changes. Each method returns a ResponseModel typed to its payload. Two GetTransferOut overloads,
 * one by filter and optional id range and one by id, let transfer-in callers read transfer-out
 * records through this service.
 */
using System.Threading.Tasks;
using LorroTix.Models;

namespace LorroTix.Services.Interface
{
    public interface ITransferInService
    {
        Task<ResponseModel<TransferIn>> GetAllTransferIns(int page, int PageSize, string orderBy, bool ascsorting, string filter);
        Task<ResponseModel<TransferIn>> DeleteTransferIn(int Id);

        Task<ResponseModel<TransferIn>> GetProposedNumber();
        Task<ResponseModel<string>> GetSeries();
        Task<ResponseModel<TransferIn>> EditTransferIn(TransferIn model);
        Task<ResponseModel<TransferIn>> AddTransferIn(TransferIn model);
        Task<ResponseModel<TransferIn>> GetTransferIn(TransferIn model);
        /// <summary>
        /// allowOutOfStock defaults to false, so callers that omit it pass false to the
        /// implementation.
        /// </summary>
        Task<ResponseModel<TransferIn>> AddAndApproveTransferIn(TransferIn model, bool allowOutOfStock = false);
        Task<ResponseModel<TransferIn>> UpdateAndApproveTransferIn(TransferIn model, bool allowOutOfStock = false);
        Task<ResponseModel<TransferIn>> ReviseTransferIn(TransferIn model, bool allowOutOfStock = false);
        Task<ResponseModel<object>> MarkAsPendingTransferIn(int Id);
        Task<ResponseModel<object>> MarkAsVoidTransferIn(int Id);
        Task<ResponseModel<TransferOut>> GetTransferOut(string filter, int? fromId, int? toId);
        Task<ResponseModel<TransferOut>> GetTransferOut(int Id);

        
    }
}
