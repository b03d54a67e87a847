/*
 * Declares three profit or loss report calls that take ProfitOrLossReportParams. Each returns a
 * ProfitOrLossResultSet payload rather than a list item type.
 */
using LorroTix.Models;
using LorroTix.Models.Reports;
using LorroTix.Models.Reports.Parameters;
using System.Threading.Tasks;

namespace LorroTix.Services.Interface
{
    public interface IProfitOrLossReportService
    {
        Task<ResponseModel<ProfitOrLossResultSet>> ProfitOrLossReport(ProfitOrLossReportParams model);

        Task<ResponseModel<ProfitOrLossResultSet>> ProfitOrLossReportPdf(ProfitOrLossReportParams model);

        Task<ResponseModel<ProfitOrLossResultSet>> ProfitOrLossReportExcel(ProfitOrLossReportParams model);
    }
}
