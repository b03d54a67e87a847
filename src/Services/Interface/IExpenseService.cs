/*
 * Declares expense calls whose results are all wrapped in ResponseModel. Most carry an Expense
 * payload; GetSeries carries a string, and MarkAsPendingExpense and MarkAsVoidExpense carry an
 * untyped object.
 */
using LorroTix.Models;
using System.Threading.Tasks;

namespace LorroTix.Services.Interface
{
    public interface IExpenseService
    {
        Task<ResponseModel<Expense>> GetAllExpense(int page, int PageSize, string orderBy, bool ascsorting, string filter);
        Task<ResponseModel<Expense>> AddExpense(Expense model);
        Task<ResponseModel<Expense>> EditExpense(Expense model);
        /// <summary>
        /// The payload is typed Expense, not a number or string.
        /// </summary>
        Task<ResponseModel<Expense>> GetProposedNumber();
        Task<ResponseModel<string>> GetSeries();
        Task<ResponseModel<Expense>> GetExpense(int id);
        Task<ResponseModel<Expense>> DeleteExpense(int id);
        /// <summary>
        /// An optional parameter's default is bound at the call site from the declared type. Calls
        /// made through this interface that omit isAllowNegativeBalance therefore pass false,
        /// whatever default an implementation declares.
        /// </summary>
        Task<ResponseModel<Expense>> AddAndApproveExpense(Expense model, bool isAllowNegativeBalance = false);
        Task<ResponseModel<Expense>> UpdateAndApproveExpense(Expense model, bool isAllowNegativeBalance = false);
        Task<ResponseModel<Expense>> ReviseExpense(Expense model, bool isAllowNegativeBalance = false);
        Task<ResponseModel<object>> MarkAsPendingExpense(int Id);
        /// <summary>
        /// Returns a typed Expense payload, while the pending and void status calls below return
        /// object.
        /// </summary>
        Task<ResponseModel<Expense>> MarkAsApprovedExpense(int Id, bool isAllowNegativeBalance = false);
        Task<ResponseModel<object>> MarkAsVoidExpense(int Id);
    }
}
