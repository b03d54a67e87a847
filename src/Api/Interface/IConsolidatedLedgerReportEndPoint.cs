using LorroTix.Models.Reports.Parameters;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace LorroTix.Api.Interface
{

    public partial interface IConsolidatedLedgerReportEndPoint
    {
        /// <summary>
        /// All three report calls take identical arguments. Only the method called decides whether
        /// data, PDF or spreadsheet comes back.
        /// </summary>
        Task<HttpResponseMessage> ConsolidatedLedgerReport(ConsolidatedLedgerParams request, string company, int branchId, CancellationToken cancellationToken);
        Task<HttpResponseMessage> ConsolidatedLedgerReportPdf(ConsolidatedLedgerParams request, string company, int branchId, CancellationToken cancellationToken);
        Task<HttpResponseMessage> ConsolidatedLedgerReportExcel(ConsolidatedLedgerParams request, string company, int branchId, CancellationToken cancellationToken);
    }

}
