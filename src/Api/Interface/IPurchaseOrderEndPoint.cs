/*
 * Declares a Refit contract for the purchase order REST resource. Refit generates an HTTP client
 * from it, and each method issues one request under a company and branch route. Each call returns
 * the raw HttpResponseMessage, leaving status checks and deserialization to the caller. Besides
 * listing, reading, creating, editing and deleting orders, the calls move orders through pending,
 * approved, completed and cancelled states and create receipts or invoices from an existing order.
 */
using Refit;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using LorroTix.Models;

namespace LorroTix.Api.Interface
{
    public interface IPurchaseOrderEndPoint
    {
        /// <summary>
        /// Uses the same query template as the invoice list: sorting fills ascending, and every
        /// value, including filter, is URL-encoded into the query string.
        /// </summary>
        [Get("/api/{company}/{branchId}/PurchaseOrders?page={page}&size={pageSize}&orderBy={orderBy}&ascending={sorting}&filter={filter}")]
        Task<HttpResponseMessage> GetPurchaseOrderPaginated(int page, int pageSize, string orderBy, bool sorting, [AliasAs("company")] string company, [AliasAs("branchId")] int branchId, string filter, CancellationToken cancellationToken);

        /// <summary>
        /// company and branchId bind through AliasAs, while id binds to its placeholder by
        /// parameter name.
        /// </summary>
        [Get("/api/{company}/{branchId}/PurchaseOrders/{id}")]
        Task<HttpResponseMessage> GetPurchaseOrder([AliasAs("company")] string company, [AliasAs("branchId")] int branchId, int id, CancellationToken cancellationToken);

        [Get("/api/{company}/{branchId}/PurchaseOrders/GetProposedNumber")]
        Task<HttpResponseMessage> GetProposedNumber([AliasAs("company")] string company, [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);

        [Get("/api/{company}/{branchId}/PurchaseOrders/GetSeries")]
        Task<HttpResponseMessage> GetSeries([AliasAs("company")] string company, [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);

        [Delete("/api/{company}/{branchId}/PurchaseOrders/{id}")]
        Task<HttpResponseMessage> DeletePurchaseOrder([AliasAs("company")] string company, [AliasAs("branchId")] int branchId, int id, CancellationToken cancellationToken);

        [Post("/api/{company}/{branchId}/PurchaseOrders")]
        Task<HttpResponseMessage> AddPurchaseOrder([Body] PurchaseOrder request, [AliasAs("company")] string company, [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);

        /// <summary>
        /// id comes before company in this signature, so positional callers must follow this order.
        /// </summary>
        [Put("/api/{company}/{branchId}/PurchaseOrders/{id}")]
        Task<HttpResponseMessage> EditPurchaseOrder([Body] PurchaseOrder request, int id, [AliasAs("company")] string company, [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);

        /// <summary>
        /// There is no body, so the POST sends no content, and the source order is identified only
        /// by the id in the path.
        /// </summary>
        [Post("/api/{company}/{branchId}/PurchaseOrders/{id}/PurchaseReceipt")]
        Task<HttpResponseMessage> CreatePurchaseReceiptFromOrder([AliasAs("company")] string company, [AliasAs("branchId")] int branchId, int id, CancellationToken cancellationToken);

        /// <summary>
        /// Works like the receipt call: an empty POST whose only input beyond the scope is the
        /// order id.
        /// </summary>
        [Post("/api/{company}/{branchId}/PurchaseOrders/{id}/PurchaseInvoice")]
        Task<HttpResponseMessage> CreatePurchaseInvoiceFromOrder([AliasAs("company")] string company, [AliasAs("branchId")] int branchId, int id, CancellationToken cancellationToken);

        /// <summary>
        /// Completion is a PATCH that sends nothing but the route.
        /// </summary>
        [Patch("/api/{company}/{branchId}/PurchaseOrders/{id}/MarkAsCompleted")]
        Task<HttpResponseMessage> MarkAsCompletedPurchaseOrder([AliasAs("company")] string company, [AliasAs("branchId")] int branchId, int id, CancellationToken cancellationToken);

        /// <summary>
        /// The path has no id, so the order being revised can only be identified from the
        /// serialized body.
        /// </summary>
        [Put("/api/{company}/{branchId}/PurchaseOrders/Revise")]
        Task<HttpResponseMessage> RevisePurchaseOrder([Body] PurchaseOrder request, [AliasAs("company")] string company, [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);

        /// <summary>
        /// Unlike the invoice counterpart, order approval takes no stock or credit-limit flags, so
        /// only the serialized order is sent.
        /// </summary>
        [Post("/api/{company}/{branchId}/PurchaseOrders/SaveAndApprove")]
        Task<HttpResponseMessage> AddAndApprovePurchaseOrder([Body] PurchaseOrder request, [AliasAs("company")] string company, [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);

        /// <summary>
        /// As in EditPurchaseOrder, id comes before company in this signature.
        /// </summary>
        [Put("/api/{company}/{branchId}/PurchaseOrders/{id}/UpdateAndApprove")]
        Task<HttpResponseMessage> UpdateAndApprovePurchaseOrder([Body] PurchaseOrder request, int id, [AliasAs("company")] string company, [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);

        [Patch("/api/{company}/{branchId}/PurchaseOrders/{id}/MarkAsPending")]
        Task<HttpResponseMessage> MarkAsPendingPurchaseOrder([AliasAs("company")] string company, [AliasAs("branchId")] int branchId, int id, CancellationToken cancellationToken);

        /// <summary>
        /// Approval sends no content and no extra query parameters, unlike invoice approval.
        /// </summary>
        [Patch("/api/{company}/{branchId}/PurchaseOrders/{id}/MarkAsApproved")]
        Task<HttpResponseMessage> MarkAsApprovedPurchaseOrder([AliasAs("company")] string company, [AliasAs("branchId")] int branchId, int id, CancellationToken cancellationToken);

        /// <summary>
        /// Cancellation, like the pending and completed changes, is an empty PATCH that identifies
        /// the order by its route alone.
        /// </summary>
        [Patch("/api/{company}/{branchId}/PurchaseOrders/{id}/MarkAsCancelled")]
        Task<HttpResponseMessage> MarkAsCancelledPurchaseOrder([AliasAs("company")] string company, [AliasAs("branchId")] int branchId, int id, CancellationToken cancellationToken);
    }
}
