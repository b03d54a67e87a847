/*
 * Declares the account ledger report in three forms, on-screen, PDF and Excel, each taking the
 * same parameters and returning ResponseModel of AccountLedgerReportItem.
 */
using System.Threading.Tasks;
using LorroTix.Models;
using LorroTix.Models.Reports;
using LorroTix.Models.Reports.Parameters;

namespace LorroTix.Services.Interface
{
    public interface IAccountLedgerReportService
    {
        Task<ResponseModel<AccountLedgerReportItem>> AccountLedgerReport(AccountLedgerReportParams model);
        Task<ResponseModel<AccountLedgerReportItem>> AccountLedgerReportPdf(AccountLedgerReportParams model);
        Task<ResponseModel<AccountLedgerReportItem>> AccountLedgerReportExcel(AccountLedgerReportParams model);
    }
}
