/*
 * Declares three product ledger report calls sharing ProductLedgerReportParams and
 * ResponseModel<ProductLedgerReportItem>.
 */
using LorroTix.Models;
using LorroTix.Models.Reports;
using LorroTix.Models.Reports.Parameters;
using System.Threading.Tasks;

namespace LorroTix.Services.Interface
{
    /// <summary>
    /// Has no access modifier, so the interface is internal and usable only within its own
    /// assembly.
    /// </summary>
    interface IProductLedgerReportServices
    {
        Task<ResponseModel<ProductLedgerReportItem>> ProductLedgerReport(ProductLedgerReportParams model);

        Task<ResponseModel<ProductLedgerReportItem>> ProductLedgerReportPdf(ProductLedgerReportParams model);

        Task<ResponseModel<ProductLedgerReportItem>> ProductLedgerReportExcel(ProductLedgerReportParams model);
    }
}
