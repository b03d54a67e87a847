using Refit;
using LorroTix.Models.Reports.Parameters;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace LorroTix.Api.Interface
{
    /// <summary>
    /// This shares InventoryDetailParams with the inventory detail report, so a field added there
    /// reaches both reports. company and branchId fill the route by parameter name, so renaming
    /// either breaks the binding while reordering arguments does not. The CancellationToken is
    /// never sent; it only aborts the request.
    /// </summary>
    public interface IInventoryDetailWithValueReportEndPoint
    {
        /// <summary>
        /// Get inventory detail with value report
        /// </summary>
        /// <param name="request"></param>
        /// <param name="company"></param>
        /// <param name="branchId"></param>
        /// <returns></returns>
        [Post("/api/{company}/{branchId}/Reports/InventoryDetailWithValueReport")]
        Task<HttpResponseMessage> InventoryDetailWithValueReport([Body] InventoryDetailParams request, string company, int branchId, CancellationToken cancellationToken);

        /// <summary>
        /// Get inventory detail with value report in pdf format
        /// </summary>
        /// <param name="request"></param>
        /// <param name="company"></param>
        /// <param name="branchId"></param>
        /// <returns></returns>
        [Post("/api/{company}/{branchId}/Reports/InventoryDetailWithValueReport/Pdf")]
        Task<HttpResponseMessage> InventoryDetailWithValueReportPdf([Body] InventoryDetailParams request, string company, int branchId, CancellationToken cancellationToken);


        /// <summary>
        /// Get inventory detail with value report in excel format
        /// </summary>
        /// <param name="request"></param>
        /// <param name="company"></param>
        /// <param name="branchId"></param>
        /// <returns></returns>
        [Post("/api/{company}/{branchId}/Reports/InventoryDetailWithValueReport/Excel")]
        Task<HttpResponseMessage> InventoryDetailWithValueReportExcel([Body] InventoryDetailParams request, string company, int branchId, CancellationToken cancellationToken);
    }
}
