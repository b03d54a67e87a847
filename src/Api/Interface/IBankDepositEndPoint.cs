using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Refit;
using LorroTix.Models;
using System.Diagnostics.CodeAnalysis;

namespace LorroTix.Api.Interface
{
    [ExcludeFromCodeCoverage]
    [Headers("Content-Type: application/json")]
    public interface IBankDepositEndPoint
    {
        /// <summary>
        /// Unlike the bank-account list, branchId is not in this route, so Refit sends it as a
        /// query-string value with paging and filter.
        /// </summary>
        [Get("/api/{company}/bank-deposit/paginated")]
        Task<HttpResponseMessage> GetBankDepositPaginated(int page, int pageSize, string orderBy, bool sorting, string company, int branchId,
            string filter, CancellationToken cancellationToken = default);

        [Post("/api/{company}/bank-deposit/add/{branchId}")]
        Task<HttpResponseMessage> AddBankDeposit(BankDeposit request, string company, int branchId, CancellationToken cancellationToken = default);

        /// <summary>
        /// Arguments bind to route values by name, not position.
        /// </summary>
        [Put("/api/{company}/bank-deposit/{id}/{branchId}")]
        Task<HttpResponseMessage> EditBankDeposit(BankDeposit request, int id, string company, int branchId,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Returns the server's proposed number for a new deposit in this branch.
        /// </summary>
        [Get("/api/{company}/bank-deposit/get-proposed-number/{branchId}")]
        Task<HttpResponseMessage> GetProposedNumber(string company, int branchId, CancellationToken cancellationToken = default);

        [Delete("/api/{company}/bank-deposit/{id}/{branchId}")]
        Task<HttpResponseMessage> DeleteBankDeposit(string company, int branchId, int id, CancellationToken cancellationToken = default);
    }
}
