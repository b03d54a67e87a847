/*
 * Declares three product-wise profit report calls sharing ProductWiseProfitReportParams and
 * ResponseModel<ProductWiseProfitReportItem>. Only the method chosen picks the output.
 */
using LorroTix.Models;
using LorroTix.Models.Reports;
using LorroTix.Models.Reports.Parameters;
using System.Threading.Tasks;

namespace LorroTix.Services.Interface
{
    public interface IProductWiseProfitReportService
    {
        Task<ResponseModel<ProductWiseProfitReportItem>> ProductWiseProfitReport(ProductWiseProfitReportParams model);

        Task<ResponseModel<ProductWiseProfitReportItem>> ProductWiseProfitReportPdf(ProductWiseProfitReportParams model);

        Task<ResponseModel<ProductWiseProfitReportItem>> ProductWiseProfitReportExcel(ProductWiseProfitReportParams model);
    }
}
