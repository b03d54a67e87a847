/*
 * Declares the Refit contract for the HTTP client that manages transfer-in records for a company
 * and branch. It has the same path, alias, body and raw-response patterns as the sale quotation
 * contract. The approval routes also take an allowOutOfStock flag. That flag has no alias and no
 * placeholder, so Refit sends it in the query string. A further lookup route queries TransferOuts
 * through this resource, with an optional range of ids.
 */
using Refit;
using LorroTix.Models;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace LorroTix.Api.Interface
{
    public interface ITransferInEndPoint
    {
        /// <summary>
        /// The aliases map pageSize to the size key and sorting to the ascending key. The URL order
        /// matters less than the alias names, because placeholders are matched by name and not by
        /// position.
        /// </summary>
        [Get("/api/{company}/{branchId}/TransferIns?page={page}&size={pageSize}&orderBy={orderBy}&ascending={sorting}&filter={filter}")]
        Task<HttpResponseMessage> GetTransferInsPaginated([AliasAs("page")] int page, [AliasAs("pageSize")] int pageSize, [AliasAs("orderBy")] string orderBy, [AliasAs("sorting")] bool sorting, [AliasAs("company")] string company, [AliasAs("branchId")] int branchId, [AliasAs("filter")] string filter, CancellationToken cancellationToken);
        [Delete("/api/{company}/{branchId}/TransferIns/{id}")]
        Task<HttpResponseMessage> DeleteTransferIns([AliasAs("company")] string company, [AliasAs("branchId")] int branchId, [AliasAs("id")] int id, CancellationToken cancellationToken);

        /// <summary>
        /// Like the sale quotation routes of the same name, this sends only company and branch.
        /// </summary>
        [Get("/api/{company}/{branchId}/TransferIns/GetProposedNumber")]
        Task<HttpResponseMessage> GetProposedNumber([AliasAs("company")] string company, [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);
        [Get("/api/{company}/{branchId}/TransferIns/GetSeries")]
        Task<HttpResponseMessage> GetSeries([AliasAs("company")] string company, [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);
        
        /// <summary>
        /// The id goes into the path and the TransferIn into the body. The id in the path is what
        /// selects the record on the server.
        /// </summary>
        [Put("/api/{company}/{branchId}/TransferIns/{id}")]
        Task<HttpResponseMessage> EditTransferIns([Body] TransferIn request, [AliasAs("id")] int id, [AliasAs("company")] string company, [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);
        [Post("/api/{company}/{branchId}/TransferIns")]
        Task<HttpResponseMessage> AddTransferIns([Body] TransferIn request, [AliasAs("company")] string company, [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);
        [Get("/api/{company}/{branchId}/TransferIns/{id}")]
        Task<HttpResponseMessage> GetTransferIns([AliasAs("company")] string company, [AliasAs("branchId")] int branchId, [AliasAs("id")] int id, CancellationToken cancellationToken);

        #region Approval
        /// <summary>
        /// allowOutOfStock is not in the template and has no attribute, so Refit appends it as a
        /// query parameter, giving for example ...SaveAndApprove?allowOutOfStock=….
        /// </summary>
        [Post("/api/{company}/{branchId}/TransferIns/SaveAndApprove")]
        Task<HttpResponseMessage> AddAndApproveTransferIns([Body] TransferIn request, bool allowOutOfStock, [AliasAs("company")] string company, [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);
        [Put("/api/{company}/{branchId}/TransferIns/{id}/UpdateAndApprove")]
        Task<HttpResponseMessage> UpdateAndApproveTransferIns([Body] TransferIn request, bool allowOutOfStock, [AliasAs("id")] int id, [AliasAs("company")] string company, [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);
        /// <summary>
        /// There is no id in the path, so the record to revise is identified only by the body. The
        /// out-of-stock flag travels in the query string as it does in the other approval calls.
        /// </summary>
        [Put("/api/{company}/{branchId}/TransferIns/Revise")]
        Task<HttpResponseMessage> ReviseTransferIns([Body] TransferIn request, bool allowOutOfStock, [AliasAs("company")] string company, [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);
        /// <summary>
        /// This PATCH sends no body. It and MarkAsPending change the state only of the record whose
        /// id is in the path.
        /// </summary>
        [Patch("/api/{company}/{branchId}/TransferIns/{id}/MarkAsVoid")]
        Task<HttpResponseMessage> MarkAsVoidTransferIns([AliasAs("company")] string company, [AliasAs("branchId")] int branchId, [AliasAs("id")] int id, CancellationToken cancellationToken);
        [Patch("/api/{company}/{branchId}/TransferIns/{id}/MarkAsPending")]
        Task<HttpResponseMessage> MarkAsPendingTransferIns([AliasAs("company")] string company, [AliasAs("branchId")] int branchId, [AliasAs("id")] int id, CancellationToken cancellationToken);
        #endregion

        /// <summary>
        /// filter is aliased but has no placeholder in the template, so Refit adds it to the query
        /// string after fromId and toId. fromId and toId are nullable, which lets the caller leave
        /// either end of the range unset.
        /// </summary>
        [Get("/api/{company}/{branchId}/TransferIns/TransferOuts/Default?fromId={fromId}&toId={toId}")]
        Task<HttpResponseMessage> GetTransferOutFilter([AliasAs("company")] string company, [AliasAs("branchId")] int branchId, [AliasAs("filter")] string filter, [AliasAs("fromId")] int? fromId, [AliasAs("toId")] int? toId, CancellationToken cancellationToken);
    }
}
