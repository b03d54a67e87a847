/*
 * Declares the asynchronous sale order operations: listing, lookup by int id, numbering, add,
 * edit, delete, approval paths, status marks, conversions to delivery and invoice, and a PDF
 * request. Unlike deliveries and invoices, none of the approve or revise members take stock or
 * credit flags.
 */
using System.Threading.Tasks;
using LorroTix.Models;

namespace LorroTix.Services.Interface
{
    public interface ISaleOrderService
    {
        Task<ResponseModel<SaleOrder>> GetAllSaleOrder(int page, int PageSize, string orderBy, bool ascsorting, string filter);
        /// <summary>
        /// Looks an order up by int id, while deliveries, invoices and returns take a model
        /// instead.
        /// </summary>
        Task<ResponseModel<SaleOrder>> GetSaleOrder(int id);
        Task<ResponseModel<SaleOrder>> GetProposedNumber();
        Task<ResponseModel<string>> GetSeries();
        Task<ResponseModel<SaleOrder>> DeleteSaleOrders(int Id);
        Task<ResponseModel<SaleOrder>> AddSaleOrder(SaleOrder model);
        Task<ResponseModel<SaleOrder>> EditSaleOrder(SaleOrder model);
        Task<ResponseModel<SaleOrder>> AddAndApproveSaleOrder(SaleOrder model);
        Task<ResponseModel<SaleOrder>> UpdateAndApproveSaleOrder(SaleOrder model);
        Task<ResponseModel<SaleOrder>> ReviseSaleOrder(SaleOrder model);
        Task<ResponseModel<object>> MarkAsPendingSaleOrder(int Id);
        /// <summary>
        /// The status marks run pending, cancelled, approved and completed; all four take an id and
        /// return ResponseModel&lt;object&gt;.
        /// </summary>
        Task<ResponseModel<object>> MarkAsCancelledSaleOrder(int Id);
        Task<ResponseModel<object>> MarkAsApprovedSaleOrder(int Id);
        Task<ResponseModel<object>> MarkAsCompletedSaleOrder(int Id);
        Task<ResponseModel<SaleDelivery>> CreateSalesDeliveryFromOrder(int Id);
        Task<ResponseModel<SaleInvoice>> CreateSalesInvoiceFromOrder(int Id);
        /// <summary>
        /// Takes a full SaleOrder and returns ResponseModel&lt;object&gt;, so the result's shape is
        /// not fixed by this signature.
        /// </summary>
        Task<ResponseModel<object>> GetSaleOrderPdf(SaleOrder model);
    }
}
