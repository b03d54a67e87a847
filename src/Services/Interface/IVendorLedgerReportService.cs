/*
 * Declares three vendor ledger report methods that share one VendorLedgerParams input and one
 * VendorLedgerReportItem response type, named for a plain, PDF and Excel report.
 */
using System.Threading.Tasks;
using LorroTix.Models;
using LorroTix.Models.Reports;
using LorroTix.Models.Reports.Parameters;

namespace LorroTix.Services.Interface
{
    public interface IVendorLedgerReportService
    {
        Task<ResponseModel<VendorLedgerReportItem>> VendorLedgerReport(VendorLedgerParams model);
        Task<ResponseModel<VendorLedgerReportItem>> VendorLedgerReportPdf(VendorLedgerParams model);
        Task<ResponseModel<VendorLedgerReportItem>> VendorLedgerReportExcel(VendorLedgerParams model);
    }
}
