using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Refit;
using LorroTix.Models;

namespace LorroTix.Api.Interface
{
    /// <summary>
    /// Every call returns the raw response without a status check. The MarkAs routes are PATCH
    /// requests with no body, so the id in the path is their only reference to the record.
    /// </summary>
    public interface ICustomerPaymentEndPoint
    {
        /// <summary>
        /// Refit binds query placeholders by name, so sorting is sent as "ascending" and pageSize
        /// as "size". Renaming either parameter silently breaks the query.
        /// </summary>
        [Get("/api/{company}/{branchId}/CustomerPayments?page={page}&size={pageSize}&orderBy={orderBy}&ascending={sorting}&filter={filter}")]
        Task<HttpResponseMessage> GetCustomerPaymentPaginated(int page, int pageSize, string orderBy, bool sorting, [AliasAs("company")] string company, [AliasAs("branchId")] int branchId, string filter, CancellationToken cancellationToken);

        [Post("/api/{company}/{branchId}/CustomerPayments")]
        Task<HttpResponseMessage> AddCustomerPayment([Body] CustomerPayment request, [AliasAs("company")] string company, [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);

        /// <summary>
        /// Here id comes before company and branchId, while the MarkAs, Get and Delete calls take
        /// it last. id and branchId are both int, so a swap compiles and targets the wrong record.
        /// </summary>
        [Put("/api/{company}/{branchId}/CustomerPayments/{id}")]
        Task<HttpResponseMessage> EditCustomerPayment([Body] CustomerPayment request, [AliasAs("id")] int id, [AliasAs("company")] string company, [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);

        /// <summary>
        /// Saves and approves in one request, unlike AddCustomerPayment followed by
        /// MarkAsApprovedCustomerPayment.
        /// </summary>
        [Post("/api/{company}/{branchId}/CustomerPayments/SaveAndApprove")]
        Task<HttpResponseMessage> AddAndApproveCustomerPayment([Body] CustomerPayment request, [AliasAs("company")] string company, [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);

        [Put("/api/{company}/{branchId}/CustomerPayments/{id}/UpdateAndApprove")]
        Task<HttpResponseMessage> UpdateAndApproveCustomerPayment([Body] CustomerPayment request, [AliasAs("id")] int id, [AliasAs("company")] string company, [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);

        /// <summary>
        /// Revise has no id in its route, so the record it changes is identified only by what the
        /// CustomerPayment body carries.
        /// </summary>
        [Put("/api/{company}/{branchId}/CustomerPayments/Revise")]
        Task<HttpResponseMessage> ReviseCustomerPayment([Body] CustomerPayment request, [AliasAs("company")] string company, [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);

        [Patch("/api/{company}/{branchId}/CustomerPayments/{id}/MarkAsPending")]
        Task<HttpResponseMessage> MarkAsPendingCustomerPayment([AliasAs("company")] string company, [AliasAs("branchId")] int branchId, [AliasAs("id")] int id, CancellationToken cancellationToken);

        [Patch("/api/{company}/{branchId}/CustomerPayments/{id}/MarkAsApproved")]
        Task<HttpResponseMessage> MarkAsApprovedCustomerPayment([AliasAs("company")] string company, [AliasAs("branchId")] int branchId, [AliasAs("id")] int id, CancellationToken cancellationToken);

        [Patch("/api/{company}/{branchId}/CustomerPayments/{id}/MarkAsVoid")]
        Task<HttpResponseMessage> MarkAsVoidCustomerPayment([AliasAs("company")] string company, [AliasAs("branchId")] int branchId, [AliasAs("id")] int id, CancellationToken cancellationToken);

        [Get("/api/{company}/{branchId}/CustomerPayments/GetProposedNumber")]
        Task<HttpResponseMessage> GetProposedNumber([AliasAs("company")] string company, [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);

        [Get("/api/{company}/{branchId}/CustomerPayments/GetSeries")]
        Task<HttpResponseMessage> GetSeries([AliasAs("company")] string company, [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);

        [Get("/api/{company}/{branchId}/CustomerPayments/{id}")]
        Task<HttpResponseMessage> GetCustomerPayment([AliasAs("company")] string company, [AliasAs("branchId")] int branchId, [AliasAs("id")] int id, CancellationToken cancellationToken);

        [Delete("/api/{company}/{branchId}/CustomerPayments/{id}")]
        Task<HttpResponseMessage> DeleteCustomerPayment([AliasAs("company")] string company, [AliasAs("branchId")] int branchId, [AliasAs("id")] int id, CancellationToken cancellationToken);
    }
}
