/*
 * Declares the Refit routes for warehouses; every method returns the raw HttpResponseMessage, so a
 * caller such as GenericRepository reads the status and body itself. Most routes are scoped by
 * company and branchId, which Refit fills from the aliased parameters, and each takes an optional
 * CancellationToken that Refit passes on to the request.
 */
using Refit;
using LorroTix.Models;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace LorroTix.Api.Interface
{
    /// <summary>
    /// Warehouses belong to branches: the branch routes give the active branch's warehouses, the
    /// company route every warehouse of the company.
    /// </summary>
    public interface IWarehouseEndPoint
    {
        /// <summary>
        /// Refit fills the query placeholders from the arguments as well as the path, so page 2,
        /// pageSize 20 and orderBy "Name" give page=2&amp;size=20&amp;orderBy=Name; the sorting
        /// flag goes out under the name ascending.
        /// </summary>
        [Get("/api/{company}/{branchId}/Warehouses?page={page}&size={pageSize}&orderBy={orderBy}&ascending={sorting}&filter={filter}")]
        Task<HttpResponseMessage> GetWarehousesPaginated(int page, int pageSize, string orderBy, bool sorting, string filter, [AliasAs("company")] string company, [AliasAs("branchId")] int branchId, CancellationToken cancellationToken = default);

        [Get("/api/{company}/{branchId}/Warehouses/Default")]
        Task<HttpResponseMessage> GetWarehouses([AliasAs("company")] string company, [AliasAs("branchId")] int branchId, CancellationToken cancellationToken = default);

        /// <summary>
        /// The same Default suffix as GetWarehouses, but with no branchId segment, so it is not
        /// limited to one branch.
        /// </summary>
        [Get("/api/{company}/Warehouses/Default")]
        Task<HttpResponseMessage> GetAllWarehouses([AliasAs("company")] string company, CancellationToken cancellationToken = default);

        [Get("/api/{company}/{branchId}/Warehouses/{id}")]
        Task<HttpResponseMessage> GetWarehouseById(int? id, [AliasAs("company")] string company, [AliasAs("branchId")] int branchId, CancellationToken cancellationToken = default);

        [Post("/api/{company}/{branchId}/Warehouses")]
        Task<HttpResponseMessage> AddWarehouse([Body] Warehouse model, [AliasAs("company")] string company, [AliasAs("branchId")] int branchId, CancellationToken cancellationToken = default);

        /// <summary>
        /// The warehouse goes in the body and id in the path; nothing in this interface ties the
        /// two together, so the caller must pass a matching pair.
        /// </summary>
        [Put("/api/{company}/{branchId}/Warehouses/{id}")]
        Task<HttpResponseMessage> EditWarehouse([Body] Warehouse model, int? id, [AliasAs("company")] string company, [AliasAs("branchId")] int branchId, CancellationToken cancellationToken = default);

        [Delete("/api/{company}/{branchId}/Warehouses/{id}")]
        Task<HttpResponseMessage> DeleteWarehouse(int id, [AliasAs("company")] string company, [AliasAs("branchId")] int branchId, CancellationToken cancellationToken = default);

        /// <summary>
        /// A PATCH with no body: the server is told which warehouse of the branch to mark, by id
        /// alone.
        /// </summary>
        [Patch("/api/{company}/{branchId}/Warehouses/{id}/MarkAsDefault")]
        Task<HttpResponseMessage> MarkAsDefault(int id, [AliasAs("company")] string company, [AliasAs("branchId")] int branchId, CancellationToken cancellationToken = default);
    }
}
