/*
 * Bank account operations, each awaited and wrapped in ResponseModel<BankAccount>: a listing with
 * page, page size, order column, direction flag and filter text, then add, edit, lookup by model,
 * an unpaged list and two deletes by integer id.
 */
using LorroTix.Models;
using System.Threading.Tasks;
namespace LorroTix.Services.Interface
{
    public interface IBankAccountService
    {
        Task<ResponseModel<BankAccount>> GetAllBankAccount(int page, int PageSize, string orderBy, bool ascsorting, string filter);
        Task<ResponseModel<BankAccount>> DeleteBankAccounts(int Id);
        Task<ResponseModel<BankAccount>> AddBankAccount(BankAccount model);
        Task<ResponseModel<BankAccount>> EditBankAccount(BankAccount model);
        Task<ResponseModel<BankAccount>> DeleteBankAccount(int id);
        /// <summary>
        /// The lookup takes a whole BankAccount rather than an id.
        /// </summary>
        Task<ResponseModel<BankAccount>> GetBankAccountById(BankAccount model);
        Task<ResponseModel<BankAccount>> GetBankAccounts();
    }
}
