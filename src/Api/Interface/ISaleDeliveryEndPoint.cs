/*
 * Declares a Refit client contract for sale deliveries of one company and branch; Refit generates
 * the implementation and builds each request from the attribute's route template and the method
 * parameters. Every call puts company and branchId into the path and returns the raw
 * HttpResponseMessage, so callers read the status and body themselves. Each method also takes a
 * CancellationToken that is passed along with the request.
 */
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using LorroTix.Models;
using Refit;

namespace LorroTix.Api.Interface
{
    public interface ISaleDeliveryEndPoint
    {
        /// <summary>
        /// Page, pageSize, orderBy, sorting and filter fill the query string named in the template,
        /// and sorting is sent as the ascending value. Refit binds parameters by name, so their
        /// order in the signature need not match the route.
        /// </summary>
        [Get("/api/{company}/{branchId}/SaleDeliveries?page={page}&size={pageSize}&orderBy={orderBy}&ascending={sorting}&filter={filter}")]
        Task<HttpResponseMessage> GetSaleDeliveryPaginated(
            int page,
            int pageSize,
            string orderBy,
            bool sorting,
            string company,
            int branchId,
            string filter,
            CancellationToken cancellationToken);

        /// <summary>
        /// The delivery is serialized as the request body, and no id appears in the route.
        /// </summary>
        [Post("/api/{company}/{branchId}/SaleDeliveries")]
        Task<HttpResponseMessage> AddSaleDelivery(
            [Body] SaleDelivery request,
            string company,
            int branchId,
            CancellationToken cancellationToken);

        [Delete("/api/{company}/{branchId}/SaleDeliveries/{id}")]
        Task<HttpResponseMessage> DeleteSaleDelivery(string company, int branchId, int id, CancellationToken cancellationToken);

        [Get("/api/{company}/{branchId}/SaleDeliveries/GetProposedNumber")]
        Task<HttpResponseMessage> GetProposedNumber(string company, int branchId, CancellationToken cancellationToken);


        [Get("/api/{company}/{branchId}/saleDeliveries/GetSeries")]
        Task<HttpResponseMessage> GetSeries(string company, int branchId, CancellationToken cancellationToken);

        [Get("/api/{company}/{branchId}/SaleDeliveries/{id}")]
        Task<HttpResponseMessage> GetSaleDeliveryById(string company, int branchId, int id, CancellationToken cancellationToken);

        [Put("/api/{company}/{branchId}/SaleDeliveries/{id}")]
        Task<HttpResponseMessage> EditSaleDelivery(
            [Body] SaleDelivery request,
            int id,
            string company,
            int branchId,
            CancellationToken cancellationToken);

        /// <summary>
        /// allowOutOfStock has no placeholder in the template, so Refit appends it as a query
        /// parameter beside the serialized body.
        /// </summary>
        [Post("/api/{company}/{branchId}/SaleDeliveries/SaveAndApprove")]
        Task<HttpResponseMessage> AddAndApproveSaleDelivery(
            [Body] SaleDelivery request,
            bool allowOutOfStock,
            string company,
            int branchId,
            CancellationToken cancellationToken);

        [Put("/api/{company}/{branchId}/SaleDeliveries/{id}/UpdateAndApprove")]
        Task<HttpResponseMessage> UpdateAndApproveSaleDelivery(
            [Body] SaleDelivery request,
            bool allowOutOfStock,
            int id,
            string company,
            int branchId,
            CancellationToken cancellationToken);

        /// <summary>
        /// Unlike the edit and approve calls, this route has no {id}, so the delivery to revise is
        /// identified only by what the body carries.
        /// </summary>
        [Put("/api/{company}/{branchId}/SaleDeliveries/Revise")]
        Task<HttpResponseMessage> ReviseSaleDelivery(
            [Body] SaleDelivery request,
            bool allowOutOfStock,
            string company,
            int branchId,
            CancellationToken cancellationToken);

        /// <summary>
        /// Sends a POST with no body to the SaleInvoice sub-route of delivery {id}.
        /// </summary>
        [Post("/api/{company}/{branchId}/SaleDeliveries/{id}/SaleInvoice")]
        Task<HttpResponseMessage> CreateSaleInvoiceFromInvoice(
            string company,
            int branchId,
            int id,
            CancellationToken cancellationToken);

        [Patch("/api/{company}/{branchId}/SaleDeliveries/{id}/MarkAsVoid")]
        Task<HttpResponseMessage> MarkAsVoidSaleDelivery(
            string company,
            int branchId,
            int id,
            CancellationToken cancellationToken);

        [Patch("/api/{company}/{branchId}/SaleDeliveries/{id}/MarkAsPending")]
        Task<HttpResponseMessage> MarkAsPendingSaleDelivery(
            string company,
            int branchId,
            int id,
            CancellationToken cancellationToken);

    }

}
