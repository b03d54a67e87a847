/*
 * Declares the Refit contract for the HTTP client that reads, writes and changes the state of sale
 * quotation records. Every route puts company and branchId in the path. [AliasAs] binds a
 * parameter to the placeholder of the same name in the route template. [Body] serializes a
 * SaleQuotation as the request body, and each CancellationToken is passed through to the HTTP
 * call. Every method returns the raw HttpResponseMessage, so callers must check the status and
 * read or deserialize the content themselves.
 */
using Refit;
using LorroTix.Models;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace LorroTix.Api.Interface
{
    public interface ISaleQuotationEndPoint
    {
        /// <summary>
        /// The parameter order differs from the order of placeholders in the URL, so the aliases do
        /// the matching. The pageSize value fills the size query key and sorting fills ascending.
        /// For example, page 2, pageSize 20, orderBy "Date", company "c1", branchId 5 and filter
        /// "x" give
        /// /api/c1/5/SaleQuotations?page=2&amp;size=20&amp;orderBy=Date&amp;ascending=…&amp;filter=x.
        /// </summary>
        [Get("/api/{company}/{branchId}/SaleQuotations?page={page}&size={pageSize}&orderBy={orderBy}&ascending={sorting}&filter={filter}")]
        Task<HttpResponseMessage> GetSaleQuotationPaginated([AliasAs("page")] int page, [AliasAs("pageSize")] int pageSize, [AliasAs("orderBy")] string orderBy, [AliasAs("sorting")] bool sorting, [AliasAs("company")] string company, [AliasAs("branchId")] int branchId, [AliasAs("filter")] string filter, CancellationToken cancellationToken);
        /// <summary>
        /// Fetches one quotation by id. This route shares its path with the PUT and DELETE routes
        /// and differs only in the HTTP verb.
        /// </summary>
        [Get("/api/{company}/{branchId}/saleQuotations/{id}")]
        Task<HttpResponseMessage> GetSaleQuotation([AliasAs("company")] string company, [AliasAs("branchId")] int branchId, [AliasAs("id")] int id, CancellationToken cancellationToken);
        /// <summary>
        /// Takes only company and branch, with no id or body, so the result depends only on the
        /// server's state for that branch.
        /// </summary>
        [Get("/api/{company}/{branchId}/saleQuotations/GetProposedNumber")]
        Task<HttpResponseMessage> GetProposedNumber([AliasAs("company")] string company, [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);
        [Get("/api/{company}/{branchId}/saleQuotations/GetSeries")]
        Task<HttpResponseMessage> GetSeries([AliasAs("company")] string company, [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);
        /// <summary>
        /// Removes the record by id. This is a separate route from the MarkAsVoid state change.
        /// </summary>
        [Delete("/api/{company}/{branchId}/saleQuotations/{id}")]
        Task<HttpResponseMessage> DeleteSaleQuotation([AliasAs("company")] string company, [AliasAs("branchId")] int branchId, [AliasAs("id")] int id, CancellationToken cancellationToken);
        /// <summary>
        /// Sends no id because the record does not exist yet. The edit route below carries the id
        /// in both the path and the body.
        /// </summary>
        [Post("/api/{company}/{branchId}/saleQuotations")]
        Task<HttpResponseMessage> AddSaleQuotation([Body] SaleQuotation request, [AliasAs("company")] string company, [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);
        [Put("/api/{company}/{branchId}/saleQuotations/{id}")]
        Task<HttpResponseMessage> EditSaleQuotation([Body] SaleQuotation request, [AliasAs("id")] int id, [AliasAs("company")] string company, [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);
        // Approve
        [Post("/api/{company}/{branchId}/SaleQuotations/SaveAndApprove")]
        Task<HttpResponseMessage> AddAndApproveSaleQuotation([Body] SaleQuotation request, [AliasAs("company")] string company, [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);
        /// <summary>
        /// Combines the update and the approval into one PUT. Approving the record therefore needs
        /// no separate MarkAsApproved call afterwards.
        /// </summary>
        [Put("/api/{company}/{branchId}/SaleQuotations/{id}/UpdateAndApprove")]
        Task<HttpResponseMessage> UpdateAndApproveSaleQuotation([Body] SaleQuotation request, [AliasAs("id")] int id, [AliasAs("company")] string company, [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);
        /// <summary>
        /// The path has no id placeholder, so the server can only find the record being revised
        /// from the serialized body.
        /// </summary>
        [Put("/api/{company}/{branchId}/SaleQuotations/Revise")]
        Task<HttpResponseMessage> ReviseSaleQuotation([Body] SaleQuotation request, [AliasAs("company")] string company, [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);
        /// <summary>
        /// This and the following Mark routes are PATCH requests with no body: the id in the path
        /// and the route suffix alone select the record and its new state.
        /// </summary>
        [Patch("/api/{company}/{branchId}/SaleQuotations/{id}/MarkAsPending")]
        Task<HttpResponseMessage> MarkAsPendingSaleQuotation([AliasAs("company")] string company, [AliasAs("branchId")] int branchId, [AliasAs("id")] int id, CancellationToken cancellationToken);
        [Patch("/api/{company}/{branchId}/SaleQuotations/{id}/MarkAsApproved")]
        Task<HttpResponseMessage> MarkAsApprovedSaleQuotation([AliasAs("company")] string company, [AliasAs("branchId")] int branchId, [AliasAs("id")] int id, CancellationToken cancellationToken);
        [Patch("/api/{company}/{branchId}/SaleQuotations/{id}/MarkAsVoid")]
        Task<HttpResponseMessage> MarkAsVoidSaleQuotation([AliasAs("company")] string company, [AliasAs("branchId")] int branchId, [AliasAs("id")] int id, CancellationToken cancellationToken);
        [Patch("/api/{company}/{branchId}/SaleQuotations/{id}/MarkAsDeclined")]
        Task<HttpResponseMessage> MarkAsDeclinedSaleQuotation([AliasAs("company")] string company, [AliasAs("branchId")] int branchId, [AliasAs("id")] int id, CancellationToken cancellationToken);
        [Patch("/api/{company}/{branchId}/SaleQuotations/{id}/MarkAsAccepted")]
        Task<HttpResponseMessage> MarkAsAcceptedSaleQuotation([AliasAs("company")] string company, [AliasAs("branchId")] int branchId, [AliasAs("id")] int id, CancellationToken cancellationToken);

        /// <summary>
        /// The raw response lets the caller read the PDF content as a stream or bytes instead of
        /// having it deserialized as JSON.
        /// </summary>
        [Get("/api/{company}/{branchId}/SaleQuotations/{id}/Pdf")]
        Task<HttpResponseMessage> GetSaleQuotationPdf([AliasAs("company")] string company, [AliasAs("branchId")] int branchId, [AliasAs("id")] int id, CancellationToken cancellationToken);

        //Create Sales 
        [Post("/api/{company}/{branchId}/SaleQuotations/{id}/SaleOrder")]
        Task<HttpResponseMessage> CreateSalesOrderFromQuotation([AliasAs("company")] string company, [AliasAs("branchId")] int branchId, [AliasAs("id")] int id, CancellationToken cancellationToken);
        
        /// <summary>
        /// Like the SaleOrder route above, this sends no body. The new document is built on the
        /// server from the quotation that the path id names.
        /// </summary>
        [Post("/api/{company}/{branchId}/SaleQuotations/{id}/SaleInvoice")]
        Task<HttpResponseMessage> CreateSalesInvoiceFromQuotation([AliasAs("company")] string company, [AliasAs("branchId")] int branchId, [AliasAs("id")] int id, CancellationToken cancellationToken);
        
        /// <summary>
        /// Follows the same no-body pattern as the two preceding routes, with a SaleDelivery
        /// suffix.
        /// </summary>
        [Post("/api/{company}/{branchId}/SaleQuotations/{id}/SaleDelivery")]
        Task<HttpResponseMessage> CreateSalesDeliveryFromQuotation([AliasAs("company")] string company, [AliasAs("branchId")] int branchId, [AliasAs("id")] int id, CancellationToken cancellationToken);
    }
}
