/*
 * Customer ledger reports in three forms, plain, PDF and Excel, each taking CustomerLedgerParams
 * and returning ResponseModel<CustomerLedgerReportItem> with the same signature.
 */
using LorroTix.Models;
using LorroTix.Models.Reports;
using LorroTix.Models.Reports.Parameters;
using System.Threading.Tasks;

namespace LorroTix.Services.Interface
{
    public interface ICustomerLedgerReportService
    {
        Task<ResponseModel<CustomerLedgerReportItem>> CustomerLedgerReport(CustomerLedgerParams model);
        Task<ResponseModel<CustomerLedgerReportItem>> CustomerLedgerReportPdf(CustomerLedgerParams model);
        Task<ResponseModel<CustomerLedgerReportItem>> CustomerLedgerReportExcel(CustomerLedgerParams model);
    }
}
