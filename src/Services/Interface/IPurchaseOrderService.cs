/*
 * Declares purchase order calls wrapped in ResponseModel. The payload is PurchaseOrder except for
 * GetSeries (string), the receipt and invoice creation calls, and the four MarkAs status calls
 * (object).
 */
using LorroTix.Models;
using System.Threading.Tasks;

namespace LorroTix.Services.Interface
{
    public interface IPurchaseOrderService
    {
        Task<ResponseModel<PurchaseOrder>> GetAllPurchaseOrder(int page, int PageSize, string orderBy, bool ascsorting, string filter);
        /// <summary>
        /// Fetches by int id, while the add and edit calls take a full PurchaseOrder.
        /// </summary>
        Task<ResponseModel<PurchaseOrder>> GetPurchaseOrder(int id);
        Task<ResponseModel<PurchaseOrder>> GetProposedNumber();
        Task<ResponseModel<string>> GetSeries();
        Task<ResponseModel<PurchaseOrder>> DeletePurchaseOrders(int Id);
        Task<ResponseModel<PurchaseOrder>> AddPurchaseOrder(PurchaseOrder model);
        Task<ResponseModel<PurchaseOrder>> EditPurchaseOrder(PurchaseOrder model);
        /// <summary>
        /// Each create call takes an order id, but they return different payload types:
        /// PurchaseReceipt here and PurchaseInvoice below.
        /// </summary>
        Task<ResponseModel<PurchaseReceipt>> CreatePurchaseReceiptFromOrder(int id);
        Task<ResponseModel<PurchaseInvoice>> CreatePurchaseInvoiceFromOrder(int id);
        /// <summary>
        /// Takes no allowOutOfStock or allowCreditLimit flags, unlike the purchase invoice approve
        /// calls.
        /// </summary>
        Task<ResponseModel<PurchaseOrder>> AddAndApprovePurchaseOrder(PurchaseOrder model);
        Task<ResponseModel<PurchaseOrder>> UpdateAndApprovePurchaseOrder(PurchaseOrder model);
        Task<ResponseModel<PurchaseOrder>> RevisePurchaseOrder(PurchaseOrder model);
        /// <summary>
        /// All four MarkAs calls take an int Id and return an untyped object payload, so a caller
        /// cannot read the updated order from the result.
        /// </summary>
        Task<ResponseModel<object>> MarkAsPendingPurchaseOrder(int Id);
        Task<ResponseModel<object>> MarkAsCancelledPurchaseOrder(int Id);
        Task<ResponseModel<object>> MarkAsApprovedPurchaseOrder(int Id);
        Task<ResponseModel<object>> MarkAsCompletedPurchaseOrder(int Id);
    }
}
