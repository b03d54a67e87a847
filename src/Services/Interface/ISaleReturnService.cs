/*
 * Declares the asynchronous sale return operations: listing, numbering, lookup by model, add,
 * edit, delete, approval paths and status marks pending, approved and void.
 */
using System.Threading.Tasks;
using LorroTix.Models;

namespace LorroTix.Services.Interface
{
    public interface ISaleReturnService
    {
        Task<ResponseModel<SaleReturn>> GetAllSaleReturn(int page, int PageSize, string orderBy, bool ascsorting, string filter);
        Task<ResponseModel<SaleReturn>> DeleteSaleReturns(int Id);
        Task<ResponseModel<SaleReturn>> GetProposedNumber();
        Task<ResponseModel<string>> GetSeries();
        Task<ResponseModel<SaleReturn>> GetSaleReturnById(SaleReturn model);
        Task<ResponseModel<SaleReturn>> AddSaleReturn(SaleReturn model);
        Task<ResponseModel<SaleReturn>> EditSaleReturn(SaleReturn model);
        /// <summary>
        /// Unlike the purchase return members, these approve and revise members take no
        /// allowOutOfStock flag.
        /// </summary>
        Task<ResponseModel<SaleReturn>> AddAndApproveSaleReturn(SaleReturn model);
        Task<ResponseModel<SaleReturn>> UpdateAndApproveSaleReturn(SaleReturn model);
        Task<ResponseModel<SaleReturn>> ReviseSaleReturn(SaleReturn model);
        Task<ResponseModel<object>> MarkAsPendingSaleReturn(int Id);
        Task<ResponseModel<object>> MarkAsApprovedSaleReturn(int Id);
        Task<ResponseModel<object>> MarkAsVoidSaleReturn(int Id);
    }
}
