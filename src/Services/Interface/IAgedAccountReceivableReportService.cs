/*
 * Declares the aged receivables report as on-screen, PDF and Excel calls, all taking
 * AgedAccountReceivableParams and returning ResponseModel of AgedAccountReceivableReportItem.
 */
using System.Threading.Tasks;
using LorroTix.Models;
using LorroTix.Models.Reports;
using LorroTix.Models.Reports.Parameters;

namespace LorroTix.Services.Interface
{
    public interface IAgedAccountReceivableReportService
    {
        Task<ResponseModel<AgedAccountReceivableReportItem>> AgedAccountReceivableReport(AgedAccountReceivableParams model);
        Task<ResponseModel<AgedAccountReceivableReportItem>> AgedAccountReceivableReportPdf(AgedAccountReceivableParams model);
        Task<ResponseModel<AgedAccountReceivableReportItem>> AgedAccountReceivableReportExcel(AgedAccountReceivableParams model);
    }
}
