using LorroTix.Models;
using LorroTix.Models.Reports;
using LorroTix.Models.Reports.Parameters;
using System.Threading.Tasks;

namespace LorroTix.Services.Interface
{
    /// <summary>
    /// The same CustomerRefundReportParams feed all three calls; each response is typed
    /// CustomerRefundReportItem.
    /// </summary>
    public interface ICustomerRefundReportService
    {
        Task<ResponseModel<CustomerRefundReportItem>> CustomerRefundReport(CustomerRefundReportParams model);
        Task<ResponseModel<CustomerRefundReportItem>> CustomerRefundReportPdf(CustomerRefundReportParams model);
        Task<ResponseModel<CustomerRefundReportItem>> CustomerRefundReportExcel(CustomerRefundReportParams model);
    }
}
