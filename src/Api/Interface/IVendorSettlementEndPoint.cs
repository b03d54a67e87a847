/*
 * Refit contract for vendor settlements, limited to a paginated listing and a delete under a
 * company and branch. Both return the raw HttpResponseMessage. The paging call maps pageSize to
 * the size query key and sorting to the ascending key.
 */
using LorroTix.Models;
using Refit;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace LorroTix.Api.Interface
{
    public interface IVendorSettlementEndPoint
    {
        [Get("/api/{company}/{branchId}/VendorSettlements?page={page}&size={pageSize}&orderBy={orderBy}&ascending={sorting}&filter={filter}")]
        Task<HttpResponseMessage> GetVendorSettlementPaginated([AliasAs("page")] int page, [AliasAs("pageSize")] int pageSize, [AliasAs("orderBy")] string orderBy, [AliasAs("sorting")] bool sorting,[AliasAs("company")] string company, [AliasAs("branchId")]int branchId, [AliasAs("filter")]string filter, CancellationToken cancellationToken);

        [Delete("/api/{company}/{branchId}/VendorSettlements/{id}")]
        Task<HttpResponseMessage> DeleteVendorSettlement([AliasAs("company")] string company, [AliasAs("branchId")] int branchId, [AliasAs("id")]int id, CancellationToken cancellationToken);
    }
}
