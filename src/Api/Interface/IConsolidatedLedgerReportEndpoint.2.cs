using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using LorroTix.Models.Reports.Parameters;
using Refit;

namespace LorroTix.Api.Interface
{
    /// <summary>
    /// Same layout as the other reports: one parameter object is posted to a plain, a Pdf and an
    /// Excel route, each returning the raw response.
    /// </summary>
    public interface IConsolidatedLedgerReportEndPoint
    {
        [Post("/api/{company}/{branchId}/Reports/ConsolidatedLedgerReport")]
        Task<HttpResponseMessage> ConsolidatedLedgerReport([Body]  ConsolidatedLedgerParams request, [AliasAs("company")] string company, [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);

        [Post("/api/{company}/{branchId}/Reports/ConsolidatedLedgerReport/Pdf")]
        Task<HttpResponseMessage> ConsolidatedLedgerReportPdf([Body]  ConsolidatedLedgerParams request, [AliasAs("company")] string company, [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);


        [Post("/api/{company}/{branchId}/Reports/ConsolidatedLedgerReport/Excel")]
        Task<HttpResponseMessage> ConsolidatedLedgerReportExcel([Body]  ConsolidatedLedgerParams request, [AliasAs("company")] string company, [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);
    }

}
