/*
 * Declares three report calls that share one signature. Each takes SaleOrderReportParams and
 * returns a ResponseModel of SaleOrderReportItem. The types alone do not tell the Pdf and Excel
 * variants apart from the plain one.
 */
using LorroTix.Models;
using LorroTix.Models.Reports;
using LorroTix.Models.Reports.Parameters;
using System.Threading.Tasks;

namespace LorroTix.Services.Interface
{
    public interface ISaleOrderReportService
    {
        Task<ResponseModel<SaleOrderReportItem>> SaleOrderReport(SaleOrderReportParams model);
        Task<ResponseModel<SaleOrderReportItem>> SaleOrderReportPdf(SaleOrderReportParams model);
        Task<ResponseModel<SaleOrderReportItem>> SaleOrderReportExcel(SaleOrderReportParams model);
    }
}
