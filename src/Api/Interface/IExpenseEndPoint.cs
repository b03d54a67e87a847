/*
 * Declares the Refit contract for branch-scoped expenses: paging, single fetch, create, edit,
 * delete, and proposed-number and series lookups. A save-and-approve group moves a record between
 * pending, approved and void. Every route carries both company and branchId, so callers need the
 * current branch before any call. Refit fills the placeholders from AliasAs parameters, serializes
 * [Body] arguments and returns the raw HttpResponseMessage for the caller to check and
 * deserialize.
 */
using Refit;
using LorroTix.Models;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace LorroTix.Api.Interface
{
    public interface IExpenseEndPoint
    {
        /// <summary>
        /// sorting fills the ascending query key and pageSize fills size; page, orderBy and filter
        /// pass through under their own names.
        /// </summary>
        [Get("/api/{company}/{branchId}/Expenses?page={page}&size={pageSize}&orderBy={orderBy}&ascending={sorting}&filter={filter}")]
        Task<HttpResponseMessage> GetExpensePaginated([AliasAs("page")] int page,
                                                             [AliasAs("pageSize")] int pageSize,
                                                             [AliasAs("orderBy")] string orderBy,
                                                             [AliasAs("sorting")] bool sorting,
                                                             [AliasAs("company")] string company,
                                                             [AliasAs("branchId")] int branchId,
                                                             [AliasAs("filter")] string filter,
                                                             CancellationToken cancellationToken);
        /// <summary>
        /// Sends a POST with no id in the route, and the whole Expense travels in the body.
        /// </summary>
        [Post("/api/{company}/{branchId}/Expenses")]
        Task<HttpResponseMessage> AddExpense([Body] Expense request,
                                                    [AliasAs("company")] string company,
                                                     [AliasAs("branchId")] int branchId,
                                                    CancellationToken cancellationToken);
        /// <summary>
        /// The route id names the record to replace, and the body carries its new values.
        /// </summary>
        [Put("/api/{company}/{branchId}/Expenses/{id}")]
        Task<HttpResponseMessage> EditExpense([Body] Expense request,
                                                     [AliasAs("id")] int id,
                                                    [AliasAs("company")] string company,
                                                    [AliasAs("branchId")] int branchId,
                                                    CancellationToken cancellationToken);
        /// <summary>
        /// Takes only company and branch; nothing about a draft expense is sent, so the result
        /// depends only on what the server holds for that branch.
        /// </summary>
        [Get("/api/{company}/{branchId}/Expenses/GetProposedNumber")]
        Task<HttpResponseMessage> GetProposedNumber([AliasAs("company")] string company,
                                                    [AliasAs("branchId")] int branchId,
                                                    CancellationToken cancellationToken);

        [Get("/api/{company}/{branchId}/Expenses/GetSeries")]
        Task<HttpResponseMessage> GetSeries([AliasAs("company")] string company,
                                                    [AliasAs("branchId")] int branchId,
                                                    CancellationToken cancellationToken);



        /// <summary>
        /// Route order is company, branchId, id, matching the parameter order here. The edit
        /// methods list id before company instead, which is harmless because Refit binds by name,
        /// not position.
        /// </summary>
        [Get("/api/{company}/{branchId}/Expenses/{id}")]
        Task<HttpResponseMessage> GetExpense([AliasAs("company")] string company,
                                              [AliasAs("branchId")] int branchId,
                                              [AliasAs("id")] int id,
                                             CancellationToken cancellationToken);
        [Delete("/api/{company}/{branchId}/Expenses/{id}")]
        Task<HttpResponseMessage> DeleteExpense([AliasAs("company")] string company,
                                                     [AliasAs("branchId")] int branchId,
                                                     [AliasAs("id")] int id,
                                                     CancellationToken cancellationToken);
        #region Save and Approve
        /// <summary>
        /// isAllowNegativeBalance has no AliasAs and no placeholder in the route, so Refit sends it
        /// as a query parameter under its own name beside the Expense body. For example, the call
        /// goes to .../Expenses/SaveAndApprove?isAllowNegativeBalance=False.
        /// </summary>
        [Post("/api/{company}/{branchId}/Expenses/SaveAndApprove")]
        Task<HttpResponseMessage> AddAndApproveExpense([Body] Expense request,
                                                   bool isAllowNegativeBalance,
                                                   [AliasAs("company")] string company,
                                                   [AliasAs("branchId")] int branchId,
                                                    CancellationToken cancellationToken);
        /// <summary>
        /// Combines update and approval in one PUT; the flag again reaches the query string under
        /// its parameter name.
        /// </summary>
        [Put("/api/{company}/{branchId}/Expenses/{id}/UpdateAndApprove")]
        Task<HttpResponseMessage> UpdateAndApproveExpense([Body] Expense request,
                                                           bool isAllowNegativeBalance,
                                                           [AliasAs("id")] int id,
                                                          [AliasAs("company")] string company,
                                                     [AliasAs("branchId")] int branchId,
                                                          CancellationToken cancellationToken);
        /// <summary>
        /// Unlike UpdateAndApprove, the route carries no id, so the record to revise is identified
        /// only through the Expense body.
        /// </summary>
        [Put("/api/{company}/{branchId}/Expenses/Revise")]
        Task<HttpResponseMessage> ReviseExpense([Body] Expense request,
                                                           bool isAllowNegativeBalance,
                                                          [AliasAs("company")] string company,
                                                     [AliasAs("branchId")] int branchId,
                                                          CancellationToken cancellationToken);
        /// <summary>
        /// Sends a PATCH with no body: the route alone selects the expense, and the status change
        /// is named by the path.
        /// </summary>
        [Patch("/api/{company}/{branchId}/Expenses/{id}/MarkAsPending")]
        Task<HttpResponseMessage> MarkAsPendingExpense([AliasAs("company")] string company,
                                                       [AliasAs("branchId")] int branchId,
                                                       [AliasAs("id")] int id,
                                                          CancellationToken cancellationToken);
        /// <summary>
        /// This is the only status PATCH with a flag. isAllowNegativeBalance is unbound in the
        /// route and becomes a query parameter, while the pending and void calls send none.
        /// </summary>
        [Patch("/api/{company}/{branchId}/Expenses/{id}/MarkAsApproved")]
        Task<HttpResponseMessage> MarkAsApprovedExpense([AliasAs("company")] string company,
                                                       [AliasAs("branchId")] int branchId,
                                                       [AliasAs("id")] int id,
                                                       bool isAllowNegativeBalance,
                                                          CancellationToken cancellationToken);
        /// <summary>
        /// Has the same bodiless shape as MarkAsPendingExpense and differs only in the final path
        /// segment.
        /// </summary>
        [Patch("/api/{company}/{branchId}/Expenses/{id}/MarkAsVoid")]
        Task<HttpResponseMessage> MarkAsVoidExpense([AliasAs("company")] string company,
                                                       [AliasAs("branchId")] int branchId,
                                                       [AliasAs("id")] int id,
                                                          CancellationToken cancellationToken);
        #endregion
    }
}
