using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Refit;
using System.Diagnostics.CodeAnalysis;
using LorroTix.Models.Reports.Parameters;

namespace LorroTix.Api.Interface
{
    /// <summary>
    /// All three post the same parameters; only the path segment picks data, PDF or Excel. Company
    /// and branchId fill the path.
    /// </summary>
    [ExcludeFromCodeCoverage]
    [Headers("Content-Type: application/json")]
    public interface IAccountLedgerReportEndPoint
    {
        [Post("/api/{company}/account-ledger-report/{branchId}")]
        Task<HttpResponseMessage> AccountLedgerReport(AccountLedgerReportParams request, string company, int branchId, CancellationToken cancellationToken = default);

        /// <summary>
        /// PDF and Excel responses are files; read the content as bytes.
        /// </summary>
        [Post("/api/{company}/account-ledger-report/pdf/{branchId}")]
        Task<HttpResponseMessage> AccountLedgerReportPdf(AccountLedgerReportParams request, string company, int branchId, CancellationToken cancellationToken = default);

        [Post("/api/{company}/account-ledger-report/excel/{branchId}")]
        Task<HttpResponseMessage> AccountLedgerReportExcel(AccountLedgerReportParams request, string company, int branchId, CancellationToken cancellationToken = default);
    }
}
