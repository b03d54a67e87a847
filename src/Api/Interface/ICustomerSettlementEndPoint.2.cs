using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Refit;
using LorroTix.Models;

namespace LorroTix.Api.Interface
{
    /// <summary>
    /// Only listing and deletion are exposed for settlements. The list query sends sorting as
    /// "ascending" and pageSize as "size".
    /// </summary>
    public interface ICustomerSettlementEndPoint
    {
        [Get("/api/{company}/{branchId}/CustomerSettlements?page={page}&size={pageSize}&orderBy={orderBy}&ascending={sorting}&filter={filter}")]
        Task<HttpResponseMessage> GetCustomerSettlementPaginated(int page, int pageSize, string orderBy, bool sorting, [AliasAs("company")] string company, [AliasAs("branchId")] int branchId, string filter, CancellationToken cancellationToken);

        [Delete("/api/{company}/{branchId}/CustomerSettlements/{id}")]
        Task<HttpResponseMessage> DeleteCustomerSettlement([AliasAs("company")] string company, [AliasAs("branchId")] int branchId, [AliasAs("id")] int id, CancellationToken cancellationToken);
    }
}
