/*
 * Customer delivery reports come as plain, PDF and Excel calls, all taking
 * CustomerDeliveriesParams and returning ResponseModel<CustomerDeliveriesReportItem>, so switching
 * format means switching method only.
 */
using LorroTix.Models;
using LorroTix.Models.Reports;
using LorroTix.Models.Reports.Parameters;
using System.Threading.Tasks;

namespace LorroTix.Services.Interface
{
    public interface ICustomerDeliveryReportService
    {
        Task<ResponseModel<CustomerDeliveriesReportItem>> CustomerDeliveryReport(CustomerDeliveriesParams model);
        Task<ResponseModel<CustomerDeliveriesReportItem>> CustomerDeliveryReportPdf(CustomerDeliveriesParams model);
        Task<ResponseModel<CustomerDeliveriesReportItem>> CustomerDeliveryReportExcel(CustomerDeliveriesParams model);
    }
}
