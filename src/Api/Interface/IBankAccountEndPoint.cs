/*
 * Declares a Refit client for bank accounts within a company branch. It offers a paged listing, a
 * full listing, lookup by id, and create, update and delete calls. Because each method returns
 * HttpResponseMessage, an error status comes back as a response rather than as an exception.
 */
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Refit;
using LorroTix.Models;

namespace LorroTix.Api.Interface
{
    [Headers("Content-Type: application/json")]
    public interface IBankAccountEndPoint
    {
        /// <summary>
        /// The page, pageSize, orderBy, sorting and filter arguments fill the query placeholders,
        /// so each call asks the server for one sorted, filtered page.
        /// </summary>
        [Get("/api/{company}/{branchId}/BankAccounts?page={page}&size={pageSize}&orderBy={orderBy}&ascending={sorting}&filter={filter}")]
        Task<HttpResponseMessage> GetBankAccountPaginated(int page, int pageSize, string orderBy, bool sorting, string company, int branchId,
            string filter, CancellationToken cancellationToken = default);

        [Delete("/api/{company}/{branchId}/BankAccounts/{id}")]
        Task<HttpResponseMessage> DeleteBankAccount(string company, int branchId, int id, CancellationToken cancellationToken = default);

        [Post("/api/{company}/{branchId}/BankAccounts")]
        Task<HttpResponseMessage> AddBankAccount([Body] BankAccount request, string company, int branchId, CancellationToken cancellationToken = default);

        [Get("/api/{company}/{branchId}/BankAccounts")]
        Task<HttpResponseMessage> GetBankAccounts(string company, int branchId, CancellationToken cancellationToken = default);

        /// <summary>
        /// The id in the route names the account to replace, and the body carries its new values.
        /// </summary>
        [Put("/api/{company}/{branchId}/BankAccounts/{id}")]
        Task<HttpResponseMessage> EditBankAccount([Body] BankAccount request, int id, string company, int branchId,
            CancellationToken cancellationToken = default);

        [Get("/api/{company}/{branchId}/BankAccounts/{id}")]
        Task<HttpResponseMessage> GetBankAccountById(string company, int branchId, int id, CancellationToken cancellationToken = default);
    }
}
