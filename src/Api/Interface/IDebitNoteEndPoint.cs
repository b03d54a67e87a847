/*
 * Declares Refit routes for debit notes under a company and branch: a paged list, create, update
 * by id, a proposed-number lookup and delete. Add and Edit send a DebitNote as the body, the rest
 * send only path and query values, and all return the raw HttpResponseMessage.
 */
using Refit;
using Newtonsoft.Json;
using LorroTix.Models;
using System.Threading;
using System.Net.Http;
using System.Threading.Tasks;

namespace LorroTix.Api.Interface
{
    public interface IDebitNoteEndPoint
    {
        /// <summary>
        /// Each name in the query template matches a parameter, so Refit fills page, size, orderBy,
        /// ascending (from sorting) and filter. company and branchId go in the path.
        /// </summary>
        [Get("/api/{company}/{branchId}/DebitNotes?page={page}&size={pageSize}&orderBy={orderBy}&ascending={sorting}&filter={filter}")]
        Task<HttpResponseMessage> GetDebitNotePaginated(int page, int pageSize,
                                                 string orderBy, bool sorting, 
                                                 string company, int branchId, string filter, CancellationToken cancellationToken);

        /// <summary>
        /// request is the only complex parameter, so it becomes the body.
        /// </summary>
        [Post("/api/{company}/{branchId}/DebitNotes")]
        Task<HttpResponseMessage> AddDebitNote([Body] DebitNote request, string company, int branchId, CancellationToken cancellationToken);

        /// <summary>
        /// id fills the template and the DebitNote goes in the body.
        /// </summary>
        [Put("/api/{company}/{branchId}/DebitNotes/{id}")]
        Task<HttpResponseMessage> EditDebitNote([Body] DebitNote request, int id, string company, int branchId, CancellationToken cancellationToken);
        
        [Get("/api/{company}/{branchId}/DebitNotes/GetProposedNumber")]
        Task<HttpResponseMessage> GetProposedNumber(string company, int branchId, CancellationToken cancellationToken);

        [Delete("/api/{company}/{branchId}/DebitNotes/{id}")]
        Task<HttpResponseMessage> DeleteDebitNote(string company, int branchId, int id, CancellationToken cancellationToken);
    }
}
