/*
 * Declares three report calls that share one signature, each taking SaleReturnReportParams and
 * returning a ResponseModel of SaleReturnReportItem, so only the member name separates the Pdf and
 * Excel variants.
 */
using LorroTix.Models;
using LorroTix.Models.Reports;
using LorroTix.Models.Reports.Parameters;
using System.Threading.Tasks;

namespace LorroTix.Services.Interface
{
    public interface ISaleReturnReportService
    {
        Task<ResponseModel<SaleReturnReportItem>> SaleReturnReport(SaleReturnReportParams model);
        Task<ResponseModel<SaleReturnReportItem>> SaleReturnReportPdf(SaleReturnReportParams model);
        Task<ResponseModel<SaleReturnReportItem>> SaleReturnReportExcel(SaleReturnReportParams model);
    }
}
