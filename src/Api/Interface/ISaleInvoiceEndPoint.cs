/*
 * Declares the Refit contract for sale invoices of a company branch, covering paging, create,
 * edit, delete, status changes, numbering, PDF output and creation of a sale return. Refit builds
 * each request from the attribute's route and binds parameters by name, so company, branchId and
 * id can sit in any order in a signature. Each call returns the raw HttpResponseMessage for the
 * caller to inspect and passes the given CancellationToken along with the request.
 */
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using LorroTix.Enumerations;
using LorroTix.Models;
using Refit;

namespace LorroTix.Api.Interface
{
    public interface ISaleInvoiceEndPoint
    {
        /// <summary>
        /// This uses the same paging shape as the delivery and order endpoints, and sorting goes
        /// out as the ascending flag.
        /// </summary>
        [Get("/api/{company}/{branchId}/SaleInvoices?page={page}&size={pageSize}&orderBy={orderBy}&ascending={sorting}&filter={filter}")]
        Task<HttpResponseMessage> GetSaleInvoicePaginated(
            int page,
            int pageSize,
            string orderBy,
            bool sorting,
            string company,
            int branchId,
            string filter,
            CancellationToken cancellationToken);

      
        [Post("/api/{company}/{branchId}/SaleInvoices")]
        Task<HttpResponseMessage> AddSaleInvoice(
            [Body] SaleInvoice request,
            string company,
            int branchId,
            CancellationToken cancellationToken);

        /// <summary>
        /// Neither permission flag is named in the route, so both travel as query parameters, for
        /// example ?allowOutOfStock=true&amp;allowCreditLimit=false, alongside the serialized body.
        /// </summary>
        [Post("/api/{company}/{branchId}/SaleInvoices/SaveAndApprove")]
        Task<HttpResponseMessage> AddAndApproveSaleInvoice(
            [Body] SaleInvoice request,
            bool allowOutOfStock,
            bool allowCreditLimit,
            string company,
            int branchId,
            CancellationToken cancellationToken);

        [Put("/api/{company}/{branchId}/SaleInvoices/{id}/UpdateAndApprove")]
        Task<HttpResponseMessage> UpdateAndApproveSaleInvoice(
            [Body] SaleInvoice request,
            bool allowOutOfStock,
            bool allowCreditLimit,
            int id,
            string company,
            int branchId,
            CancellationToken cancellationToken);

        /// <summary>
        /// This route has no {id}, so the invoice to revise is identified only through the body,
        /// and the same two flags go in the query string.
        /// </summary>
        [Put("/api/{company}/{branchId}/SaleInvoices/Revise")]
        Task<HttpResponseMessage> ReviseSaleInvoice(
            [Body] SaleInvoice request,
            bool allowOutOfStock,
            bool allowCreditLimit,
            string company,
            int branchId,
            CancellationToken cancellationToken);

        [Patch("/api/{company}/{branchId}/SaleInvoices/{id}/MarkAsPending")]
        Task<HttpResponseMessage> MarkAsPendingSaleInvoice(
            string company,
            int branchId,
            int id,
            CancellationToken cancellationToken);

        /// <summary>
        /// This is a PATCH with no body. Unlike the other invoice status changes, it carries
        /// allowOutOfStock and allowCreditLimit, which become query parameters because the route
        /// does not name them.
        /// </summary>
        [Patch("/api/{company}/{branchId}/SaleInvoices/{id}/MarkAsApproved")]
        Task<HttpResponseMessage> MarkAsApprovedSaleInvoice(
            string company,
            int branchId,
            int id,
            bool allowOutOfStock,
            bool allowCreditLimit,
            CancellationToken cancellationToken);

        [Patch("/api/{company}/{branchId}/SaleInvoices/{id}/MarkAsSent")]
        Task<HttpResponseMessage> MarkAsSentSaleInvoice(
            string company,
            int branchId,
            int id,
            CancellationToken cancellationToken);

        [Patch("/api/{company}/{branchId}/SaleInvoices/{id}/MarkAsVoid")]
        Task<HttpResponseMessage> MarkAsVoidSaleInvoice(
            string company,
            int branchId,
            int id,
            CancellationToken cancellationToken);


        [Put("/api/{company}/{branchId}/SaleInvoices/{id}")]
        Task<HttpResponseMessage> EditSaleInvoice(
            [Body] SaleInvoice request,
            int id,
            string company,
            int branchId,
            CancellationToken cancellationToken);

        /// <summary>
        /// This lookup and GetSeries take only company and branch, so they can be called before any
        /// invoice exists.
        /// </summary>
        [Get("/api/{company}/{branchId}/SaleInvoices/GetProposedNumber")]
        Task<HttpResponseMessage> GetProposedNumber(string company, int branchId, CancellationToken cancellationToken);

        [Get("/api/{company}/{branchId}/SaleInvoices/GetSeries")]
        Task<HttpResponseMessage> GetSeries(string company, int branchId, CancellationToken cancellationToken);


        [Delete("/api/{company}/{branchId}/SaleInvoices/{id}")]
        Task<HttpResponseMessage> DeleteSaleInvoice(string company, int branchId, int id, CancellationToken cancellationToken);

        [Get("/api/{company}/{branchId}/SaleInvoices/{id}")]
        Task<HttpResponseMessage> GetSaleInvoiceById(string company, int branchId, int id, CancellationToken cancellationToken);

        /// <summary>
        /// Every option is a path segment, so all three must be supplied. The PageSize enum is
        /// written into the path as Refit formats it, and the PDF comes back in the response
        /// content for the caller to read.
        /// </summary>
        [Get("/api/{company}/{branchId}/SaleInvoices/{id}/Pdf/{allocations}/{landscape}/{pdfPageSize}")]
        Task<HttpResponseMessage> GetSaleInvoicePdf(
            string company,
            int branchId,
            int id,
            bool allocations,
            bool landscape,
            PageSize pdfPageSize,
            CancellationToken cancellationToken);

        /// <summary>
        /// Sends a POST without a body to the SaleReturn sub-route of invoice {id}.
        /// </summary>
        [Post("/api/{company}/{branchId}/SaleInvoices/{id}/SaleReturn")]
        Task<HttpResponseMessage> CreateSalesReturnFromInvoice(
            string company,
            int branchId,
            int id,
            CancellationToken cancellationToken);


    }

}
