/*
 * Declares the asynchronous sale delivery operations: paged listing, numbering, lookup by model,
 * add, edit, delete, approval paths, conversion to an invoice and status marks. The approve and
 * revise members take an optional allowOutOfStock flag that defaults to false. The only status
 * marks declared are pending and void, each returning ResponseModel<object>.
 */
using System.Threading.Tasks;
using LorroTix.Models;

namespace LorroTix.Services.Interface
{
    public interface ISaleDeliveryService
    {
        Task<ResponseModel<SaleDelivery>> GetAllSaleDelivery(int page, int PageSize, string orderBy, bool ascsorting, string filter);
        Task<ResponseModel<SaleDelivery>> DeleteSaleDeliveries(int Id);
        Task<ResponseModel<SaleDelivery>> GetProposedNumber();
        Task<ResponseModel<string>> GetSeries();
        Task<ResponseModel<SaleDelivery>> GetSaleDeliveryById(SaleDelivery model);
        Task<ResponseModel<SaleDelivery>> AddSaleDelivery(SaleDelivery model);
        Task<ResponseModel<SaleDelivery>> EditSaleDelivery(SaleDelivery model);
        Task<ResponseModel<SaleDelivery>> AddAndApproveSaleDelivery(SaleDelivery model, bool allowOutOfStock = false);
        Task<ResponseModel<SaleDelivery>> UpdateAndApproveSaleDelivery(SaleDelivery model, bool allowOutOfStock = false);
        Task<ResponseModel<SaleDelivery>> ReviseSaleDelivery(SaleDelivery model, bool allowOutOfStock = false);
        /// <summary>
        /// Takes an int id and yields a SaleInvoice rather than a delivery.
        /// </summary>
        Task<ResponseModel<SaleInvoice>> CreateSaleDeliveryFormInvoice(int Id);
        Task<ResponseModel<object>> MarkAsPendingSaleDelivery(int Id);
        Task<ResponseModel<object>> MarkAsVoidSaleDelivery(int Id);
    }
}
