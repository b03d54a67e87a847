/*
 * Customer refund operations: paged listing, add and edit, add-and-approve and update-and-approve,
 * revision, pending, approved and void marking by id, a proposed number, a series string, lookup
 * by id and deletion.
 */
using LorroTix.Models;
using System.Threading.Tasks;
namespace LorroTix.Services.Interface
{
    public interface ICustomerRefundService
    {
        Task<ResponseModel<CustomerRefund>> GetAllCustomerRefund(int page, int PageSize, string orderBy, bool ascsorting, string filter);
        Task<ResponseModel<CustomerRefund>> AddCustomerRefund(CustomerRefund model);
        Task<ResponseModel<CustomerRefund>> EditCustomerRefund(CustomerRefund model);
        /// <summary>
        /// The approve variants take the same CustomerRefund model as add and edit, so the approval
        /// choice lies in which method is called.
        /// </summary>
        Task<ResponseModel<CustomerRefund>> AddAndApproveCustomerRefund(CustomerRefund model);
        Task<ResponseModel<CustomerRefund>> UpdateAndApproveCustomerRefund(CustomerRefund model);
        Task<ResponseModel<CustomerRefund>> ReviseCustomerRefund(CustomerRefund model);
        /// <summary>
        /// The three status calls accept only an integer id and return ResponseModel&lt;object&gt;
        /// instead of a typed refund.
        /// </summary>
        Task<ResponseModel<object>> MarkAsPendingCustomerRefund(int Id);
        Task<ResponseModel<object>> MarkAsApprovedCustomerRefund(int Id);
        Task<ResponseModel<object>> MarkAsVoidCustomerRefund(int Id);
        Task<ResponseModel<CustomerRefund>> GetProposedNumber();
        Task<ResponseModel<string>> GetSeries();
        Task<ResponseModel<CustomerRefund>> GetCustomerRefund(int id);
        Task<ResponseModel<CustomerRefund>> DeleteCustomerRefunds(int Id);
    }
}
