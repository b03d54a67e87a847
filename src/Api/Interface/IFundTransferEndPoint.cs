/*
 * Declares the Refit contract for branch-scoped fund transfers under the FundsTransfer route: a
 * paged list, create, edit, delete and a proposed-number lookup. Unlike the expense and inventory
 * contracts, it has no single-record GET, series lookup or approval calls. Each method returns the
 * raw HttpResponseMessage, so the caller checks the status and reads the body.
 */
using Refit;
using LorroTix.Models;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace LorroTix.Api.Interface
{
    public interface IFundTransferEndPoint
    {

        /// <summary>
        /// The path uses the plural FundsTransfer form, and the paging arguments map as elsewhere,
        /// with pageSize sent as size and sorting as ascending.
        /// </summary>
        [Get("/api/{company}/{branchId}/FundsTransfer?page={page}&size={pageSize}&orderBy={orderBy}&ascending={sorting}&filter={filter}")]
        Task<HttpResponseMessage> GetFundTransferPaginated([AliasAs("page")] int page,
                                                             [AliasAs("pageSize")] int pageSize,
                                                             [AliasAs("orderBy")] string orderBy,
                                                             [AliasAs("sorting")] bool sorting,
                                                             [AliasAs("company")] string company,
                                                             [AliasAs("branchId")] int branchId,
                                                             [AliasAs("filter")] string filter,
                                                             CancellationToken cancellationToken);
        /// <summary>
        /// The FundTransfer model is serialized into the body, while company and branchId only
        /// build the route.
        /// </summary>
        [Post("/api/{company}/{branchId}/FundsTransfer")]
        Task<HttpResponseMessage> AddFundTransfer([Body] FundTransfer request,
                                                    [AliasAs("company")] string company,
                                                    [AliasAs("branchId")] int branchId,
                                                    CancellationToken cancellationToken);
        /// <summary>
        /// The route id picks the transfer to replace and the body carries its values. Refit binds
        /// by name, so the id-before-company parameter order does not matter.
        /// </summary>
        [Put("/api/{company}/{branchId}/FundsTransfer/{id}")]
        Task<HttpResponseMessage> EditFundTransfer([Body] FundTransfer request,
                                                     [AliasAs("id")] int id,
                                                    [AliasAs("company")] string company,
                                                    [AliasAs("branchId")] int branchId,
                                                    CancellationToken cancellationToken);
        /// <summary>
        /// Sends a bodiless GET scoped only by company and branch.
        /// </summary>
        [Get("/api/{company}/{branchId}/FundsTransfer/GetProposedNumber")]
        Task<HttpResponseMessage> GetProposedNumber([AliasAs("company")] string company,
                                                    [AliasAs("branchId")] int branchId,
                                                    CancellationToken cancellationToken);
        /// <summary>
        /// Sends a bodiless DELETE, where company, branch and id in the route together identify the
        /// transfer.
        /// </summary>
        [Delete("/api/{company}/{branchId}/FundsTransfer/{id}")]
        Task<HttpResponseMessage> DeleteFundTransfer([AliasAs("company")] string company,
                                                     [AliasAs("branchId")] int branchId,
                                                     [AliasAs("id")] int id,
                                                     CancellationToken cancellationToken);
    }
}
