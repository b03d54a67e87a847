/*
 * Declares a Refit client for the account ledger report. The same parameter object is POSTed as
 * JSON to three routes under a company and branch, and each call returns the raw HTTP response.
 */
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Refit;
using LorroTix.Models.Reports.Parameters;

namespace LorroTix.Api.Interface
{
    [Headers("Content-Type: application/json")]
    public interface IAccountLedgerReportEndPoint
    {
        [Post("/api/{company}/{branchId}/Reports/AccountLedgerReport")]
        Task<HttpResponseMessage> AccountLedgerReport([Body] AccountLedgerReportParams request, string company, int branchId, CancellationToken cancellationToken = default);

        /// <summary>
        /// Only the path suffix selects PDF or Excel output, and the caller reads that output from
        /// the response.
        /// </summary>
        [Post("/api/{company}/{branchId}/Reports/AccountLedgerReport/Pdf")]
        Task<HttpResponseMessage> AccountLedgerReportPdf([Body] AccountLedgerReportParams request, string company, int branchId, CancellationToken cancellationToken = default);

        [Post("/api/{company}/{branchId}/Reports/AccountLedgerReport/Excel")]
        Task<HttpResponseMessage> AccountLedgerReportExcel([Body] AccountLedgerReportParams request, string company, int branchId, CancellationToken cancellationToken = default);
    }
}
