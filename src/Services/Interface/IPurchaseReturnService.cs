/*
 * Declares the asynchronous purchase return operations: paged listing, numbering, lookup, add,
 * edit, delete, approval paths and status marks. Each member returns a Task of a ResponseModel.
 * Unlike purchase receipts, every path that approves or revises takes an optional allowOutOfStock
 * flag.
 */
using System;
using System.Threading.Tasks;
using LorroTix.Models;

namespace LorroTix.Services.Interface
{
    public interface IPurchaseReturnService
    {
        Task<ResponseModel<PurchaseReturn>> GetAllPurchaseReturn(int page, int PageSize, string orderBy, bool ascsorting, string filter);
        Task<ResponseModel<PurchaseReturn>> DeletePurchaseReturns(int Id);
        Task<ResponseModel<PurchaseReturn>> GetProposedNumber();
        Task<ResponseModel<string>> GetSeries();
        Task<ResponseModel<PurchaseReturn>> GetPurchaseReturnById(PurchaseReturn model);
        Task<ResponseModel<PurchaseReturn>> AddPurchaseReturn(PurchaseReturn model);
        Task<ResponseModel<PurchaseReturn>> EditPurchaseReturn(PurchaseReturn model);
        /// <summary>
        /// allowOutOfStock defaults to false here and on the other approve and revise members, so
        /// callers that omit it get the non-permissive variant.
        /// </summary>
        Task<ResponseModel<PurchaseReturn>> AddAndApprovePurchaseReturn(PurchaseReturn model, bool allowOutOfStock = false);
        Task<ResponseModel<PurchaseReturn>> UpdateAndApprovePurchaseReturn(PurchaseReturn model, bool allowOutOfStock = false);
        Task<ResponseModel<PurchaseReturn>> RevisePurchaseReturn(PurchaseReturn model, bool allowOutOfStock = false);
        Task<ResponseModel<Object>> MarkAsPendingPurchaseReturn(int Id);
        /// <summary>
        /// Unlike MarkAsPendingPurchaseReturn and MarkAsVoidPurchaseReturn, approval by id also
        /// accepts the allowOutOfStock flag.
        /// </summary>
        Task<ResponseModel<Object>> MarkAsApprovedPurchaseReturn(int Id, bool allowOutOfStock = false);
        Task<ResponseModel<Object>> MarkAsVoidPurchaseReturn(int Id);
    }
}
