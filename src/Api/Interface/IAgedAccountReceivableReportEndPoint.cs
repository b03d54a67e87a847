using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Refit;
using System.Diagnostics.CodeAnalysis;
using LorroTix.Models.Reports.Parameters;

namespace LorroTix.Api.Interface
{
    /// <summary>
    /// Same parameters posted to data, PDF and Excel paths, scoped by company and branchId in the
    /// path.
    /// </summary>
    [ExcludeFromCodeCoverage]
    [Headers("Content-Type: application/json")]
    public interface IAgedAccountReceivableReportEndPoint
    {
        [Post("/api/{company}/aged-accounts-receivable-report/{branchId}")]
        Task<HttpResponseMessage> AgedAccountReceivableReport(AgedAccountReceivableParams request, string company, int branchId, CancellationToken cancellationToken = default);

        /// <summary>
        /// PDF and Excel bodies are files, to be read as bytes rather than parsed as JSON.
        /// </summary>
        [Post("/api/{company}/aged-accounts-receivable-report/pdf/{branchId}")]
        Task<HttpResponseMessage> AgedAccountReceivableReportPdf(AgedAccountReceivableParams request, string company, int branchId, CancellationToken cancellationToken = default);

        [Post("/api/{company}/aged-accounts-receivable-report/excel/{branchId}")]
        Task<HttpResponseMessage> AgedAccountReceivableReportExcel(AgedAccountReceivableParams request, string company, int branchId, CancellationToken cancellationToken = default);
    }
}
