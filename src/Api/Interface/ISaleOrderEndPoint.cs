/*
 * Declares the Refit contract for sale orders in a company branch: paged listing, single reads,
 * numbering, create, edit, delete, approval and status changes, a PDF, and creating a delivery or
 * an invoice from an order. Refit generates the implementation from the attributes and fills route
 * placeholders from same-named parameters, whatever their position. Every method returns the raw
 * HttpResponseMessage and passes on a CancellationToken. Unlike the delivery and invoice
 * contracts, no call here sends an allowOutOfStock or allowCreditLimit flag.
 */
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using LorroTix.Models;
using Refit;

namespace LorroTix.Api.Interface
{
    public interface ISaleOrderEndPoint
    {
        /// <summary>
        /// filter is placed in the query string as given, and Refit URL-encodes it along with the
        /// other query values.
        /// </summary>
        [Get("/api/{company}/{branchId}/SaleOrders?page={page}&size={pageSize}&orderBy={orderBy}&ascending={sorting}&filter={filter}")]
        Task<HttpResponseMessage> GetSaleOrderPaginated(
            int page,
            int pageSize,
            string orderBy,
            bool sorting,
            string company,
            int branchId,
            string filter,
            CancellationToken cancellationToken);

        /// <summary>
        /// Sends the same GET to SaleOrders/{id} as GetSaleOrderById.
        /// </summary>
        [Get("/api/{company}/{branchId}/SaleOrders/{id}")]
        Task<HttpResponseMessage> GetSaleOrder(string company, int branchId, int id, CancellationToken cancellationToken);

        [Get("/api/{company}/{branchId}/SaleOrders/GetProposedNumber")]
        Task<HttpResponseMessage> GetProposedNumber(string company, int branchId, CancellationToken cancellationToken);


        [Get("/api/{company}/{branchId}/SaleOrders/GetSeries")]
        Task<HttpResponseMessage> GetSeries(string company, int branchId, CancellationToken cancellationToken);

        [Delete("/api/{company}/{branchId}/SaleOrders/{id}")]
        Task<HttpResponseMessage> DeleteSaleOrder(string company, int branchId, int id, CancellationToken cancellationToken);

        [Post("/api/{company}/{branchId}/SaleOrders")]
        Task<HttpResponseMessage> AddSaleOrder(
            [Body] SaleOrder request,
            string company,
            int branchId,
            CancellationToken cancellationToken);

        [Put("/api/{company}/{branchId}/SaleOrders/{id}")]
        Task<HttpResponseMessage> EditSaleOrder(
            [Body] SaleOrder request,
            int id,
            string company,
            int branchId,
            CancellationToken cancellationToken);

        /// <summary>
        /// Takes only the body and the route values, so no stock or credit flags accompany the
        /// approval.
        /// </summary>
        [Post("/api/{company}/{branchId}/SaleOrders/SaveAndApprove")]
        Task<HttpResponseMessage> AddAndApproveSaleOrder(
            [Body] SaleOrder request,
            string company,
            int branchId,
            CancellationToken cancellationToken);

        /// <summary>
        /// The {id} in the route comes from the id parameter, not from the body.
        /// </summary>
        [Put("/api/{company}/{branchId}/SaleOrders/{id}/UpdateAndApprove")]
        Task<HttpResponseMessage> UpdateAndApproveSaleOrder(
            [Body] SaleOrder request,
            int id,
            string company,
            int branchId,
            CancellationToken cancellationToken);

        /// <summary>
        /// There is no {id} in this route, so the order to revise is identified only by the body.
        /// </summary>
        [Put("/api/{company}/{branchId}/SaleOrders/Revise")]
        Task<HttpResponseMessage> ReviseSaleOrder(
            [Body] SaleOrder request,
            string company,
            int branchId,
            CancellationToken cancellationToken);

        [Patch("/api/{company}/{branchId}/SaleOrders/{id}/MarkAsPending")]
        Task<HttpResponseMessage> MarkAsPendingSaleOrder(
            string company,
            int branchId,
            int id,
            CancellationToken cancellationToken);

        /// <summary>
        /// This is a PATCH with no body, so only the path selects the order.
        /// </summary>
        [Patch("/api/{company}/{branchId}/SaleOrders/{id}/MarkAsApproved")]
        Task<HttpResponseMessage> MarkAsApprovedSaleOrder(
           string company,
           int branchId,
           int id,
           CancellationToken cancellationToken);

        [Get("/api/{company}/{branchId}/SaleOrders/{id}")]
        Task<HttpResponseMessage> GetSaleOrderById(string company, int branchId, int id, CancellationToken cancellationToken);

        /// <summary>
        /// Unlike the invoice PDF, this call sends no layout or page size options, and the document
        /// comes back as response content.
        /// </summary>
        [Get("/api/{company}/{branchId}/SaleOrders/{id}/Pdf")]
        Task<HttpResponseMessage> GetSaleOrderPdf(
            string company,
            int branchId,
            int id,
            CancellationToken cancellationToken);

        /// <summary>
        /// This call and CreateSalesInvoiceFromOrder both POST with no body, so only the order id
        /// in the path identifies the source.
        /// </summary>
        [Post("/api/{company}/{branchId}/SaleOrders/{id}/SaleDelivery")]
        Task<HttpResponseMessage> CreateSalesDeliveryFromOrder(
            string company,
            int branchId,
            int id,
            CancellationToken cancellationToken);

        [Post("/api/{company}/{branchId}/SaleOrders/{id}/SaleInvoice")]
        Task<HttpResponseMessage> CreateSalesInvoiceFromOrder(
            string company,
            int branchId,
            int id,
            CancellationToken cancellationToken);

        /// <summary>
        /// Cancelled and Completed are set by a PATCH with no body, like the other order status
        /// changes.
        /// </summary>
        [Patch("/api/{company}/{branchId}/SaleOrders/{id}/MarkAsCancelled")]
        Task<HttpResponseMessage> MarkAsCancelledSaleOrder(
                  string company,
                  int branchId,
                  int id,
                  CancellationToken cancellationToken);

        [Patch("/api/{company}/{branchId}/SaleOrders/{id}/MarkAsCompleted")]
        Task<HttpResponseMessage> MarkAsCompletedSaleOrder(
              string company,
              int branchId,
              int id,
              CancellationToken cancellationToken);


    }

}
