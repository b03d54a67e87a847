/*
 * Bank deposit operations wrapped in ResponseModel<BankDeposit>: a listing with paging, ordering
 * and filter text, add and edit of a model, a parameterless proposed-number request, and deletion
 * by integer id.
 */
using LorroTix.Models;
using System.Threading.Tasks;
namespace LorroTix.Services.Interface
{
    public interface IBankDepositService
    {
        Task<ResponseModel<BankDeposit>> GetAllBankDeposit(int page, int PageSize, string orderBy, bool ascsorting, string filter);
        Task<ResponseModel<BankDeposit>> AddBankDeposit(BankDeposit model);
        Task<ResponseModel<BankDeposit>> EditBankDeposit(BankDeposit model);
        Task<ResponseModel<BankDeposit>> GetProposedNumber();
        Task<ResponseModel<BankDeposit>> DeleteBankDeposits(int Id);
    }
}
