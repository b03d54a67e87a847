using Refit;
using LorroTix.Models;
using System.Diagnostics.CodeAnalysis;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using static LorroTix.Api.CustomerSettlementEndPoint;

namespace LorroTix.Api.Interface
{
    /// <summary>
    /// Refit supplies the implementation, so coverage has nothing to measure here.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public interface ICustomerSettlementEndPoint
    {
        /// <summary>
        /// Settlements can only be listed and deleted through this interface. Filter is a required,
        /// escaped path segment like the other paginated routes.
        /// </summary>
        [Get("/v1/SplendidCashManagement/Company/{company}/Branch/{branchId}/CustomerSettlement/GetCustomerSettlementPaginated/{page}/{pageSize}/{orderBy}/{sorting}/{filter}")]
        Task<HttpResponseMessage> GetCustomerSettlementPaginated(int page, int pageSize, string orderBy, bool sorting, string company, int branchId,
            string filter, CancellationToken cancellationToken = default);
        [Delete("/v1/SplendidCashManagement/Company/{company}/Branch/{branchId}/CustomerSettlement/DeleteCustomerSettlement/{id}")]
        Task<HttpResponseMessage> DeleteCustomerSettlement(string company, int branchId, int id, CancellationToken cancellationToken = default);
    }
}
