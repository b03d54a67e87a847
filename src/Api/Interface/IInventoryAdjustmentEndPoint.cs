/*
 * Declares the Refit contract for branch-scoped inventory adjustments under the
 * inventoryAdjustments route. It covers paging, single fetch, create, edit, delete,
 * proposed-number and series lookups, plus approve, revise, void and pending transitions. Approval
 * calls take an allowOutOfStock flag that reaches the server as a query parameter, either through
 * an explicit template slot or by Refit's rule for unbound parameters. Every call carries company
 * and branchId and returns the raw HttpResponseMessage for the caller to inspect.
 */
using Refit;
using LorroTix.Models;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace LorroTix.Api.Interface
{
    public interface IInventoryAdjustmentEndPoint
    {
        /// <summary>
        /// pageSize fills the size key and sorting the ascending key, while page, orderBy and
        /// filter keep their names.
        /// </summary>
        [Get("/api/{company}/{branchId}/inventoryAdjustments?page={page}&size={pageSize}&orderBy={orderBy}&ascending={sorting}&filter={filter}")]
        Task<HttpResponseMessage> GetInventoryAdjustmentsPaginated([AliasAs("page")] int page,
                                                             [AliasAs("pageSize")] int pageSize,
                                                             [AliasAs("orderBy")] string orderBy,
                                                             [AliasAs("sorting")] bool sorting,
                                                             [AliasAs("company")] string company,
                                                             [AliasAs("branchId")] int branchId,
                                                             [AliasAs("filter")] string filter,
                                                             CancellationToken cancellationToken);
        /// <summary>
        /// Sends a bodiless DELETE addressed only by company, branch and id.
        /// </summary>
        [Delete("/api/{company}/{branchId}/inventoryAdjustments/{id}")]
        Task<HttpResponseMessage> DeleteInventoryAdjustments([AliasAs("company")] string company,
                                                                 [AliasAs("branchId")] int branchId,
                                                                 [AliasAs("id")] int id,
                                                                 CancellationToken cancellationToken);
        /// <summary>
        /// Sends a bodiless GET scoped by company and branch, like its counterpart on the expense
        /// contract.
        /// </summary>
        [Get("/api/{company}/{branchId}/inventoryAdjustments/GetProposedNumber")]
        Task<HttpResponseMessage> GetProposedNumber([AliasAs("company")] string company,
                                                    [AliasAs("branchId")] int branchId,
                                                    CancellationToken cancellationToken);
        /// <summary>
        /// Mirrors GetProposedNumber: same route prefix, same two values and no body.
        /// </summary>
        [Get("/api/{company}/{branchId}/inventoryAdjustments/GetSeries")]
        Task<HttpResponseMessage> GetSeries([AliasAs("company")] string company,
                                                    [AliasAs("branchId")] int branchId,
                                                    CancellationToken cancellationToken);
        /// <summary>
        /// The route id selects the adjustment, and the InventoryAdjustment body holds its
        /// replacement values.
        /// </summary>
        [Put("/api/{company}/{branchId}/inventoryAdjustments/{id}")]
        Task<HttpResponseMessage> EditInventoryAdjustment([Body] InventoryAdjustment request,
                                                             [AliasAs("id")] int id,
                                                            [AliasAs("company")] string company,
                                                            [AliasAs("branchId")] int branchId,
                                                            CancellationToken cancellationToken);
        /// <summary>
        /// A plain create with no out-of-stock flag, unlike AddAndApproveInventoryAdjustment.
        /// </summary>
        [Post("/api/{company}/{branchId}/inventoryAdjustments")]
        Task<HttpResponseMessage> AddInventoryAdjustment([Body] InventoryAdjustment request,
                                                            [AliasAs("company")] string company,
                                                             [AliasAs("branchId")] int branchId,
                                                              CancellationToken cancellationToken);
        /// <summary>
        /// Fetches one adjustment; the parameter order company, branchId, id matches the route.
        /// </summary>
        [Get("/api/{company}/{branchId}/inventoryAdjustments/{id}")]
        Task<HttpResponseMessage> GetInventoryAdjustment([AliasAs("company")] string company,
                                                           [AliasAs("branchId")] int branchId,
                                                           [AliasAs("id")] int id,
                                                          CancellationToken cancellationToken);
        #region Save And Approve
        /// <summary>
        /// The flag is bound explicitly: the outofstock alias fills the template slot, so the query
        /// key is allowOutOfStock. For example, a call with true goes to
        /// .../SaveAndApprove?allowOutOfStock=True.
        /// </summary>
        [Post("/api/{company}/{branchId}/inventoryAdjustments/SaveAndApprove?allowOutOfStock={outofstock}")]
        Task<HttpResponseMessage> AddAndApproveInventoryAdjustment([Body] InventoryAdjustment request,
                                                                    [AliasAs("outofstock")] bool allowOutOfStock,
                                                                    [AliasAs("company")] string company,
                                                                    [AliasAs("branchId")] int branchId,
                                                                    CancellationToken cancellationToken);
        /// <summary>
        /// Here allowOutOfStock has no alias and no template slot, so Refit appends it as a query
        /// parameter under its own name. The key sent is therefore again allowOutOfStock, matching
        /// AddAndApprove.
        /// </summary>
        [Put("/api/{company}/{branchId}/inventoryAdjustments/{id}/UpdateAndApprove")]
        Task<HttpResponseMessage> UpdateAndApproveInventoryAdjustment([Body] InventoryAdjustment request,
                                                                       bool allowOutOfStock,
                                                                       [AliasAs("id")] int id,
                                                                      [AliasAs("company")] string company,
                                                                    [AliasAs("branchId")] int branchId,
                                                                      CancellationToken cancellationToken);
        /// <summary>
        /// The route has no id, so the adjustment being revised is identified only by the body, and
        /// the flag is sent as an unbound query parameter.
        /// </summary>
        [Put("/api/{company}/{branchId}/inventoryAdjustments/Revise")]
        Task<HttpResponseMessage> ReviseInventoryAdjustment([Body] InventoryAdjustment request,
                                                                       bool allowOutOfStock,
                                                                      [AliasAs("company")] string company,
                                                                    [AliasAs("branchId")] int branchId,
                                                                     CancellationToken cancellationToken);
        /// <summary>
        /// Sends a PATCH with no body and no out-of-stock flag; the route alone selects the
        /// adjustment and the path names the status change.
        /// </summary>
        [Patch("/api/{company}/{branchId}/inventoryAdjustments/{id}/MarkAsVoid")]
        Task<HttpResponseMessage> MarkAsVoidInventoryAdjustment([AliasAs("company")] string company,
                                                                 [AliasAs("branchId")] int branchId,
                                                                 [AliasAs("id")] int id,
                                                                   CancellationToken cancellationToken);
        /// <summary>
        /// Has the same bodiless shape as the void call and differs only in the final segment.
        /// </summary>
        [Patch("/api/{company}/{branchId}/inventoryAdjustments/{id}/MarkAsPending")]
        Task<HttpResponseMessage> MarkAsPendingInventoryAdjustment([AliasAs("company")] string company,
                                                                 [AliasAs("branchId")] int branchId,
                                                                 [AliasAs("id")] int id,
                                                                   CancellationToken cancellationToken);
        #endregion



    }
}
