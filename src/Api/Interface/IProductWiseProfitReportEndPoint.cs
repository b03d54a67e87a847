using Refit;
using LorroTix.Models.Reports.Parameters;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace LorroTix.Api.Interface
{
    /// <summary>
    /// All three calls share ProductWiseProfitReportParams and the company and branch route, so the
    /// data, PDF and Excel outputs come from one request shape. An error status comes back as a
    /// response, not an exception, because the return type is HttpResponseMessage.
    /// </summary>
    public interface IProductWiseProfitReportEndPoint
    {
        /// <summary>
        /// Get product wise profit report
        /// </summary>
        /// <param name="request"></param>
        /// <param name="company"></param>
        /// <param name="branchId"></param>
        /// <returns></returns>
        [Post("/api/{company}/{branchId}/Reports/ProductWiseProfitReport")]
        Task<HttpResponseMessage> ProductWiseProfitReport([Body] ProductWiseProfitReportParams request,
            string company, int branchId, CancellationToken cancellationToken);

        /// <summary>
        /// Get product wise profit report in pdf format
        /// </summary>
        /// <param name="request"></param>
        /// <param name="company"></param>
        /// <param name="branchId"></param>
        /// <returns></returns>
        [Post("/api/{company}/{branchId}/Reports/ProductWiseProfitReport/Pdf")]
        Task<HttpResponseMessage> ProductWiseProfitReportPdf([Body] ProductWiseProfitReportParams request,
            string company, int branchId, CancellationToken cancellationToken);


        /// <summary>
        /// Get product wise profit report in excel format
        /// </summary>
        /// <param name="request"></param>
        /// <param name="company"></param>
        /// <param name="branchId"></param>
        /// <returns></returns>
        [Post("/api/{company}/{branchId}/Reports/ProductWiseProfitReport/Excel")]
        Task<HttpResponseMessage> ProductWiseProfitReportExcel([Body] ProductWiseProfitReportParams request,
            string company, int branchId, CancellationToken cancellationToken);
    }
}
