/*
 * Declares the Refit client for the customer refund report. The same CustomerRefundReportParams
 * body is posted to three routes that differ only in their final segment: the base report, Pdf or
 * Excel. Every response is returned as a raw HttpResponseMessage, whose status and content the
 * caller must read.
 */
using Refit;
using LorroTix.Models;
using LorroTix.Models.Reports.Parameters;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;


namespace LorroTix.Api.Interface
{
    public interface ICustomerRefundReportEndPoint
    {
        [Post("/api/{company}/{branchId}/Reports/CustomerRefundReport")]
        Task<HttpResponseMessage> CustomerRefundReport([Body] CustomerRefundReportParams request, string company, int branchId,
            CancellationToken cancellationToken = default);

        [Post("/api/{company}/{branchId}/Reports/CustomerRefundReport/Pdf")]
        Task<HttpResponseMessage> CustomerRefundReportPdf([Body] CustomerRefundReportParams request, string company, int branchId,
            CancellationToken cancellationToken = default);

        [Post("/api/{company}/{branchId}/Reports/CustomerRefundReport/Excel")]
        Task<HttpResponseMessage> CustomerRefundReportExcel([Body] CustomerRefundReportParams request, string company, int branchId,
            CancellationToken cancellationToken = default);
    }
}
