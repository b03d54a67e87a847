using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Refit;

namespace LorroTix.Api.Interface
{
    /// <summary>
    /// Sale return routes. Parameters not named in a route template, such as company and branchId,
    /// go out as query-string values. Every call returns the raw response, so callers check the
    /// status code and read the body themselves.
    /// </summary>
    public interface ISaleReturnEndPoint
    {
        [Get("/SaleReturn/paginated")]
        Task<HttpResponseMessage> GetSaleReturnPaginated(int page, int pageSize, string orderBy, bool sorting, string company, int branchId, string filter, CancellationToken cancellationToken);

        [Post("/SaleReturn")]
        Task<HttpResponseMessage> AddSaleReturn(Models.SaleReturn request, string company, int branchId, CancellationToken cancellationToken);

        [Delete("/SaleReturn/{id}")]
        Task<HttpResponseMessage> DeleteSaleReturn(string company, int branchId, int id, CancellationToken cancellationToken);

        [Get("/SaleReturn/proposedNumber")]
        Task<HttpResponseMessage> GetProposedNumber(string company, int branchId, CancellationToken cancellationToken);

        [Get("/SaleReturn/series")]
        Task<HttpResponseMessage> GetSeries(string company, int branchId, CancellationToken cancellationToken);

        [Get("/SaleReturn/{id}")]
        Task<HttpResponseMessage> GetSaleReturnById(string company, int branchId, int id, CancellationToken cancellationToken);

        /// <summary>
        /// The id parameter fills {id} by name, and the [Body] request is serialized into the
        /// request body.
        /// </summary>
        [Put("/SaleReturn/{id}")]
        Task<HttpResponseMessage> EditSaleReturn([Body]Models.SaleReturn request, int id, string company, int branchId, CancellationToken cancellationToken);

        [Post("/SaleReturn/addAndApproveSaleReturn")]
        Task<HttpResponseMessage> AddAndApproveSaleReturn(Models.SaleReturn request, string company, int branchId, CancellationToken cancellationToken);

        [Put("/SaleReturn/updateAndApproveSaleReturn/{id}")]
        Task<HttpResponseMessage> UpdateAndApproveSaleReturn(Models.SaleReturn request, int id, string company, int branchId, CancellationToken cancellationToken);

        /// <summary>
        /// Unlike edit, no id is sent in the route or in the query string.
        /// </summary>
        [Put("/SaleReturn/reviseSaleReturn")]
        Task<HttpResponseMessage> ReviseSaleReturn(Models.SaleReturn request, string company, int branchId, CancellationToken cancellationToken);

        /// <summary>
        /// The four status calls send no body; only the route id selects the return.
        /// </summary>
        [Patch("/SaleReturn/markAsPendingSaleReturn/{id}")]
        Task<HttpResponseMessage> MarkAsPendingSaleReturn(string company, int branchId, int id, CancellationToken cancellationToken);

        [Patch("/SaleReturn/markAsApprovedSaleReturn/{id}")]
        Task<HttpResponseMessage> MarkAsApprovedSaleReturn(string company, int branchId, int id, CancellationToken cancellationToken);

        [Patch("/SaleReturn/markAsSentSaleReturn/{id}")]
        Task<HttpResponseMessage> MarkAsSentSaleReturn(string company, int branchId, int id, CancellationToken cancellationToken);

        [Patch("/SaleReturn/markAsVoidSaleReturn/{id}")]
        Task<HttpResponseMessage> MarkAsVoidSaleReturn(string company, int branchId, int id, CancellationToken cancellationToken);

        [Get("/SaleReturn/pdf/{id}")]
        Task<HttpResponseMessage> GetSaleReturnPdf(string company, int branchId, int id, CancellationToken cancellationToken);
    }
}
