using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using LorroTix.Models;
using Refit;

namespace LorroTix.Api.Interface
{
    public interface IBankDepositEndPoint
    {
        /// <summary>
        /// Uses the same paging template as bank accounts: pageSize becomes size and sorting
        /// becomes ascending.
        /// </summary>
        [Get("/api/{company}/{branchId}/BankDeposits?page={page}&size={pageSize}&orderBy={orderBy}&ascending={sorting}&filter={filter}")]
        Task<HttpResponseMessage> GetBankDepositPaginated([AliasAs("page")] int page, [AliasAs("pageSize")] int pageSize, [AliasAs("orderBy")] string orderBy, [AliasAs("sorting")] bool sorting, [AliasAs("company")] string company, [AliasAs("branchId")] int branchId, [AliasAs("filter")] string filter, CancellationToken cancellationToken);



        [Post("/api/{company}/{branchId}/BankDeposits")]
        Task<HttpResponseMessage> AddBankDeposit([Body]  BankDeposit request, [AliasAs("company")] string company, [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);

        /// <summary>
        /// The id argument fills the route; the body object's fields do not affect the URL.
        /// </summary>
        [Put("/api/{company}/{branchId}/BankDeposits/{id}")]
        Task<HttpResponseMessage> EditBankDeposit([Body]  BankDeposit request, [AliasAs("id")] int id, [AliasAs("company")] string company, [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);

        /// <summary>
        /// The request carries only company and branchId, with no body.
        /// </summary>
        [Get("/api/{company}/{branchId}/BankDeposits/GetProposedNumber")]
        Task<HttpResponseMessage> GetProposedNumber([AliasAs("company")] string company, [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);

        [Delete("/api/{company}/{branchId}/BankDeposits/{id}")]
        Task<HttpResponseMessage> DeleteBankDeposit([AliasAs("company")] string company, [AliasAs("branchId")] int branchId, [AliasAs("id")] int id, CancellationToken cancellationToken);

    }

}
