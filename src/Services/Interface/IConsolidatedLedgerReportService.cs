/*
 * Three report calls share one ConsolidatedLedgerParams input and one
 * ResponseModel<ConsolidatedLedgerReportItem> result type, so the plain, PDF and Excel variants
 * differ only by which method is called.
 */
using LorroTix.Models;
using LorroTix.Models.Reports;
using LorroTix.Models.Reports.Parameters;
using System.Threading.Tasks;

namespace LorroTix.Services.Interface
{
    public interface IConsolidatedLedgerReportService
    {
        Task<ResponseModel<ConsolidatedLedgerReportItem>> ConsolidatedLedgerReport(ConsolidatedLedgerParams model);
        Task<ResponseModel<ConsolidatedLedgerReportItem>> ConsolidatedLedgerReportPdf(ConsolidatedLedgerParams model);
        Task<ResponseModel<ConsolidatedLedgerReportItem>> ConsolidatedLedgerReportExcel(ConsolidatedLedgerParams model);

    }
}
