/*
 * Declares a Refit client for customer settlements that has only two calls: a paginated, sorted
 * and filtered list, and delete by id. Both are scoped by company and branch.
 */
using Refit;
using LorroTix.Models;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace LorroTix.Api.Interface
{
    public interface ICustomerSettlementEndPoint
    {
        [Get("/api/{company}/{branchId}/CustomerSettlements?page={page}&size={pageSize}&orderBy={orderBy}&ascending={sorting}&filter={filter}")]
        Task<HttpResponseMessage> GetCustomerSettlementPaginated(int page, int pageSize, string orderBy, bool sorting, string company, int branchId,
            string filter, CancellationToken cancellationToken = default);
        /// <summary>
        /// Only route values are sent: the settlement to remove is identified by the id in the
        /// path, with no body.
        /// </summary>
        [Delete("/api/{company}/{branchId}/CustomerSettlements/{id}")]
        Task<HttpResponseMessage> DeleteCustomerSettlement(string company, int branchId, int id, CancellationToken cancellationToken = default);
    }
}
