/*
 * Declares the asynchronous sale quotation operations: listing, lookup by int id, numbering, add,
 * edit, delete, approval paths, five status marks, and conversions into the three downstream sale
 * documents. None of the approve or revise members take stock or credit flags.
 */
using System.Threading.Tasks;
using LorroTix.Models;

namespace LorroTix.Services.Interface
{
    public interface ISaleQuotationService
    {
        Task<ResponseModel<SaleQuotation>> GetAllSaleQuotation(int page, int PageSize, string orderBy, bool ascsorting, string filter);
        Task<ResponseModel<SaleQuotation>> GetSaleQuotation(int id);
        Task<ResponseModel<SaleQuotation>> GetProposedNumber();
        Task<ResponseModel<string>> GetSeries();
        Task<ResponseModel<SaleQuotation>> DeleteSaleQuotations(int Id);
        Task<ResponseModel<SaleQuotation>> AddSaleQuotation(SaleQuotation model);
        Task<ResponseModel<SaleQuotation>> EditSaleQuotation(SaleQuotation model);
        Task<ResponseModel<SaleQuotation>> AddAndApproveSaleQuotation(SaleQuotation model);
        Task<ResponseModel<SaleQuotation>> UpdateAndApproveSaleQuotation(SaleQuotation model);
        Task<ResponseModel<SaleQuotation>> ReviseSaleQuotation(SaleQuotation model);
        /// <summary>
        /// The status marks run pending, approved, void, declined and accepted, and each returns
        /// ResponseModel&lt;object&gt;.
        /// </summary>
        Task<ResponseModel<object>> MarkAsPendingSaleQuotation(int Id);
        Task<ResponseModel<object>> MarkAsApprovedSaleQuotation(int Id);
        Task<ResponseModel<object>> MarkAsVoidSaleQuotation(int Id);
        Task<ResponseModel<object>> MarkAsDeclinedSaleQuotation(int Id);
        Task<ResponseModel<object>> MarkAsAcceptedSaleQuotation(int Id);
        /// <summary>
        /// A quotation converts by id into a SaleOrder, a SaleInvoice or a SaleDelivery, each
        /// wrapped in its own ResponseModel type.
        /// </summary>
        Task<ResponseModel<SaleOrder>> CreateSalesOrderFromQuotation(int Id);
        Task<ResponseModel<SaleInvoice>> CreateSalesInvoiceFromQuotation(int Id);
        Task<ResponseModel<SaleDelivery>> CreateSalesDeliveryFromQuotation(int Id);
    }
}
