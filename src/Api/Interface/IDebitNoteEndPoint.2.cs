using Refit;
using LorroTix.Models;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace LorroTix.Api.Interface
{
  
        /// <summary>
        /// Refit builds each call from its attributes. Every route is scoped by company and branch.
        /// The raw HttpResponseMessage comes back without throwing on an error status, so callers
        /// must check the status themselves.
        /// </summary>
        public interface IDebitNoteEndPoint
        {
            /// <summary>
            /// Placeholders bind by the AliasAs name, not by argument position. pageSize fills the
            /// size query key and sorting fills ascending.
            /// </summary>
            [Get("/api/{company}/{branchId}/DebitNotes?page={page}&size={pageSize}&orderBy={orderBy}&ascending={sorting}&filter={filter}")]
            Task<HttpResponseMessage> GetDebitNotePaginated([AliasAs("page")] int page,
                                                             [AliasAs("pageSize")] int pageSize,
                                                             [AliasAs("orderBy")] string orderBy,
                                                             [AliasAs("sorting")] bool sorting,
                                                             [AliasAs("company")] string company,
                                                             [AliasAs("branchId")] int branchId,
                                                             [AliasAs("filter")] string filter,
                                                             CancellationToken cancellationToken);
            [Post("/api/{company}/{branchId}/DebitNotes")]
            Task<HttpResponseMessage> AddDebitNote([Body] DebitNote request,
                                                    [AliasAs("company")] string company,
                                                    [AliasAs("branchId")] int branchId,
                                                    CancellationToken cancellationToken);
            [Put("/api/{company}/{branchId}/DebitNotes/{id}")]
            Task<HttpResponseMessage> EditDebitNote([Body] DebitNote request,
                                                     [AliasAs("id")] int id,
                                                     [AliasAs("company")] string company,
                                                     [AliasAs("branchId")] int branchId,
                                                     CancellationToken cancellationToken);
            /// <summary>
            /// This only reads a proposed number for a new debit note in this branch. The GET sends
            /// nothing about the note being written.
            /// </summary>
            [Get("/api/{company}/{branchId}/DebitNotes/GetProposedNumber")]
            Task<HttpResponseMessage> GetProposedNumber([AliasAs("company")] string company,
                                                        [AliasAs("branchId")] int branchId,
                                                         CancellationToken cancellationToken);
            /// <summary>
            /// Here the order is company, branchId, id, but EditDebitNote puts id first. Both are
            /// ints, so swapping them at a call site still compiles.
            /// </summary>
            [Delete("/api/{company}/{branchId}/DebitNotes/{id}")]
            Task<HttpResponseMessage> DeleteDebitNote([AliasAs("company")] string company,
                                                       [AliasAs("branchId")] int branchId,
                                                       [AliasAs("id")] int id,
                                                       CancellationToken cancellationToken);
        }
    
}
