/*
 * Declares Refit POST calls for the customer return report of one company and branch. All three
 * send the same SaleReturnReportParams body and differ only in the route suffix: none, /Pdf or
 * /Excel. One parameter object can therefore give the report data or either file export, each as a
 * raw response.
 */
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Refit;

namespace LorroTix.Api.Interface
{
    public interface ISaleReturnReportEndPoint
    {
        [Post("/api/{company}/{branchId}/Reports/CustomerReturnReport")]
        Task<HttpResponseMessage> SaleReturnReport([Body] Models.Reports.Parameters.SaleReturnReportParams request, string company, int branchId, CancellationToken cancellationToken);

        [Post("/api/{company}/{branchId}/Reports/CustomerReturnReport/Pdf")]
        Task<HttpResponseMessage> SaleReturnReportPdf([Body] Models.Reports.Parameters.SaleReturnReportParams request, string company, int branchId, CancellationToken cancellationToken);

        [Post("/api/{company}/{branchId}/Reports/CustomerReturnReport/Excel")]
        Task<HttpResponseMessage> SaleReturnReportExcel([Body] Models.Reports.Parameters.SaleReturnReportParams request, string company, int branchId, CancellationToken cancellationToken);
    }
}
