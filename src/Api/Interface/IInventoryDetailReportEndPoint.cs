using Refit;
using LorroTix.Models.Reports.Parameters;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace LorroTix.Api.Interface
{
    /// <summary>
    /// All three calls post the same InventoryDetailParams to one report route and differ only by
    /// the /Pdf or /Excel suffix. They return the raw HttpResponseMessage, so Refit raises no
    /// exception on an error status. Callers check the status and read and dispose the content
    /// themselves.
    /// </summary>
    public interface IInventoryDetailReportEndPoint
    {
        /// <summary>
        /// Get inventory detail report
        /// </summary>
        /// <param name="request"></param>
        /// <param name="company"></param>
        /// <param name="branchId"></param>
        /// <returns></returns>
        [Post("/api/{company}/{branchId}/Reports/InventoryDetailReport")]
        Task<HttpResponseMessage> InventoryDetailReport([Body] InventoryDetailParams request, string company, int branchId, CancellationToken cancellationToken);

        /// <summary>
        /// Get inventory detail report in pdf format
        /// </summary>
        /// <param name="request"></param>
        /// <param name="company"></param>
        /// <param name="branchId"></param>
        /// <returns></returns>
        [Post("/api/{company}/{branchId}/Reports/InventoryDetailReport/Pdf")]
        Task<HttpResponseMessage> InventoryDetailReportPdf([Body] InventoryDetailParams request, string company, int branchId, CancellationToken cancellationToken);


        /// <summary>
        /// Get inventory detail report in excel format
        /// </summary>
        /// <param name="request"></param>
        /// <param name="company"></param>
        /// <param name="branchId"></param>
        /// <returns></returns>
        [Post("/api/{company}/{branchId}/Reports/InventoryDetailReport/Excel")]
        Task<HttpResponseMessage> InventoryDetailReportExcel([Body] InventoryDetailParams request, string company, int branchId, CancellationToken cancellationToken);
    }
}
