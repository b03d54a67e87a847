/*
 * Declares the asynchronous purchase receipt operations: paged listing with sort and filter,
 * numbering, lookup, add, edit, delete, approval paths and status marks. Every member returns a
 * Task of a ResponseModel. Most results are typed to PurchaseReceipt. GetSeries gives string, the
 * status marks give Object, and the one conversion gives PurchaseInvoice.
 */
using System;
using System.Threading.Tasks;
using LorroTix.Models;

namespace LorroTix.Services.Interface
{
    public interface IPurchaseReceiptService
    {
        Task<ResponseModel<PurchaseReceipt>> GetAllPurchaseReceipt(int page, int PageSize, string orderBy, bool ascsorting, string filter);
        Task<ResponseModel<PurchaseReceipt>> DeletePurchaseReceipts(int Id);
        Task<ResponseModel<PurchaseReceipt>> GetProposedNumber();
        Task<ResponseModel<string>> GetSeries();
        /// <summary>
        /// Takes a whole PurchaseReceipt rather than an int id, so a caller must build a model to
        /// look one up.
        /// </summary>
        Task<ResponseModel<PurchaseReceipt>> GetPurchaseReceiptById(PurchaseReceipt model);
        Task<ResponseModel<PurchaseReceipt>> AddPurchaseReceipt(PurchaseReceipt model);
        Task<ResponseModel<PurchaseReceipt>> EditPurchaseReceipt(PurchaseReceipt model);
        Task<ResponseModel<PurchaseReceipt>> AddAndApprovePurchaseReceipt(PurchaseReceipt model);
        Task<ResponseModel<PurchaseReceipt>> UpdateAndApprovePurchaseReceipt(PurchaseReceipt model);
        Task<ResponseModel<PurchaseReceipt>> RevisePurchaseReceipt(PurchaseReceipt model);
        Task<ResponseModel<Object>> MarkAsPendingPurchaseReceipt(int Id);
        /// <summary>
        /// Takes an int id and yields a PurchaseInvoice, not a receipt.
        /// </summary>
        Task<ResponseModel<PurchaseInvoice>> CreatePurchaseReceiptFormInvoice(int id);
        Task<ResponseModel<Object>> MarkAsApprovedPurchaseReceipt(int Id);
        Task<ResponseModel<Object>> MarkAsVoidPurchaseReceipt(int Id);
    }
}
