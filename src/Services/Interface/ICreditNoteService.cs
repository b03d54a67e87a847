/*
 * Credit note operations wrapped in ResponseModel<CreditNote>: a paged, ordered and filtered
 * listing, add and edit of a model, a parameterless proposed-number request, and deletion by
 * integer id.
 */
using LorroTix.Models;
using System.Threading.Tasks;
namespace LorroTix.Services.Interface
{
    public interface ICreditNoteService
    {
        Task<ResponseModel<CreditNote>> GetAllCreditNote(int page, int PageSize, string orderBy, bool ascsorting, string filter);
        Task<ResponseModel<CreditNote>> AddCreditNote(CreditNote model);
        Task<ResponseModel<CreditNote>> EditCreditNote(CreditNote model);
        Task<ResponseModel<CreditNote>> GetProposedNumber();
        Task<ResponseModel<CreditNote>> DeleteCreditNotes(int Id);
    }
}
