/*
 * Customer payment operations: paged listing, add and edit, combined add-and-approve and
 * update-and-approve, revision, status changes by id, a proposed number, a series string, lookup
 * by id and deletion.
 */
using LorroTix.Models;
using System.Threading.Tasks;
namespace LorroTix.Services.Interface
{
    public interface ICustomerPaymentService
    {
        Task<ResponseModel<CustomerPayment>> GetAllCustomerPayment(int page, int PageSize, string orderBy, bool ascsorting, string filter);
        Task<ResponseModel<CustomerPayment>> AddCustomerPayment(CustomerPayment model);
        Task<ResponseModel<CustomerPayment>> EditCustomerPayment(CustomerPayment model);
        /// <summary>
        /// The approve variants take the same CustomerPayment model as add and edit, so callers
        /// choose a method rather than pass a status flag.
        /// </summary>
        Task<ResponseModel<CustomerPayment>> AddAndApproveCustomerPayment(CustomerPayment model);
        Task<ResponseModel<CustomerPayment>> UpdateAndApproveCustomerPayment(CustomerPayment model);
        Task<ResponseModel<CustomerPayment>> ReviseCustomerPayment(CustomerPayment model);
        /// <summary>
        /// The three Mark calls take only an id and return ResponseModel&lt;object&gt;, so callers
        /// get a status wrapper with no typed payment back.
        /// </summary>
        Task<ResponseModel<object>> MarkAsPendingCustomerPayment(int Id);
        Task<ResponseModel<object>> MarkAsApprovedCustomerPayment(int Id);
        Task<ResponseModel<object>> MarkAsVoidCustomerPayment(int Id);
        Task<ResponseModel<CustomerPayment>> GetProposedNumber();
        /// <summary>
        /// Returns the series inside ResponseModel&lt;string&gt; rather than a payment model.
        /// </summary>
        Task<ResponseModel<string>> GetSeries();
        Task<ResponseModel<CustomerPayment>> GetCustomerPayment(int id);
        Task<ResponseModel<CustomerPayment>> DeleteCustomerPayments(int Id);
    }
}
