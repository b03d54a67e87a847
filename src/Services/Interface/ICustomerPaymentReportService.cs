/*
 * The customer payment report has plain, PDF and Excel variants with one shared
 * CustomerPaymentParams input and a ResponseModel<CustomerPaymentReportItem> result.
 */
using LorroTix.Models;
using LorroTix.Models.Reports;
using LorroTix.Models.Reports.Parameters;
using System.Threading.Tasks;

namespace LorroTix.Services.Interface
{
    public interface ICustomerPaymentReportService
    {
        Task<ResponseModel<CustomerPaymentReportItem>> CustomerPaymentReport(CustomerPaymentParams model);
        Task<ResponseModel<CustomerPaymentReportItem>> CustomerPaymentReportPdf(CustomerPaymentParams model);
        Task<ResponseModel<CustomerPaymentReportItem>> CustomerPaymentReportExcel(CustomerPaymentParams model);
    }
}
