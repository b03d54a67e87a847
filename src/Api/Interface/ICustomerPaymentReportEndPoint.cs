/*
 * Declares the Refit client for the customer payment report. One CustomerPaymentParams object is
 * posted as the body to three routes that differ only in their last segment: the base report, Pdf
 * and Excel. Each call returns the raw HttpResponseMessage, so reading the status and the content
 * in whatever form a route returns is left to the caller.
 */
using Refit;
using LorroTix.Models;
using LorroTix.Models.Reports.Parameters;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;


namespace LorroTix.Api.Interface
{
    public interface ICustomerPaymentReportEndPoint
    {
        [Post("/api/{company}/{branchId}/Reports/CustomerPaymentReport")]
        Task<HttpResponseMessage> CustomerPaymentReport([Body] CustomerPaymentParams request, string company, int branchId,
            CancellationToken cancellationToken = default);

        [Post("/api/{company}/{branchId}/Reports/CustomerPaymentReport/Pdf")]
        Task<HttpResponseMessage> CustomerPaymentReportPdf([Body] CustomerPaymentParams request, string company, int branchId,
            CancellationToken cancellationToken = default);

        [Post("/api/{company}/{branchId}/Reports/CustomerPaymentReport/Excel")]
        Task<HttpResponseMessage> CustomerPaymentReportExcel([Body] CustomerPaymentParams request, string company, int branchId,
            CancellationToken cancellationToken = default);
    }
}
