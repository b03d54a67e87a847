/*
 * Three POST routes for the vendor ledger report take the same VendorLedgerParams body and differ
 * only in the final path segment: none, /Pdf or /Excel. Returning HttpResponseMessage lets the
 * caller read the response content in whatever form each route sends it.
 */
using LorroTix.Models;
using LorroTix.Models.Reports.Parameters;
using Refit;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace LorroTix.Api.Interface
{
    public interface IVendorLedgerReportEndPoint
    {
        [Post("/api/{company}/{branchId}/Reports/VendorLedgerReport")]
        Task<HttpResponseMessage> VendorLedgerReport([Body] VendorLedgerParams request, [AliasAs("company")] string company, [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);

        [Post("/api/{company}/{branchId}/Reports/VendorLedgerReport/Pdf")]
        Task<HttpResponseMessage> VendorLedgerReportPdf([Body] VendorLedgerParams request, [AliasAs("company")] string company, [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);

        [Post("/api/{company}/{branchId}/Reports/VendorLedgerReport/Excel")]
        Task<HttpResponseMessage> VendorLedgerReportExcel([Body] VendorLedgerParams request, [AliasAs("company")] string company, [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);
    }
}
