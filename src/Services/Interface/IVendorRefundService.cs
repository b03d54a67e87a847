/*
 * Declares the asynchronous contract for vendor refunds: paged listing, add, edit, lookup by id,
 * delete, proposed numbering and series lookup. It also covers approve on add or update, revise,
 * and id-based status changes to pending, approved or void.
 */
using System.Threading.Tasks;
using LorroTix.Models;

namespace LorroTix.Services.Interface
{
    public interface IVendorRefundService
    {
        Task<ResponseModel<VendorRefund>> GetAllVendorRefund(int page, int PageSize, string orderBy, bool ascsorting, string filter);
        Task<ResponseModel<VendorRefund>> AddVendorRefund(VendorRefund model);
        Task<ResponseModel<VendorRefund>> EditVendorRefund(VendorRefund model);
        /// <summary>
        /// Unlike the transfer services, the approve and revise calls here take no allowOutOfStock
        /// flag.
        /// </summary>
        Task<ResponseModel<VendorRefund>> AddAndApproveVendorRefund(VendorRefund model);
        Task<ResponseModel<VendorRefund>> UpdateAndApproveVendorRefund(VendorRefund model);
        Task<ResponseModel<VendorRefund>> ReviseVendorRefund(VendorRefund model);
        Task<ResponseModel<object>> MarkAsPendingVendorRefund(int Id);
        Task<ResponseModel<object>> MarkAsApprovedVendorRefund(int Id);
        Task<ResponseModel<object>> MarkAsVoidVendorRefund(int Id);
        Task<ResponseModel<VendorRefund>> GetProposedNumber();
        Task<ResponseModel<string>> GetSeries();
        Task<ResponseModel<VendorRefund>> GetVendorRefund(int id);
        Task<ResponseModel<VendorRefund>> DeleteVendorRefunds(int Id);
    }
}
