/*
 * Declares the asynchronous contract for vendor payments: paged listing, add, edit, lookup by id,
 * delete, proposed numbering and series lookup. It also covers a document workflow of approve on
 * add or update, revise, and status changes to pending, approved or void.
 */
using System.Threading.Tasks;
using LorroTix.Models;

namespace LorroTix.Services.Interface
{
    public interface IVendorPaymentService
    {
        Task<ResponseModel<VendorPayment>> GetAllVendorPayment(int page, int PageSize, string orderBy, bool ascsorting, string filter);
        Task<ResponseModel<VendorPayment>> AddVendorPayment(VendorPayment model);
        Task<ResponseModel<VendorPayment>> EditVendorPayment(VendorPayment model);
        Task<ResponseModel<VendorPayment>> AddAndApproveVendorPayment(VendorPayment model);
        Task<ResponseModel<VendorPayment>> UpdateAndApproveVendorPayment(VendorPayment model);
        Task<ResponseModel<VendorPayment>> ReviseVendorPayment(VendorPayment model);
        /// <summary>
        /// Status changes take only the record id and return an untyped object payload; unlike the
        /// transfer services, an approve-by-id call exists here.
        /// </summary>
        Task<ResponseModel<object>> MarkAsPendingVendorPayment(int Id);
        Task<ResponseModel<object>> MarkAsApprovedVendorPayment(int Id);
        Task<ResponseModel<object>> MarkAsVoidVendorPayment(int Id);
        Task<ResponseModel<VendorPayment>> GetProposedNumber();
        Task<ResponseModel<string>> GetSeries();
        Task<ResponseModel<VendorPayment>> GetVendorPayment(int id);
        Task<ResponseModel<VendorPayment>> DeleteVendorPayments(int Id);
    }
}
