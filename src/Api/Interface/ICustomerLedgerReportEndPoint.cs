/*
 * Declares a Refit client for the customer ledger report, scoped by company and branch in the
 * route. It has three POST calls sharing one CustomerLedgerParams body shape, targeting the base,
 * Pdf and Excel paths, and each returns the HttpResponseMessage for the caller to inspect.
 */
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Refit;
using LorroTix.Models.Reports.Parameters;

namespace LorroTix.Api.Interface
{
    public interface ICustomerLedgerReportEndPoint
    {
        /// <summary>
        /// Refit substitutes the aliased arguments into the route and serializes request as the
        /// body. Cancelling the token abandons the request.
        /// </summary>
        [Post("/api/{company}/{branchId}/Reports/CustomerLedgerReport")]
        Task<HttpResponseMessage> CustomerLedgerReport([Body] CustomerLedgerParams request, [AliasAs("company")] string company, [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);

        [Post("/api/{company}/{branchId}/Reports/CustomerLedgerReport/Pdf")]
        Task<HttpResponseMessage> CustomerLedgerReportPdf([Body] CustomerLedgerParams request, [AliasAs("company")] string company, [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);

        [Post("/api/{company}/{branchId}/Reports/CustomerLedgerReport/Excel")]
        Task<HttpResponseMessage> CustomerLedgerReportExcel([Body] CustomerLedgerParams request, [AliasAs("company")] string company, [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);
    }
}
