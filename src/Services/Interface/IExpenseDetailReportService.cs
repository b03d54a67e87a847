/*
 * Declares three expense detail report calls that take the same ExpenseDetailParams and return the
 * same ResponseModel<ExpenseDetailReportItem>. Only the method chosen distinguishes the output.
 */
using LorroTix.Models;
using LorroTix.Models.Reports;
using LorroTix.Models.Reports.Parameters;
using System.Threading.Tasks;

namespace LorroTix.Services.Interface
{
    public interface IExpenseDetailReportService
    {
        Task<ResponseModel<ExpenseDetailReportItem>> ExpenseDetailReport(ExpenseDetailParams model);

        Task<ResponseModel<ExpenseDetailReportItem>> ExpenseDetailReportPdf(ExpenseDetailParams model);

        Task<ResponseModel<ExpenseDetailReportItem>> ExpenseDetailReportExcel(ExpenseDetailParams model);
    }
}
