/*
 * Declares the asynchronous contract for transfer-out documents, mirroring the transfer-in
 * service: paged listing, add, edit, delete, lookup, proposed numbering, series lookup and
 * approval-state changes, each wrapped in a ResponseModel.
 */
using System.Threading.Tasks;
using LorroTix.Models;

namespace LorroTix.Services.Interface
{
    public interface ITransferOutService
    {
        Task<ResponseModel<TransferOut>> GetAllTransferOuts(int page, int PageSize, string orderBy, bool ascsorting, string filter);
        Task<ResponseModel<TransferOut>> DeleteTransferOut(int Id);

        Task<ResponseModel<TransferOut>> GetProposedNumber();
        Task<ResponseModel<string>> GetSeries();
        Task<ResponseModel<TransferOut>> EditTransferOut(TransferOut model);
        Task<ResponseModel<TransferOut>> AddTransferOut(TransferOut model);
        Task<ResponseModel<TransferOut>> GetTransferOut(TransferOut model);
        /// <summary>
        /// The approve-on-add, approve-on-update and revise calls take an optional allowOutOfStock
        /// flag that defaults to false when omitted.
        /// </summary>
        Task<ResponseModel<TransferOut>> AddAndApproveTransferOut(TransferOut model, bool allowOutOfStock = false);
        Task<ResponseModel<TransferOut>> UpdateAndApproveTransferOut(TransferOut model, bool allowOutOfStock = false);
        Task<ResponseModel<TransferOut>> ReviseTransferOut(TransferOut model, bool allowOutOfStock = false);
        /// <summary>
        /// Status changes take only the record id and return an untyped object payload.
        /// </summary>
        Task<ResponseModel<object>> MarkAsPendingTransferOut(int Id);

        Task<ResponseModel<object>> MarkAsVoidTransferOut(int Id);
    }
}
