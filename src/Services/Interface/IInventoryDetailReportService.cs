/*
 * Declares three inventory detail report calls that take the same InventoryDetailParams and return
 * the same ResponseModel<InventoryDetailReportItem>. The method chosen alone picks the output.
 */
using LorroTix.Models;
using LorroTix.Models.Reports;
using LorroTix.Models.Reports.Parameters;
using System.Threading.Tasks;

namespace LorroTix.Services.Interface
{
    public interface IInventoryDetailReportService
    {
        Task<ResponseModel<InventoryDetailReportItem>> InventoryDetailReport(InventoryDetailParams model);

        Task<ResponseModel<InventoryDetailReportItem>> InventoryDetailReportPdf(InventoryDetailParams model);

        Task<ResponseModel<InventoryDetailReportItem>> InventoryDetailReportExcel(InventoryDetailParams model);
    }
}
