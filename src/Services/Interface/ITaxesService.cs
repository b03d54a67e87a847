/*
 * Declares tax operations: paged listing, sale, purchase and expense tax reads, pulls, lookup,
 * add, edit, delete and a synchronous Save.
 */
using System.Threading.Tasks;
using LorroTix.Models;

namespace LorroTix.Services.Interface
{
    public interface ITaxesService
    {
        Task<ResponseModel<Tax>> GetAllTaxesPaginated(int page, int pageSize, string orderBy, bool ascsorting, string filter);
        Task<ResponseModel<Tax>> GetTaxesInForSale();
        Task<ResponseModel<Tax>> GetTaxesInForSaleAPI();
        Task Pull(FilterModel model);
        Task<ResponseModel<Tax>> GetTaxesOutForPurchaseAPI();
        Task<ResponseModel<Tax>> GetTaxesOutForPurchase();
        Task<ResponseModel<Tax>> GetTaxesExpense();
        Task<ResponseModel<Tax>> DeleteTaxes(int id);
        Task<ResponseModel<Tax>> GetTaxes(int id);
        /// <summary>
        /// Adding takes an AddTaxModel while editing takes a Tax, so the two need different input
        /// shapes.
        /// </summary>
        Task<ResponseModel<Tax>> AddTax(AddTaxModel model);
        Task<ResponseModel<Tax>> EditTax(Tax model);
        /// <summary>
        /// The only synchronous member here, returning void.
        /// </summary>
        void Save(Tax model);
    }
}
