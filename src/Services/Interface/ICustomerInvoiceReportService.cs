/*
 * Plain, PDF and Excel customer invoice reports share one CustomerInvoiceParams argument and one
 * ResponseModel<CustomerInvoiceReportItem> result, differing only in the method called.
 */
using LorroTix.Models;
using LorroTix.Models.Reports;
using LorroTix.Models.Reports.Parameters;
using System.Threading.Tasks;

namespace LorroTix.Services.Interface
{
    public interface ICustomerInvoiceReportService
    {
        Task<ResponseModel<CustomerInvoiceReportItem>> CustomerInvoiceReport(CustomerInvoiceParams model);
        Task<ResponseModel<CustomerInvoiceReportItem>> CustomerInvoiceReportPdf(CustomerInvoiceParams model);
        Task<ResponseModel<CustomerInvoiceReportItem>> CustomerInvoiceReportExcel(CustomerInvoiceParams model);
    }
}
