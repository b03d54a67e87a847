/*
 * Declares the Refit client contract for customer payment records. Every route is scoped by a
 * company string and a branch number. Refit builds the implementation at runtime, fills each
 * {placeholder} from the parameter of the same name and serializes any [Body] argument as the
 * request body. Every method returns the raw HttpResponseMessage, so the caller reads the status
 * and content itself.
 */
using Refit;
using LorroTix.Models;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace LorroTix.Api.Interface
{
    public interface ICustomerPaymentEndPoint
    {
        /// <summary>
        /// Some query keys differ from their parameter names: pageSize is sent as size and sorting
        /// as ascending. Binding is by parameter name, so renaming a parameter breaks the URL. For
        /// example, (2, 20, "Number", false, "c1", 3, "x") requests
        /// /api/c1/3/CustomerPayments?page=2&amp;size=20&amp;orderBy=Number&amp;ascending=false&amp;filter=x.
        /// </summary>
        [Get("/api/{company}/{branchId}/CustomerPayments?page={page}&size={pageSize}&orderBy={orderBy}&ascending={sorting}&filter={filter}")]
        Task<HttpResponseMessage> GetCustomerPaymentPaginated(int page, int pageSize, string orderBy, bool sorting, string company, int branchId,
            string filter, CancellationToken cancellationToken = default);

        [Post("/api/{company}/{branchId}/CustomerPayments")]
        Task<HttpResponseMessage> AddCustomerPayment([Body] CustomerPayment request, string company, int branchId, CancellationToken cancellationToken = default);

        [Post("/api/{company}/{branchId}/CustomerPayments/SaveAndApprove")]
        Task<HttpResponseMessage> AddAndApproveCustomerPayment([Body] CustomerPayment request, string company, int branchId, CancellationToken cancellationToken = default);

        /// <summary>
        /// Here id comes before company and branchId, unlike the Get, Delete and MarkAs methods.
        /// Route binding goes by name, but positional callers must follow this order.
        /// </summary>
        [Put("/api/{company}/{branchId}/CustomerPayments/{id}")]
        Task<HttpResponseMessage> EditCustomerPayment([Body] CustomerPayment request, int id, string company, int branchId, CancellationToken cancellationToken = default);

        [Put("/api/{company}/{branchId}/CustomerPayments/{id}/UpdateAndApprove")]
        Task<HttpResponseMessage> UpdateAndApproveCustomerPayment([Body] CustomerPayment request, int id, string company, int branchId, CancellationToken cancellationToken = default);

        /// <summary>
        /// The route has no {id}, unlike EditCustomerPayment, so only the request body is sent
        /// along with the company and branch.
        /// </summary>
        [Put("/api/{company}/{branchId}/CustomerPayments/Revise")]
        Task<HttpResponseMessage> ReviseCustomerPayment([Body] CustomerPayment request, string company, int branchId, CancellationToken cancellationToken = default);

        /// <summary>
        /// None of the MarkAs routes sends a body; each PATCH carries only the route values.
        /// </summary>
        [Patch("/api/{company}/{branchId}/CustomerPayments/{id}/MarkAsPending")]
        Task<HttpResponseMessage> MarkAsPendingCustomerPayment(string company, int branchId, int id, CancellationToken cancellationToken = default);

        [Patch("/api/{company}/{branchId}/CustomerPayments/{id}/MarkAsApproved")]
        Task<HttpResponseMessage> MarkAsApprovedCustomerPayment(string company, int branchId, int id, CancellationToken cancellationToken = default);

        [Patch("/api/{company}/{branchId}/CustomerPayments/{id}/MarkAsVoid")]
        Task<HttpResponseMessage> MarkAsVoidCustomerPayment(string company, int branchId, int id, CancellationToken cancellationToken = default);

        [Get("/api/{company}/{branchId}/CustomerPayments/GetProposedNumber")]
        Task<HttpResponseMessage> GetProposedNumber(string company, int branchId, CancellationToken cancellationToken = default);

        [Get("/api/{company}/{branchId}/CustomerPayments/GetSeries")]
        Task<HttpResponseMessage> GetSeries(string company, int branchId, CancellationToken cancellationToken = default);

        [Get("/api/{company}/{branchId}/CustomerPayments/{id}")]
        Task<HttpResponseMessage> GetCustomerPayment(string company, int branchId, int id, CancellationToken cancellationToken = default);

        [Delete("/api/{company}/{branchId}/CustomerPayments/{id}")]
        Task<HttpResponseMessage> DeleteCustomerPayment(string company, int branchId, int id, CancellationToken cancellationToken = default);
    }
}
