using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using LorroTix.Models;
using Refit;


namespace LorroTix.Api.Interface
{
    /// <summary>
    /// Every bank account route is scoped by both company and branchId.
    /// </summary>
    public interface IBankAccountEndPoint
    {
        /// <summary>
        /// pageSize fills the size key and sorting fills ascending. filter comes last in the query
        /// string.
        /// </summary>
        [Get("/api/{company}/{branchId}/BankAccounts?page={page}&size={pageSize}&orderBy={orderBy}&ascending={sorting}&filter={filter}")]
        Task<HttpResponseMessage> GetBankAccountPaginated([AliasAs("page")] int page, [AliasAs("pageSize")] int pageSize, [AliasAs("orderBy")] string orderBy, [AliasAs("sorting")] bool sorting, [AliasAs("company")] string company, [AliasAs("branchId")] int branchId, [AliasAs("filter")] string filter, CancellationToken cancellationToken);

        [Delete("/api/{company}/{branchId}/BankAccounts/{id}")]
        Task<HttpResponseMessage> DeleteBankAccount([AliasAs("company")] string company, [AliasAs("branchId")] int branchId, [AliasAs("id")] int id, CancellationToken cancellationToken);

        [Post("/api/{company}/{branchId}/BankAccounts")]
        Task<HttpResponseMessage> AddBankAccount([Body]  BankAccount request, [AliasAs("company")] string company, [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);

        /// <summary>
        /// This is the unpaginated list for the branch, sent with no query parameters.
        /// </summary>
        [Get("/api/{company}/{branchId}/BankAccounts")]
        Task<HttpResponseMessage> GetBankAccounts([AliasAs("company")] string company, [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);

        /// <summary>
        /// The id argument, not the body, decides which record the PUT targets.
        /// </summary>
        [Put("/api/{company}/{branchId}/BankAccounts/{id}")]
        Task<HttpResponseMessage> EditBankAccount([Body]  BankAccount request, [AliasAs("id")] int id, [AliasAs("company")] string company, [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);

        [Get("/api/{company}/{branchId}/BankAccounts/{id}")]
        Task<HttpResponseMessage> GetBankAccountById( [AliasAs("company")] string company, [AliasAs("branchId")] int branchId, [AliasAs("id")] int id, 
            CancellationToken cancellationToken);


    }

}
