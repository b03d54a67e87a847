/*
 * Declares fund transfer list, numbering, add, edit and delete calls. All five return
 * ResponseModel<FundTransfer>.
 */
using LorroTix.Models;
using System.Threading.Tasks;

namespace LorroTix.Services.Interface
{
    public interface IFundTransferService
    {
        Task<ResponseModel<FundTransfer>> GetAllFundTransfer(int page, int PageSize, string orderBy, bool ascsorting, string filter);
        Task<ResponseModel<FundTransfer>> AddFundTransfer(FundTransfer model);
        Task<ResponseModel<FundTransfer>> EditFundTransfer(FundTransfer model);
        /// <summary>
        /// The payload is typed FundTransfer rather than int or string.
        /// </summary>
        Task<ResponseModel<FundTransfer>> GetProposedNumber();
        Task<ResponseModel<FundTransfer>> DeleteFundsTransfer(int Id);

    }
}
