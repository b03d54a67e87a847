using Refit;
using LorroTix.Models.Reports.Parameters;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace LorroTix.Api.Interface
{
    /// <summary>
    /// The data, PDF and Excel calls post the same ProductLedgerReportParams; only the route suffix
    /// differs. Each returns the raw response, so the caller checks the status code and reads the
    /// content as a file for the PDF and Excel variants.
    /// </summary>
    public interface IProductLedgerReportEndPoint
    {
        /// <summary>
        /// Get product ledger report
        /// </summary>
        /// <param name="request"></param>
        /// <param name="company"></param>
        /// <param name="branchId"></param>
        /// <returns></returns>
        [Post("/api/{company}/{branchId}/Reports/ProductLedgerReport")]
        Task<HttpResponseMessage> ProductLedgerReport([Body] ProductLedgerReportParams request,
            string company, int branchId, CancellationToken cancellationToken);

        /// <summary>
        /// Get product ledger report in pdf format
        /// </summary>
        /// <param name="request"></param>
        /// <param name="company"></param>
        /// <param name="branchId"></param>
        /// <returns></returns>
        [Post("/api/{company}/{branchId}/Reports/ProductLedgerReport/Pdf")]
        Task<HttpResponseMessage> ProductLedgerReportPdf([Body] ProductLedgerReportParams request,
            string company, int branchId, CancellationToken cancellationToken);


        /// <summary>
        /// Get product ledger report in excel format
        /// </summary>
        /// <param name="request"></param>
        /// <param name="company"></param>
        /// <param name="branchId"></param>
        /// <returns></returns>
        [Post("/api/{company}/{branchId}/Reports/ProductLedgerReport/Excel")]
        Task<HttpResponseMessage> ProductLedgerReportExcel([Body] ProductLedgerReportParams request,
            string company, int branchId, CancellationToken cancellationToken);
    }
}
