using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Refit;
using LorroTix.Models;
using System.Diagnostics.CodeAnalysis;

namespace LorroTix.Api.Interface
{
    /// <summary>
    /// Every route carries company and branchId, so accounts are listed and changed within one
    /// branch.
    /// </summary>
    [ExcludeFromCodeCoverage]
    [Headers("Content-Type: application/json")]
    public interface IBankAccountEndPoint
    {
        /// <summary>
        /// Page, pageSize, orderBy, sorting and filter are not in the route and go in the query
        /// string.
        /// </summary>
        [Get("/api/{company}/bank-account/paginated/{branchId}")]
        Task<HttpResponseMessage> GetBankAccountPaginated(int page, int pageSize, string orderBy, bool sorting, string company, int branchId,
            string filter, CancellationToken cancellationToken = default);

        [Delete("/api/{company}/bank-account/{id}/{branchId}")]
        Task<HttpResponseMessage> DeleteBankAccount(string company, int branchId, int id, CancellationToken cancellationToken = default);

        [Post("/api/{company}/bank-account/add/{branchId}")]
        Task<HttpResponseMessage> AddBankAccount(BankAccount request, string company, int branchId, CancellationToken cancellationToken = default);

        [Get("/api/{company}/bank-account/{branchId}")]
        Task<HttpResponseMessage> GetBankAccounts(string company, int branchId, CancellationToken cancellationToken = default);

        [Put("/api/{company}/bank-account/{id}/{branchId}")]
        Task<HttpResponseMessage> EditBankAccount(BankAccount request, int id, string company, int branchId,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// The single fetch sits under get-by-id; plain bank-account/{branchId} is the list route.
        /// </summary>
        [Get("/api/{company}/bank-account/get-by-id/{id}/{branchId}")]
        Task<HttpResponseMessage> GetBankAccountById(string company, int branchId, int id, CancellationToken cancellationToken = default);
    }
}
