/*
 * Declares account lookups by kind, account creation and editing, deleted-account queries, and two
 * pulls that return no result.
 */
using System.Threading.Tasks;
using LorroTix.Models;

namespace LorroTix.Services.Interface
{
    public interface IAccountService
    {
        Task<ResponseModel<Account>> GetAccountById(int accountId);
        Task<ResponseModel<Account>> GetBankParentAccounts();
        Task<ResponseModel<Account>> GetCashBankAccounts();
        Task<ResponseModel<Account>> GetCashAccounts();
        Task<ResponseModel<Account>> GetBankAccounts();
        Task<ResponseModel<Account>> GetInventoryAccounts();
        Task<ResponseModel<Account>> GetAllExpenseAccounts();
        Task<ResponseModel<Account>> GetAllSalesAccounts();
        Task<ResponseModel<Account>> GetDefaultAccounts(int? currencyId, bool includeHomeCurrency, bool? isActive);
        Task<ResponseModel<Account>> GetAccountsForTaxes();
        Task<ResponseModel<Account>> GetAccountsForAdjustmentTypes();
        Task<ResponseModel<Account>> GetAllTransactionAccounts();
        Task<ResponseModel<Account>> GetExpenseAndSalesAccounts();
        /// <summary>
        /// Deleted accounts come back as DeletedEntity rather than Account, filtered by a
        /// FilterModel.
        /// </summary>
        Task<ResponseModel<DeletedEntity>> GetDeletedAccounts(FilterModel filter);
        /// <summary>
        /// Pull and PullBranchAccounts return a bare Task with no ResponseModel, unlike every other
        /// member here.
        /// </summary>
        Task Pull(FilterModel model);
        Task PullBranchAccounts();
        /// <summary>
        /// AddAccount and EditAccount take the whole Account and return ResponseModel of Account.
        /// </summary>
        Task<ResponseModel<Account>> AddAccount(Account account);
        Task<ResponseModel<Account>> EditAccount(Account account);
    }
}
