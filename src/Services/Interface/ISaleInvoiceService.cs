/*
 * Declares the asynchronous sale invoice operations: listing, numbering, lookup, add, edit,
 * delete, approval paths, status marks and conversion to a return. Every approve and revise member
 * takes the optional flags allowOutOfStock and allowCreditLimit, and both default to false.
 */
using System.Threading.Tasks;
using LorroTix.Models;


namespace LorroTix.Services.Interface
{
    public interface ISaleInvoiceService
    {
        Task<ResponseModel<SaleInvoice>> GetAllSaleInvoice(int page, int PageSize, string orderBy, bool ascsorting, string filter);
        Task<ResponseModel<SaleInvoice>> DeleteSaleInvoices(int Id);
        Task<ResponseModel<SaleInvoice>> GetProposedNumber();
        Task<ResponseModel<string>> GetSeries();
        Task<ResponseModel<SaleInvoice>> GetSaleInvoiceById(SaleInvoice model);
        Task<ResponseModel<SaleInvoice>> AddSaleInvoice(SaleInvoice model);
        Task<ResponseModel<SaleInvoice>> EditSaleInvoice(SaleInvoice model);
        /// <summary>
        /// Both flags are independent booleans, so a caller can relax stock and credit limits
        /// separately.
        /// </summary>
        Task<ResponseModel<SaleInvoice>> AddAndApproveSaleInvoice(SaleInvoice model, bool allowOutOfStock = false, bool allowCreditLimit = false);
        Task<ResponseModel<SaleInvoice>> UpdateAndApproveSaleInvoice(SaleInvoice model, bool allowOutOfStock = false, bool allowCreditLimit = false);
        Task<ResponseModel<SaleInvoice>> ReviseSaleInvoice(SaleInvoice model, bool allowOutOfStock = false, bool allowCreditLimit = false);
        Task<ResponseModel<object>> MarkAsPendingSaleInvoice(int Id);
        /// <summary>
        /// Unlike the pending and void marks, which return ResponseModel&lt;object&gt;, approval
        /// and sent return the SaleInvoice itself.
        /// </summary>
        Task<ResponseModel<SaleInvoice>> MarkAsApprovedSaleInvoice(int Id, bool allowOutOfStock = false, bool allowCreditLimit = false);
        Task<ResponseModel<SaleInvoice>> MarkAsSentSaleInvoice(int Id);
        Task<ResponseModel<object>> MarkAsVoidSaleInvoice(int Id);
        /// <summary>
        /// Converts an invoice by id into a SaleReturn, linking this interface to
        /// ISaleReturnService's type.
        /// </summary>
        Task<ResponseModel<SaleReturn>> CreateSalesReturnFromInvoice(int Id);
    }
}
