/*
 * Declares a Refit client for bank deposits within a company branch. It offers a paged listing,
 * create, update and delete calls, and a request for a proposed number, each returning the raw
 * response.
 */
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Refit;
using LorroTix.Models;

namespace LorroTix.Api.Interface
{
    [Headers("Content-Type: application/json")]
    public interface IBankDepositEndPoint
    {
        [Get("/api/{company}/{branchId}/BankDeposits?page={page}&size={pageSize}&orderBy={orderBy}&ascending={sorting}&filter={filter}")]
        Task<HttpResponseMessage> GetBankDepositPaginated(int page, int pageSize, string orderBy, bool sorting, string company, int branchId,
            string filter, CancellationToken cancellationToken = default);

        [Post("/api/{company}/{branchId}/BankDeposits")]
        Task<HttpResponseMessage> AddBankDeposit([Body] BankDeposit request, string company, int branchId, CancellationToken cancellationToken = default);

        /// <summary>
        /// Route values bind by parameter name, so the order of id, company and branchId here does
        /// not need to match the path.
        /// </summary>
        [Put("/api/{company}/{branchId}/BankDeposits/{id}")]
        Task<HttpResponseMessage> EditBankDeposit([Body] BankDeposit request, int id, string company, int branchId,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// This call takes only the company and branch, with no body or id, and the number comes
        /// back in the response content.
        /// </summary>
        [Get("/api/{company}/{branchId}/BankDeposits/GetProposedNumber")]
        Task<HttpResponseMessage> GetProposedNumber(string company, int branchId, CancellationToken cancellationToken = default);

        [Delete("/api/{company}/{branchId}/BankDeposits/{id}")]
        Task<HttpResponseMessage> DeleteBankDeposit(string company, int branchId, int id, CancellationToken cancellationToken = default);
    }
}
