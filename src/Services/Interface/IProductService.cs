/*
 * Declares product calls that are mostly ResponseModel-wrapped tasks with a variety of payload
 * types: Product, SalePrice, ProductStock, SerialNumberResult, LastSellingPriceTuple, CustomField,
 * HSCode and string. Pull returns a plain Task, and Save is synchronous.
 */
using LorroTix.Models;
using System;
using System.Threading.Tasks;

namespace LorroTix.Services.Interface
{
    public interface IProductService
    {
        Task<ResponseModel<Product>> GetAllProduct(int page, int PageSize, string orderBy, bool ascsorting, string filter);
        Task<ResponseModel<Product>> GetProposedNumber();
        Task<ResponseModel<string>> GetSeries();
        Task<ResponseModel<Product>> GetProduct(Product model);
        /// <summary>
        /// customerId is nullable while Id and currencyId are not, so callers may pass null for the
        /// customer only.
        /// </summary>
        Task<ResponseModel<SalePrice>> GetProductsSalePrice(int Id, int currencyId, DateTime date, int? customerId);
        Task<ResponseModel<Product>> GetPackingsBarcode(Product model);
        /// <summary>
        /// Callers through this interface that omit filter pass null, because the default is bound
        /// from the declared type at the call site.
        /// </summary>
        Task<ResponseModel<Product>> GetProductForSale(string filter = null);
        Task<ResponseModel<Product>> GetProductForPurchase(string filter = null);
        Task<ResponseModel<Product>> GetProducts();
        Task<ResponseModel<Product>> GetProductForCatelog();
        Task<ResponseModel<Product>> AddProduct(Product model);
        Task<ResponseModel<Product>> EditProduct(Product model);
        Task<ResponseModel<Product>> DeleteProduct(int id);
        Task<ResponseModel<Product>> GetProductDefault();
        Task<ResponseModel<Product>> GetProductsForInventory();
        Task<ResponseModel<Product>> GetProductsByDate(FilterModel filter);
        Task<ResponseModel<Product>> GetProductAssembly(Product model);
        Task<ResponseModel<Product>> GetProductAssemblyExpense(Product model);
        /// <summary>
        /// Adds a leading int id in front of the same five list arguments that GetAllProduct takes.
        /// </summary>
        Task<ResponseModel<Product>> GetAllProductsVaraiant(int id, int page, int PageSize, string orderBy, bool ascsorting, string filter);
        /// <summary>
        /// productid and batchid are nullable, but warehouseid is required.
        /// </summary>
        Task<ResponseModel<ProductStock>> GetProductStock(int? productid, int warehouseid, int? batchid);
        /// <summary>
        /// Needs all three arguments; the serial number is passed as a string.
        /// </summary>
        Task<ResponseModel<SerialNumberResult>> ValidateSerialNumber(int productid, int warehouseid, string serialNumber);
        /// <summary>
        /// productid may be null, while customerid is required.
        /// </summary>
        Task<ResponseModel<LastSellingPriceTuple>> GetProductLastSellingPrice(int? productid, int customerid);
        Task<ResponseModel<CustomField>> GetCustomFields();
        /// <summary>
        /// Returns a Task with no result, so callers can only await completion and read nothing
        /// back.
        /// </summary>
        Task Pull(FilterModel model);
        Task<ResponseModel<HSCode>> GetHSCode(string filter);
        /// <summary>
        /// The only void, non-Task member here, so callers have no result or task to await.
        /// </summary>
        void Save(Product model);

    }
}
