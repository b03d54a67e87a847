/*
 * Refit client for credit notes within a company branch. It covers a paginated list, create,
 * update by id, delete by id, and fetching a proposed number.
 */
using LorroTix.Models;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Refit;

namespace LorroTix.Api.Interface
{

    public partial interface ICreditNoteEndPoint
    {
        /// <summary>
        /// pageSize fills the size key and sorting fills ascending, because placeholders bind by
        /// parameter name.
        /// </summary>
        [Get("/api/{company}/{branchId}/CreditNotes?page={page}&size={pageSize}&orderBy={orderBy}&ascending={sorting}&filter={filter}")]
        Task<HttpResponseMessage> GetCreditNotePaginated(int page, int pageSize, string orderBy, bool sorting, string company, int branchId, string filter, CancellationToken cancellationToken);

        [Post("/api/{company}/{branchId}/CreditNotes")]
        Task<HttpResponseMessage> AddCreditNote([Body] CreditNote request, string company, int branchId, CancellationToken cancellationToken);

        /// <summary>
        /// The id path segment selects which credit note this PUT targets, and the body supplies
        /// its new content.
        /// </summary>
        [Put("/api/{company}/{branchId}/CreditNotes/{id}")]
        Task<HttpResponseMessage> EditCreditNote([Body] CreditNote request, int id, string company, int branchId, CancellationToken cancellationToken);

        /// <summary>
        /// Takes only the company and branch scope. The proposed number arrives in the response
        /// body for the caller to parse.
        /// </summary>
        [Get("/api/{company}/{branchId}/CreditNotes/GetProposedNumber")]
        Task<HttpResponseMessage> GetProposedNumber(string company, int branchId, CancellationToken cancellationToken);

        /// <summary>
        /// Deletion is chosen by the id segment alone, with no request body.
        /// </summary>
        [Delete("/api/{company}/{branchId}/CreditNotes/{id}")]
        Task<HttpResponseMessage> DeleteCreditNote(string company, int branchId, int id, CancellationToken cancellationToken);
    }

}
