/*
 * Declares purchase invoice calls wrapped in ResponseModel. The payload is PurchaseInvoice except
 * for GetSeries (string), CreatePurchasesReturnFromInvoice (PurchaseReturn), and the pending and
 * void status calls (object).
 */
using LorroTix.Models;
using System.Threading.Tasks;

namespace LorroTix.Services.Interface
{
    public interface IPurchaseInvoiceService
    {
        /// <summary>
        /// Takes the same five-argument list shape as the other GetAll calls.
        /// </summary>
        Task<ResponseModel<PurchaseInvoice>> GetAllPurchaseInvoice(int page, int PageSize, string orderBy, bool ascsorting, string filter);
        Task<ResponseModel<PurchaseInvoice>> DeletePurchaseInvoices(int Id);
        Task<ResponseModel<PurchaseInvoice>> GetProposedNumber();
        Task<ResponseModel<string>> GetSeries();
        /// <summary>
        /// Takes a PurchaseInvoice instance rather than an int, unlike the delete and status calls,
        /// which take Id.
        /// </summary>
        Task<ResponseModel<PurchaseInvoice>> GetPurchaseInvoiceById(PurchaseInvoice model);
        Task<ResponseModel<PurchaseInvoice>> AddPurchaseInvoice(PurchaseInvoice model);
        Task<ResponseModel<PurchaseInvoice>> EditPurchaseInvoice(PurchaseInvoice model);
        /// <summary>
        /// allowOutOfStock and allowCreditLimit are both bool and both default to false. Positional
        /// arguments in the wrong order still compile, so named arguments keep them straight.
        /// </summary>
        Task<ResponseModel<PurchaseInvoice>> AddAndApprovePurchaseInvoice(PurchaseInvoice model, bool allowOutOfStock = false, bool allowCreditLimit = false);
        Task<ResponseModel<PurchaseInvoice>> UpdateAndApprovePurchaseInvoice(PurchaseInvoice model, bool allowOutOfStock = false, bool allowCreditLimit = false);
        /// <summary>
        /// The revise call takes the same two optional flags, in the same order, as the add and
        /// update calls.
        /// </summary>
        Task<ResponseModel<PurchaseInvoice>> RevisePurchaseInvoice(PurchaseInvoice model, bool allowOutOfStock = false, bool allowCreditLimit = false);
        Task<ResponseModel<object>> MarkAsPendingPurchaseInvoice(int Id);
        /// <summary>
        /// Returns a typed PurchaseInvoice, as MarkAsSentPurchaseInvoice does, while the pending
        /// and void calls return object.
        /// </summary>
        Task<ResponseModel<PurchaseInvoice>> MarkAsApprovedPurchaseInvoice(int Id, bool allowOutOfStock = false, bool allowCreditLimit = false);
        Task<ResponseModel<PurchaseInvoice>> MarkAsSentPurchaseInvoice(int Id);
        Task<ResponseModel<object>> MarkAsVoidPurchaseInvoice(int Id);
        /// <summary>
        /// Produces a PurchaseReturn payload from an invoice Id, not a PurchaseInvoice.
        /// </summary>
        Task<ResponseModel<PurchaseReturn>> CreatePurchasesReturnFromInvoice(int Id);
    }
}
