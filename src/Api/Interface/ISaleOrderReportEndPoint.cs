/*
 * Declares the Refit contract for the customer order report. Its three POST calls share one
 * SaleOrderReportParams body and differ only in the route suffix. They return report data, a PDF
 * or an Excel file as raw response content for the caller to read.
 */
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using LorroTix.Models.Reports.Parameters;
using Refit;

namespace LorroTix.Api.Interface
{
    public interface ISaleOrderReportEndPoint
    {
        [Post("/api/{company}/{branchId}/Reports/CustomerOrderReport")]
        Task<HttpResponseMessage> SaleOrderReport(
           [Body] SaleOrderReportParams request,
           string company,
           int branchId,
           CancellationToken cancellationToken);

        [Post("/api/{company}/{branchId}/Reports/CustomerOrderReport/Pdf")]
        Task<HttpResponseMessage> SaleOrderReportPdf(
           [Body] SaleOrderReportParams request,
           string company,
           int branchId,
           CancellationToken cancellationToken);

        [Post("/api/{company}/{branchId}/Reports/CustomerOrderReport/Excel")]
        Task<HttpResponseMessage> SaleOrderReportExcel(
           [Body] SaleOrderReportParams request,
           string company,
           int branchId,
           CancellationToken cancellationToken);

    }
}
