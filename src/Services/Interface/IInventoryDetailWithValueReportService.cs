/*
 * Declares three report calls that take the same parameter and item types as the inventory detail
 * report service. Sharing a model is possible because the two services use identical types.
 */
using LorroTix.Models;
using LorroTix.Models.Reports;
using LorroTix.Models.Reports.Parameters;
using System.Threading.Tasks;

namespace LorroTix.Services.Interface
{
    public interface IInventoryDetailWithValueReportService
    {
        /// <summary>
        /// The result type does not mark this report as different from the plain inventory detail
        /// report.
        /// </summary>
        Task<ResponseModel<InventoryDetailReportItem>> InventoryDetailWithValueReport(InventoryDetailParams model);

        Task<ResponseModel<InventoryDetailReportItem>> InventoryDetailWithValueReportPdf(InventoryDetailParams model);

        Task<ResponseModel<InventoryDetailReportItem>> InventoryDetailWithValueReportExcel(InventoryDetailParams model);
    }
}
