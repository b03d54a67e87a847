/*
 * Declares three report calls that take the same DueInvoiceParams and return the same
 * ResponseModel<DueInvoiceReportItem>. The output format depends on which method is called, not on
 * the argument or result type.
 */
using LorroTix.Models;
using LorroTix.Models.Reports;
using LorroTix.Models.Reports.Parameters;
using System.Threading.Tasks;

namespace LorroTix.Services.Interface
{
    public interface IDueInvoiceReportService
    {
        Task<ResponseModel<DueInvoiceReportItem>> DueInvoiceReport(DueInvoiceParams model);

        Task<ResponseModel<DueInvoiceReportItem>> DueInvoiceReportPdf(DueInvoiceParams model);

        Task<ResponseModel<DueInvoiceReportItem>> DueInvoiceReportExcel(DueInvoiceParams model);
    }
}
