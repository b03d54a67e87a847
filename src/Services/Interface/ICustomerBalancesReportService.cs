/*
 * The customer balances report is offered three ways, plain, PDF and Excel, each taking
 * CustomerBalancesParams and returning ResponseModel<CustomerBalancesReportItem> with identical
 * signatures.
 */
using LorroTix.Models;
using LorroTix.Models.Reports;
using LorroTix.Models.Reports.Parameters;
using System.Threading.Tasks;

namespace LorroTix.Services.Interface
{
    public interface ICustomerBalancesReportService
    {
        Task<ResponseModel<CustomerBalancesReportItem>> CustomerBalancesReport(CustomerBalancesParams model);
        Task<ResponseModel<CustomerBalancesReportItem>> CustomerBalancesReportPdf(CustomerBalancesParams model);
        Task<ResponseModel<CustomerBalancesReportItem>> CustomerBalancesReportExcel(CustomerBalancesParams model);
    }
}
