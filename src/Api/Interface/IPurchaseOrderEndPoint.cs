using Refit;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using LorroTix.Models;

namespace LorroTix.Api.Interface
{
    /// <summary>
    /// As with invoices, these calls return the raw HttpResponseMessage, so checking the status is
    /// left to the caller.
    /// </summary>
    public interface IPurchaseOrderEndPoint
    {
        /// <summary>
        /// Refit hands the CancellationToken to the HTTP request rather than sending it as a
        /// parameter, so cancelling aborts the call.
        /// </summary>
        Task<HttpResponseMessage> GetPurchaseOrderPaginated(int page, int pageSize, string orderBy, bool sorting, [AliasAs("company")] string company, [AliasAs("branchId")] int branchId, string filter, CancellationToken cancellationToken);

        Task<HttpResponseMessage> GetPurchaseOrder([AliasAs("company")] string company, [AliasAs("branchId")] int branchId, int id, CancellationToken cancellationToken);

        Task<HttpResponseMessage> GetProposedNumber([AliasAs("company")] string company, [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);

        Task<HttpResponseMessage> GetSeries([AliasAs("company")] string company, [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);

        Task<HttpResponseMessage> DeletePurchaseOrder([AliasAs("company")] string company, [AliasAs("branchId")] int branchId, int id, CancellationToken cancellationToken);

        Task<HttpResponseMessage> AddPurchaseOrder(PurchaseOrder request, [AliasAs("company")] string company, [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);

        Task<HttpResponseMessage> EditPurchaseOrder(PurchaseOrder request, int id, [AliasAs("company")] string company, [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);

        /// <summary>
        /// Both create-from-order calls send no document body, only company, branch and the order
        /// id.
        /// </summary>
        Task<HttpResponseMessage> CreatePurchaseReceiptFromOrder([AliasAs("company")] string company, [AliasAs("branchId")] int branchId, int id, CancellationToken cancellationToken);

        Task<HttpResponseMessage> CreatePurchaseInvoiceFromOrder([AliasAs("company")] string company, [AliasAs("branchId")] int branchId, int id, CancellationToken cancellationToken);

        Task<HttpResponseMessage> MarkAsCompletedPurchaseOrder([AliasAs("company")] string company, [AliasAs("branchId")] int branchId, int id, CancellationToken cancellationToken);

        /// <summary>
        /// Takes no id, so the order is identified only by the request contents.
        /// </summary>
        Task<HttpResponseMessage> RevisePurchaseOrder(PurchaseOrder request, [AliasAs("company")] string company, [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);

        /// <summary>
        /// Unlike the invoice approve calls, order approval carries no out-of-stock or credit-limit
        /// flags.
        /// </summary>
        Task<HttpResponseMessage> AddAndApprovePurchaseOrder(PurchaseOrder request, [AliasAs("company")] string company, [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);

        Task<HttpResponseMessage> UpdateAndApprovePurchaseOrder(PurchaseOrder request, int id, [AliasAs("company")] string company, [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);

        Task<HttpResponseMessage> MarkAsPendingPurchaseOrder([AliasAs("company")] string company, [AliasAs("branchId")] int branchId, int id, CancellationToken cancellationToken);

        Task<HttpResponseMessage> MarkAsApprovedPurchaseOrder([AliasAs("company")] string company, [AliasAs("branchId")] int branchId, int id, CancellationToken cancellationToken);

        Task<HttpResponseMessage> MarkAsCancelledPurchaseOrder([AliasAs("company")] string company, [AliasAs("branchId")] int branchId, int id, CancellationToken cancellationToken);
    }
}
