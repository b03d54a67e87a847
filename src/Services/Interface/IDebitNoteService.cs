/*
 * Debit note operations wrapped in ResponseModel<DebitNote>: a paged, ordered and filtered
 * listing, add and edit, a parameterless proposed-number request, and deletion by integer id.
 */
using LorroTix.Models;
using System.Threading.Tasks;
namespace LorroTix.Services.Interface
{
    public interface IDebitNoteService
    {
        Task<ResponseModel<DebitNote>> GetAllDebitNote(int page, int PageSize, string orderBy, bool ascsorting, string filter);
        Task<ResponseModel<DebitNote>> AddDebitNote(DebitNote model);
        Task<ResponseModel<DebitNote>> EditDebitNote(DebitNote model);
        Task<ResponseModel<DebitNote>> GetProposedNumber();
        Task<ResponseModel<DebitNote>> DeleteDebitNotes(int Id);
    }
}
