/*
 * Declares a Refit contract for the purchase invoice REST resource. Refit builds an HTTP client
 * from it at run time, and each method becomes one request whose route is scoped by a company
 * string and a branch number. Every method returns the raw HttpResponseMessage, so callers must
 * check the status code and deserialize the content themselves. The calls list, read, create, edit
 * and delete invoices, move them through pending, approved, sent and void states, and produce
 * related output such as a PDF or a purchase return.
 */
using Refit;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using LorroTix.Enumerations;
using LorroTix.Models;

namespace LorroTix.Api.Interface
{

    /// <summary>
    /// The AliasAs attributes bind company and branchId to the route placeholders by name. Because
    /// binding is by name, parameter order varies between methods, and positional callers must
    /// follow each signature as written.
    /// </summary>
    public interface IPurchaseInvoiceEndPoint
    {
        /// <summary>
        /// The template fills both the path and the query string, with sorting supplying the
        /// ascending value. For example, page 2 and pageSize 20 produce a request ending in
        /// ?page=2&amp;size=20 followed by the orderBy, ascending and filter values, each
        /// URL-encoded.
        /// </summary>
        [Get("/api/{company}/{branchId}/PurchaseInvoices?page={page}&size={pageSize}&orderBy={orderBy}&ascending={sorting}&filter={filter}")]
        Task<HttpResponseMessage> GetPurchaseInvoicePaginated(int page, int pageSize, string orderBy, bool sorting, [AliasAs("company")] string company, [AliasAs("branchId")] int branchId, string filter, CancellationToken cancellationToken);

        [Post("/api/{company}/{branchId}/PurchaseInvoices")]
        Task<HttpResponseMessage> AddPurchaseInvoice([Body] PurchaseInvoice request, [AliasAs("company")] string company, [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);

        /// <summary>
        /// allowOutOfStock and allowCreditLimit appear in neither the route nor the body, so Refit
        /// appends them as query parameters alongside the serialized invoice.
        /// </summary>
        [Post("/api/{company}/{branchId}/PurchaseInvoices/SaveAndApprove")]
        Task<HttpResponseMessage> AddAndApprovePurchaseInvoice([Body] PurchaseInvoice request, bool allowOutOfStock, bool allowCreditLimit, [AliasAs("company")] string company, [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);

        /// <summary>
        /// Carries the same two flags as the save-and-approve call, but addresses an existing
        /// invoice through the id placeholder and uses PUT.
        /// </summary>
        [Put("/api/{company}/{branchId}/PurchaseInvoices/{id}/UpdateAndApprove")]
        Task<HttpResponseMessage> UpdateAndApprovePurchaseInvoice([Body] PurchaseInvoice request, bool allowOutOfStock, bool allowCreditLimit, int id, [AliasAs("company")] string company, [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);

        /// <summary>
        /// The path has no id placeholder, so the invoice being revised can only be identified from
        /// the request body.
        /// </summary>
        [Put("/api/{company}/{branchId}/PurchaseInvoices/Revise")]
        Task<HttpResponseMessage> RevisePurchaseInvoice([Body] PurchaseInvoice request, bool allowOutOfStock, bool allowCreditLimit, [AliasAs("company")] string company, [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);

        [Patch("/api/{company}/{branchId}/PurchaseInvoices/{id}/MarkAsPending")]
        Task<HttpResponseMessage> MarkAsPendingPurchaseInvoice([AliasAs("company")] string company, [AliasAs("branchId")] int branchId, int id, CancellationToken cancellationToken);

        /// <summary>
        /// Approval is the only state change here that carries the two flags, which again travel as
        /// query parameters.
        /// </summary>
        [Patch("/api/{company}/{branchId}/PurchaseInvoices/{id}/MarkAsApproved")]
        Task<HttpResponseMessage> MarkAsApprovedPurchaseInvoice([AliasAs("company")] string company, [AliasAs("branchId")] int branchId, int id, bool allowOutOfStock, bool allowCreditLimit, CancellationToken cancellationToken);

        [Patch("/api/{company}/{branchId}/PurchaseInvoices/{id}/MarkAsSent")]
        Task<HttpResponseMessage> MarkAsSentPurchaseInvoice([AliasAs("company")] string company, [AliasAs("branchId")] int branchId, int id, CancellationToken cancellationToken);

        [Patch("/api/{company}/{branchId}/PurchaseInvoices/{id}/MarkAsVoid")]
        Task<HttpResponseMessage> MarkAsVoidPurchaseInvoice([AliasAs("company")] string company, [AliasAs("branchId")] int branchId, int id, CancellationToken cancellationToken);

        /// <summary>
        /// Sends the invoice body without approval flags. Note that id comes before company in this
        /// signature.
        /// </summary>
        [Put("/api/{company}/{branchId}/PurchaseInvoices/{id}")]
        Task<HttpResponseMessage> EditPurchaseInvoice([Body] PurchaseInvoice request, int id, [AliasAs("company")] string company, [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);

        /// <summary>
        /// Takes only the company and branch scope; no invoice id is involved.
        /// </summary>
        [Get("/api/{company}/{branchId}/PurchaseInvoices/GetProposedNumber")]
        Task<HttpResponseMessage> GetProposedNumber([AliasAs("company")] string company, [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);

        [Get("/api/{company}/{branchId}/PurchaseInvoices/GetSeries")]
        Task<HttpResponseMessage> GetSeries([AliasAs("company")] string company, [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);

        [Delete("/api/{company}/{branchId}/PurchaseInvoices/{id}")]
        Task<HttpResponseMessage> DeletePurchaseInvoice([AliasAs("company")] string company, [AliasAs("branchId")] int branchId, int id, CancellationToken cancellationToken);

        [Get("/api/{company}/{branchId}/PurchaseInvoices/{id}")]
        Task<HttpResponseMessage> GetPurchaseInvoiceById([AliasAs("company")] string company, [AliasAs("branchId")] int branchId, int id, CancellationToken cancellationToken);

        /// <summary>
        /// All three options are path segments rather than query parameters, so Refit's URL
        /// formatter writes the booleans and the PageSize enum value as text in the path.
        /// </summary>
        [Get("/api/{company}/{branchId}/PurchaseInvoices/{id}/Pdf/{allocations}/{landscape}/{pdfPageSize}")]
        Task<HttpResponseMessage> GetPurchaseInvoicePdf([AliasAs("company")] string company, [AliasAs("branchId")] int branchId, int id, bool allocations, bool landscape, PageSize pdfPageSize, CancellationToken cancellationToken);

        /// <summary>
        /// There is no Body parameter, so this POST carries no content and the source invoice is
        /// named only by the id in the path.
        /// </summary>
        [Post("/api/{company}/{branchId}/PurchaseInvoices/{id}/PurchaseReturn")]
        Task<HttpResponseMessage> CreatePurchasesReturnFromInvoice([AliasAs("company")] string company, [AliasAs("branchId")] int branchId, int id, CancellationToken cancellationToken);
    }
}
