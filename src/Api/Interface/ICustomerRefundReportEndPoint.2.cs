using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Refit;
using LorroTix.Models.Reports.Parameters;

namespace LorroTix.Api.Interface
{
    /// <summary>
    /// The three refund report routes differ only in their suffix. All POST the same parameters as
    /// JSON, and the raw response is left for the caller to check and read.
    /// </summary>
    public interface ICustomerRefundReportEndPoint
    {
        [Post("/api/{company}/{branchId}/Reports/CustomerRefundReport")]
        Task<HttpResponseMessage> CustomerRefundReport([Body] CustomerRefundReportParams request, [AliasAs("company")] string company, [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);

        [Post("/api/{company}/{branchId}/Reports/CustomerRefundReport/Pdf")]
        Task<HttpResponseMessage> CustomerRefundReportPdf([Body] CustomerRefundReportParams request, [AliasAs("company")] string company, [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);

        [Post("/api/{company}/{branchId}/Reports/CustomerRefundReport/Excel")]
        Task<HttpResponseMessage> CustomerRefundReportExcel([Body] CustomerRefundReportParams request, [AliasAs("company")] string company, [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);
    }
}
