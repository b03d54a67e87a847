/*
 * Declares a Refit client for the customer invoice report of one company and branch. It offers
 * three POST calls carrying the same CustomerInvoiceParams body to the base, Pdf and Excel routes,
 * and each returns the raw HTTP response unread.
 */
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Refit;
using LorroTix.Models.Reports.Parameters;

namespace LorroTix.Api.Interface
{
    public interface ICustomerInvoiceReportEndPoint
    {
        /// <summary>
        /// The aliased company and branchId fill the route placeholders, and request is serialized
        /// as the body. The Pdf and Excel variants below differ only in path.
        /// </summary>
        [Post("/api/{company}/{branchId}/Reports/CustomerInvoiceReport")]
        Task<HttpResponseMessage> CustomerInvoiceReport([Body] CustomerInvoiceParams request, [AliasAs("company")] string company, [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);

        [Post("/api/{company}/{branchId}/Reports/CustomerInvoiceReport/Pdf")]
        Task<HttpResponseMessage> CustomerInvoiceReportPdf([Body] CustomerInvoiceParams request, [AliasAs("company")] string company, [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);

        [Post("/api/{company}/{branchId}/Reports/CustomerInvoiceReport/Excel")]
        Task<HttpResponseMessage> CustomerInvoiceReportExcel([Body] CustomerInvoiceParams request, [AliasAs("company")] string company, [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);
    }
}
