using Refit;
using LorroTix.Models;
using LorroTix.Models.Reports.Parameters;
using System.Diagnostics.CodeAnalysis;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using static LorroTix.Api.CustomerRefundReportEndPoint;


namespace LorroTix.Api.Interface
{
    [ExcludeFromCodeCoverage]
    public interface ICustomerRefundReportEndPoint
    {
        /// <summary>
        /// On this GET, Refit writes the properties of CustomerRefundReportParams into the query
        /// string, so new properties become new query keys.
        /// </summary>
        [Get("/v1/SplendidCashManagement/Company/{company}/Branch/{branchId}/CustomerRefund/CustomerRefundReport")]
        Task<HttpResponseMessage> CustomerRefundReport(CustomerRefundReportParams request, string company, int branchId,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// The response body is a PDF file. Read it as bytes or a stream.
        /// </summary>
        [Get("/v1/SplendidCashManagement/Company/{company}/Branch/{branchId}/CustomerRefund/CustomerRefundReportPdf")]
        Task<HttpResponseMessage> CustomerRefundReportPdf(CustomerRefundReportParams request, string company, int branchId,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// The Excel output takes the same parameters as the data and PDF variants.
        /// </summary>
        [Get("/v1/SplendidCashManagement/Company/{company}/Branch/{branchId}/CustomerRefund/CustomerRefundReportExcel")]
        Task<HttpResponseMessage> CustomerRefundReportExcel(CustomerRefundReportParams request, string company, int branchId,
            CancellationToken cancellationToken = default);
    }
}
