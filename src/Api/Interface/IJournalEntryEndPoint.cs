/*
 * Declares a Refit client for journal entries in one company and branch: a filtered, sorted page
 * of entries, one entry by id, a proposed number, and adding, editing and deleting entries. Refit
 * builds the implementation at runtime. It fills each {placeholder} in the route from the method
 * parameter with the same name and serializes any [Body] argument as the request content. Every
 * call returns the raw HttpResponseMessage, so callers must check the status code and read the
 * content themselves.
 */
using Refit;
using LorroTix.Models;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace LorroTix.Api.Interface
{
    public interface IJournalEntryEndPoint
    {
        #region --Can work offline

        /// <summary>
        /// Get JournalEntry paginated
        /// </summary>
        /// <param name="page"></param>
        /// <param name="pageSize"></param>
        /// <param name="orderBy"></param>
        /// <param name="sorting">false is desc, true is asc</param>
        /// <returns></returns>
        [Get("/api/{company}/{branchId}/JournalEntries?page={page}&size={pageSize}&orderBy={orderBy}&ascending={sorting}&filter={filter}")]
        Task<HttpResponseMessage> GetJournalEntryPaginated(int page, int pageSize, string orderBy, bool sorting, string company, int branchId, string filter,
            CancellationToken cancellationToken);

        /// <summary>
        /// Deletes by id; success or failure shows only in the status of the returned response.
        /// </summary>
        [Delete("/api/{company}/{branchId}/JournalEntries/{id}")]
        Task<HttpResponseMessage> DeleteJournalEntry(string company, int branchId, int id, CancellationToken cancellationToken);

        [Post("/api/{company}/{branchId}/JournalEntries")]
        Task<HttpResponseMessage> AddJournalEntry([Body] JournalEntry request, string company, int branchId, CancellationToken cancellationToken);

        #endregion

        [Get("/api/{company}/{branchId}/JournalEntries/GetProposedNumber")]
        Task<HttpResponseMessage> GetProposedNumber(string company, int branchId, CancellationToken cancellationToken);

        /// <summary>
        /// Shares its route with EditJournalEntry and DeleteJournalEntry; only the HTTP verb tells
        /// the three apart.
        /// </summary>
        [Get("/api/{company}/{branchId}/JournalEntries/{id}")]
        Task<HttpResponseMessage> GetJournalEntryById(string company, int branchId, int id, CancellationToken cancellationToken);

        /// <summary>
        /// Edit a JournalEntry
        /// </summary>
        /// <param name="request"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        [Put("/api/{company}/{branchId}/JournalEntries/{id}")]
        Task<HttpResponseMessage> EditJournalEntry([Body] JournalEntry request, int id, string company, int branchId, CancellationToken cancellationToken);
    }
}
