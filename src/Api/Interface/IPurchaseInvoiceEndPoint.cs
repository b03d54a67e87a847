using Refit;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using LorroTix.Enumerations;
using LorroTix.Models;

namespace LorroTix.Api.Interface
{

    /// <summary>
    /// Every call returns the raw HttpResponseMessage, so Refit does not throw on an error status.
    /// Callers must check the status code and read the body themselves.
    /// </summary>
    public interface IPurchaseInvoiceEndPoint
    {
        Task<HttpResponseMessage> GetPurchaseInvoicePaginated(int page, int pageSize, string orderBy, bool sorting, [AliasAs("company")] string company, [AliasAs("branchId")] int branchId, string filter, CancellationToken cancellationToken);

        Task<HttpResponseMessage> AddPurchaseInvoice(PurchaseInvoice request, [AliasAs("company")] string company, [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);

        /// <summary>
        /// Both allow flags are passed through unchanged. The client does no stock or credit check
        /// of its own.
        /// </summary>
        Task<HttpResponseMessage> AddAndApprovePurchaseInvoice(PurchaseInvoice request, bool allowOutOfStock, bool allowCreditLimit, [AliasAs("company")] string company, [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);

        Task<HttpResponseMessage> UpdateAndApprovePurchaseInvoice(PurchaseInvoice request, bool allowOutOfStock, bool allowCreditLimit, int id, [AliasAs("company")] string company, [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);

        /// <summary>
        /// Unlike the edit and update calls, this takes no id, so the invoice is identified only by
        /// what the request holds.
        /// </summary>
        Task<HttpResponseMessage> RevisePurchaseInvoice(PurchaseInvoice request, bool allowOutOfStock, bool allowCreditLimit, [AliasAs("company")] string company, [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);

        /// <summary>
        /// Here id follows company and branchId, but in the edit and update calls it comes first.
        /// Since id and branchId are both int, swapping them positionally still compiles.
        /// </summary>
        Task<HttpResponseMessage> MarkAsPendingPurchaseInvoice([AliasAs("company")] string company, [AliasAs("branchId")] int branchId, int id, CancellationToken cancellationToken);

        Task<HttpResponseMessage> MarkAsApprovedPurchaseInvoice([AliasAs("company")] string company, [AliasAs("branchId")] int branchId, int id, bool allowOutOfStock, bool allowCreditLimit, CancellationToken cancellationToken);

        Task<HttpResponseMessage> MarkAsSentPurchaseInvoice([AliasAs("company")] string company, [AliasAs("branchId")] int branchId, int id, CancellationToken cancellationToken);

        Task<HttpResponseMessage> MarkAsVoidPurchaseInvoice([AliasAs("company")] string company, [AliasAs("branchId")] int branchId, int id, CancellationToken cancellationToken);

        Task<HttpResponseMessage> EditPurchaseInvoice(PurchaseInvoice request, int id, [AliasAs("company")] string company, [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);

        Task<HttpResponseMessage> GetProposedNumber([AliasAs("company")] string company, [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);

        Task<HttpResponseMessage> GetSeries([AliasAs("company")] string company, [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);

        Task<HttpResponseMessage> DeletePurchaseInvoice([AliasAs("company")] string company, [AliasAs("branchId")] int branchId, int id, CancellationToken cancellationToken);

        Task<HttpResponseMessage> GetPurchaseInvoiceById([AliasAs("company")] string company, [AliasAs("branchId")] int branchId, int id, CancellationToken cancellationToken);

        /// <summary>
        /// The PDF stays in the response body for the caller to read as a stream or as bytes.
        /// </summary>
        Task<HttpResponseMessage> GetPurchaseInvoicePdf([AliasAs("company")] string company, [AliasAs("branchId")] int branchId, int id, bool allocations, bool landscape, PageSize pdfPageSize, CancellationToken cancellationToken);

        Task<HttpResponseMessage> CreatePurchasesReturnFromInvoice([AliasAs("company")] string company, [AliasAs("branchId")] int branchId, int id, CancellationToken cancellationToken);
    }
}
