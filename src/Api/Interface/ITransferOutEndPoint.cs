/*
 * Declares the Refit contract for transfer-out documents, from which Refit builds an
 * implementation at run time. Each route's {company}, {branchId}, {id} and query placeholders are
 * filled from the parameter whose AliasAs name matches. Every method returns the raw
 * HttpResponseMessage, so callers must check the status code and read the body themselves. Writes
 * send a TransferOut as the request body, while delete and the void and pending status changes
 * carry only route identifiers.
 */
using LorroTix.Models;
using Refit;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace LorroTix.Api.Interface
{
    public interface ITransferOutEndPoint
    {
        /// <summary>
        /// The aliases send pageSize under the size key and sorting under the ascending key. For
        /// example, page 2, pageSize 20, orderBy "Date", company "c1" and branchId 5 produce
        /// /api/c1/5/TransferOuts?page=2&amp;size=20&amp;orderBy=Date&amp;ascending=…&amp;filter=…,
        /// with the same path prefix as the other calls.
        /// </summary>
        [Get("/api/{company}/{branchId}/TransferOuts?page={page}&size={pageSize}&orderBy={orderBy}&ascending={sorting}&filter={filter}")]
        Task<HttpResponseMessage> GetTransferOutPaginated([AliasAs("page")] int page, [AliasAs("pageSize")] int pageSize, [AliasAs("orderBy")] string orderBy, [AliasAs("sorting")] bool sorting,[AliasAs("company")] string company, [AliasAs("branchId")] int branchId,[AliasAs("filter")] string filter, CancellationToken cancellationToken);

        [Delete("/api/{company}/{branchId}/TransferOuts/{id}")]
        Task<HttpResponseMessage> DeleteTransferOuts([AliasAs("company")]string company, [AliasAs("branchId")]int branchId, [AliasAs("id")] int id, CancellationToken cancellationToken);

        [Get("/api/{company}/{branchId}/TransferOuts/GetProposedNumber")]
        Task<HttpResponseMessage> GetProposedNumber([AliasAs("company")] string company, [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);

        [Get("/api/{company}/{branchId}/TransferOuts/GetSeries")]
        Task<HttpResponseMessage> GetSeries([AliasAs("company")] string company, [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);

        [Put("/api/{company}/{branchId}/TransferOuts/{id}")]
        Task<HttpResponseMessage> EditTransferOut([Body] TransferOut request, [AliasAs("id")] int id, [AliasAs("company")] string company, [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);

        [Post("/api/{company}/{branchId}/TransferOuts")]
        Task<HttpResponseMessage> AddTransferOut([Body] TransferOut request, [AliasAs("company")] string company, [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);

        [Get("/api/{company}/{branchId}/TransferOuts/{id}")]
        Task<HttpResponseMessage> GetTransferOut([AliasAs("company")] string company, [AliasAs("branchId")] int branchId, [AliasAs("id")] int id, CancellationToken cancellationToken);

        /// <summary>
        /// allowOutOfStock reaches the server through the explicit {outofstock} query placeholder,
        /// unlike in the two calls below.
        /// </summary>
        [Post("/api/{company}/{branchId}/TransferOuts/SaveAndApprove?allowOutOfStock={outofstock}")]
        Task<HttpResponseMessage> AddAndApproveTransferOut([Body] TransferOut request, [AliasAs("outofstock")] bool allowOutOfStock,[AliasAs("company")] string company, [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);

        /// <summary>
        /// allowOutOfStock has no AliasAs and no placeholder in the template, so Refit appends it
        /// as a query parameter named after the C# parameter.
        /// </summary>
        [Put("/api/{company}/{branchId}/TransferOuts/{id}/UpdateAndApprove")]
        Task<HttpResponseMessage> UpdateAndApproveTransferOut([Body] TransferOut request, bool allowOutOfStock, [AliasAs("id")] int id,[AliasAs("company")] string company, [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);

        /// <summary>
        /// The route has no {id}, so the record being revised can only be identified by what the
        /// body carries.
        /// </summary>
        [Put("/api/{company}/{branchId}/TransferOuts/Revise")]
        Task<HttpResponseMessage> ReviseTransferOut([Body] TransferOut request, bool allowOutOfStock,[AliasAs("company")] string company, [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);

        [Patch("/api/{company}/{branchId}/TransferOuts/{id}/MarkAsVoid")]
        Task<HttpResponseMessage> MarkAsVoidTransferOut([AliasAs("company")] string company, [AliasAs("branchId")] int branchId, [AliasAs("id")] int id, CancellationToken cancellationToken);

        [Patch("/api/{company}/{branchId}/TransferOuts/{id}/MarkAsPending")]
        Task<HttpResponseMessage> MarkAsPendingTransferOut([AliasAs("company")] string company, [AliasAs("branchId")] int branchId, [AliasAs("id")] int id, CancellationToken cancellationToken);
    }
}
