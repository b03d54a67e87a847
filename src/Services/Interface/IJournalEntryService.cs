/*
 * Declares journal entry list, numbering, lookup, add, edit and delete calls. Each returns
 * ResponseModel<JournalEntry>.
 */
using LorroTix.Models;
using System.Threading.Tasks;

namespace LorroTix.Services.Interface
{
    public interface IJournalEntryService
    {
        Task<ResponseModel<JournalEntry>> GetAllJournalEntry(int page, int PageSize, string orderBy, bool ascsorting, string filter);
        /// <summary>
        /// Takes an int id, whereas GetJournalEntryById below takes a whole JournalEntry.
        /// </summary>
        Task<ResponseModel<JournalEntry>> DeleteJournalEntries(int Id);
        Task<ResponseModel<JournalEntry>> GetProposedNumber();
        /// <summary>
        /// Needs a JournalEntry instance, not an int, so callers build or reuse a model to look one
        /// up.
        /// </summary>
        Task<ResponseModel<JournalEntry>> GetJournalEntryById(JournalEntry model);
        Task<ResponseModel<JournalEntry>> AddJournalEntry(JournalEntry model);
        Task<ResponseModel<JournalEntry>> EditJournalEntry(JournalEntry model);

    }
}
