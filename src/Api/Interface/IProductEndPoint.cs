/*
 * Declares a Refit client for products in a company and branch. It covers paging, create and edit,
 * proposed numbers, series, default, sale and purchase lists, sale prices, packings, variants,
 * assemblies, custom fields, stock and serial checks, and a fetch keyed by a start time. Each
 * placeholder, in the path or the query, is filled from the parameter with the same name whatever
 * its position. The CancellationToken goes to the HTTP send. Every method returns the unparsed
 * HttpResponseMessage and leaves status checks and deserialization to the caller.
 */
using Refit;
using LorroTix.Models;
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace LorroTix.Api.Interface
{
    public interface IProductEndPoint
    {
        #region --Can work offline

        /// <summary>
        /// Get product paginated
        /// </summary>
        /// <param name="page"></param>
        /// <param name="pageSize"></param>
        /// <param name="orderBy"></param>
        /// <param name="sorting">false is desc, true is asc</param>
        /// <returns></returns>
        [Get("/api/{company}/{branchId}/Products?page={page}&size={pageSize}&orderBy={orderBy}&ascending={sorting}&filter={filter}")]
        Task<HttpResponseMessage> GetProductPaginated(int page, int pageSize, string orderBy, bool sorting, string company, int branchId, string filter,
            CancellationToken cancellationToken);

        [Post("/api/{company}/{branchId}/Products")]
        Task<HttpResponseMessage> AddProduct([Body] Product request, string company, int branchId, CancellationToken cancellationToken);
        

        /// <summary>
        /// Edit carries the id in the path and the Product in the body, while AddProduct sends no
        /// id.
        /// </summary>
        [Put("/api/{company}/{branchId}/Products/{id}")]
        Task<HttpResponseMessage> EditProduct([Body] Product request, int id, string company, int branchId, CancellationToken cancellationToken);
        #endregion

        [Get("/api/{company}/{branchId}/Products/GetProposedNumber")]
        Task<HttpResponseMessage> GetProposedNumber(string company, int branchId, CancellationToken cancellationToken);

        [Get("/api/{company}/{branchId}/Products/GetSeries")]
        Task<HttpResponseMessage> GetSeries(string company, int branchId, CancellationToken cancellationToken);

        [Get("/api/{company}/{branchId}/products/{id}")]
        Task<HttpResponseMessage> GetProduct(string company, int branchId, int id,
            CancellationToken cancellationToken);


        /// <summary>
        /// The parameter order differs from most methods here. Binding is by name, so id goes into
        /// the path and currencyId, date and customerId into the query string.
        /// </summary>
        [Get("/api/{company}/{branchId}/products/{id}/SalePrice?currencyId={currencyId}&date={date}&customerId={customerId}")]
        Task<HttpResponseMessage> GetProductSalePrice(int id, int currencyId, DateTime date, int? customerId, string company, int branchId,
            CancellationToken cancellationToken);

        [Get("/api/{company}/{branchId}/products/ForSale")]
        Task<HttpResponseMessage> GetProductForSale(string company, int branchId,
            CancellationToken cancellationToken);


        [Get("/api/{company}/{branchId}/products/ForPurchase")]
        Task<HttpResponseMessage> GetProductForPurchase(string company, int branchId,
            CancellationToken cancellationToken);

        /// <summary>
        /// GetPackingsBarcode requests the Packings sub-resource of the product given by id.
        /// </summary>
        [Get("/api/{company}/{branchId}/products/{id}/Packings")]
        Task<HttpResponseMessage> GetPackingsBarcode(string company, int branchId,
            int id, CancellationToken cancellationToken);


        [Delete("/api/{company}/{branchId}/products/{id}")]
        Task<HttpResponseMessage> DeleteProduct(string company, int branchId,
            int id, CancellationToken cancellationToken);

        [Get("/api/{company}/{branchId}/products/Default")]
        Task<HttpResponseMessage> GetProductDefault(string company, int branchId,
   CancellationToken cancellationToken);

        /// <summary>
        /// Neither this route nor products/Default takes an id or query values; only company and
        /// branch select the data.
        /// </summary>
        [Get("/api/{company}/{branchId}/products/ForInventory/Default")]
        Task<HttpResponseMessage> GetProductsForInventory(string company, int branchId,
   CancellationToken cancellationToken);

        /// <summary>
        /// start is the only query value here; company and branchId fill the path.
        /// </summary>
        [Get("/api/{company}/{branchId}/products/Updated?start={start}")]
        Task<HttpResponseMessage> Updated(DateTime? start, string company, int branchId,
   CancellationToken cancellationToken);

        /// <summary>
        /// isActive and filter are sent as query values, and unlike the paged lists no page or size
        /// is sent.
        /// </summary>
        [Get("/api/{company}/{branchId}/products/HSCode?isActive={isActive}&filter={filter}")]
        Task<HttpResponseMessage> GetHSCode(string company, int branchId,
            bool isActive, string filter, CancellationToken cancellationToken);


        /// <summary>
        /// Pairs a product id in the path with the same page, size, orderBy, ascending and filter
        /// query values that GetProductPaginated uses.
        /// </summary>
        [Get("/api/{company}/{branchId}/products/{id}/Variants?page={page}&size={pageSize}&orderBy={orderBy}&ascending={sorting}&filter={filter}")]
        Task<HttpResponseMessage> GetProductVariants(int page, int pageSize, string orderBy, bool sorting, string company, int branchId, int id, string filter,
    CancellationToken cancellationToken);

        [Get("/api/{company}/{branchId}/products/{id}/Assemblies")]
        Task<HttpResponseMessage> GetProductAssemblies(string company, int branchId, int id,
CancellationToken cancellationToken);

        [Get("/api/{company}/{branchId}/products/{id}/AssemblyExpenses")]
        Task<HttpResponseMessage> GetProductAssemblyExpense(string company, int branchId, int id,
CancellationToken cancellationToken);

        [Get("/api/{company}/{branchId}/products/CustomFields")]
        Task<HttpResponseMessage> GetProductCustomFields(string company, int branchId, 
            CancellationToken cancellationToken);


        /// <summary>
        /// Both ids are path segments, filled by name: productid comes before LastSellingPrice and
        /// customerid after it.
        /// </summary>
        [Get("/api/{company}/{branchId}/products/{productid}/LastSellingPrice/{customerid}")]
        Task<HttpResponseMessage> GetProductLastSellingPrice(string company, int branchId,
            int? productid, int customerid, CancellationToken cancellationToken);

        /// <summary>
        /// warehouseid and batchid follow ProductStock as path segments, after the productid
        /// segment.
        /// </summary>
        [Get("/api/{company}/{branchId}/products/{productid}/ProductStock/{warehouseid}/{batchid}")]
        Task<HttpResponseMessage> GetProductStock(string company, int branchId,
            int? productid, int warehouseid, int? batchid, CancellationToken cancellationToken);


        /// <summary>
        /// serialNumber is free text placed as a path segment after warehouseid, so Refit escapes
        /// it before building the URL.
        /// </summary>
        [Get("/api/{company}/{branchId}/products/{productid}/IsSerialAvailable/{warehouseid}/{serialNumber}")]
        Task<HttpResponseMessage> ValidateSerialNumber(string company, int branchId,
            int productid, int warehouseid, string serialNumber, CancellationToken cancellationToken);

    }
}
