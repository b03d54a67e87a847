/*
 * Refit client for the consolidated ledger report of one company branch. The same
 * ConsolidatedLedgerParams body is posted to three routes: the base route, /Pdf and /Excel. In
 * each, company and branchId fill the path.
 */
using LorroTix.Models.Reports.Parameters;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Refit;

namespace LorroTix.Api.Interface
{

    public partial interface IConsolidatedLedgerReportEndPoint
    {
        [Post("/api/{company}/{branchId}/Reports/ConsolidatedLedgerReport")]
        Task<HttpResponseMessage> ConsolidatedLedgerReport([Body] ConsolidatedLedgerParams request, string company, int branchId, CancellationToken cancellationToken);
        /// <summary>
        /// Same body and scope as the base report, and only the /Pdf suffix differs. The response
        /// is returned unread.
        /// </summary>
        [Post("/api/{company}/{branchId}/Reports/ConsolidatedLedgerReport/Pdf")]
        Task<HttpResponseMessage> ConsolidatedLedgerReportPdf([Body] ConsolidatedLedgerParams request, string company, int branchId, CancellationToken cancellationToken);
        /// <summary>
        /// Same as the Pdf call except for the /Excel suffix.
        /// </summary>
        [Post("/api/{company}/{branchId}/Reports/ConsolidatedLedgerReport/Excel")]
        Task<HttpResponseMessage> ConsolidatedLedgerReportExcel([Body] ConsolidatedLedgerParams request, string company, int branchId, CancellationToken cancellationToken);
    }

}
