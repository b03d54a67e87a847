using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using LorroTix.Models;
using Refit;


namespace LorroTix.Api.Interface
{
    public interface ICreditNoteEndPoint
    {
        /// <summary>
        /// pageSize fills the size key and sorting fills ascending, as in the other paginated
        /// lists.
        /// </summary>
        [Get("/api/{company}/{branchId}/CreditNotes?page={page}&size={pageSize}&orderBy={orderBy}&ascending={sorting}&filter={filter}")]
        Task<HttpResponseMessage> GetCreditNotePaginated([AliasAs("page")] int page, [AliasAs("pageSize")] int pageSize, [AliasAs("orderBy")] string orderBy, [AliasAs("sorting")] bool sorting, [AliasAs("company")] string company, [AliasAs("branchId")] int branchId, [AliasAs("filter")] string filter, CancellationToken cancellationToken);

        [Post("/api/{company}/{branchId}/CreditNotes")]
        Task<HttpResponseMessage> AddCreditNote([Body]  CreditNote request, [AliasAs("company")] string company, [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);

        /// <summary>
        /// The id argument fills the route; the body does not affect the URL.
        /// </summary>
        [Put("/api/{company}/{branchId}/CreditNotes/{id}")]
        Task<HttpResponseMessage> EditCreditNote([Body]  CreditNote request, [AliasAs("id")] int id, [AliasAs("company")] string company, [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);

        /// <summary>
        /// The request carries only company and branchId, with no body.
        /// </summary>
        [Get("/api/{company}/{branchId}/CreditNotes/GetProposedNumber")]
        Task<HttpResponseMessage> GetProposedNumber([AliasAs("company")] string company, [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);


        [Delete("/api/{company}/{branchId}/CreditNotes/{id}")]
        Task<HttpResponseMessage> DeleteCreditNote([AliasAs("company")] string company, [AliasAs("branchId")] int branchId, [AliasAs("id")] int id, CancellationToken cancellationToken);

    }

}
