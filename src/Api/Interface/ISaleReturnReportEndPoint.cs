using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Refit;

namespace LorroTix.Api.Interface
{
    /// <summary>
    /// The three report calls post the same parameters and differ only in route, which picks data,
    /// PDF or Excel output.
    /// </summary>
    public interface ISaleReturnReportEndPoint
    {
        [Post("/SaleReturnReport")]
        Task<HttpResponseMessage> SaleReturnReport(Models.Reports.Parameters.SaleReturnReportParams request, string company, int branchId, CancellationToken cancellationToken);

        [Post("/SaleReturnReport/pdf")]
        Task<HttpResponseMessage> SaleReturnReportPdf(Models.Reports.Parameters.SaleReturnReportParams request, string company, int branchId, CancellationToken cancellationToken);

        [Post("/SaleReturnReport/excel")]
        Task<HttpResponseMessage> SaleReturnReportExcel(Models.Reports.Parameters.SaleReturnReportParams request, string company, int branchId, CancellationToken cancellationToken);
    }
}
