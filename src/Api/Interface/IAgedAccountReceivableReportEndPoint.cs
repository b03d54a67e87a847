/*
 * Declares a Refit client for the aged account receivable report. It POSTs one parameter object as
 * JSON under a company and branch and returns the raw response.
 */
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Refit;
using LorroTix.Models.Reports.Parameters;

namespace LorroTix.Api.Interface
{
    [Headers("Content-Type: application/json")]
    public interface IAgedAccountReceivableReportEndPoint
    {
        [Post("/api/{company}/{branchId}/Reports/AgedAccountReceivableReport")]
        Task<HttpResponseMessage> AgedAccountReceivableReport([Body] AgedAccountReceivableParams request, string company, int branchId, CancellationToken cancellationToken = default);

        /// <summary>
        /// The PDF and Excel routes take the same body and route values as the plain report, and
        /// only the path suffix differs.
        /// </summary>
        [Post("/api/{company}/{branchId}/Reports/AgedAccountReceivableReport/Pdf")]
        Task<HttpResponseMessage> AgedAccountReceivableReportPdf([Body] AgedAccountReceivableParams request, string company, int branchId, CancellationToken cancellationToken = default);

        [Post("/api/{company}/{branchId}/Reports/AgedAccountReceivableReport/Excel")]
        Task<HttpResponseMessage> AgedAccountReceivableReportExcel([Body] AgedAccountReceivableParams request, string company, int branchId, CancellationToken cancellationToken = default);
    }
}
