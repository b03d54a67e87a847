using Refit;
using LorroTix.Models;
using LorroTix.Models.Reports.Parameters;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace LorroTix.Api.Interface
{
    /// <summary>
    /// Builds the customer return report in three forms from one parameter object. Because these
    /// are POST calls, the parameters travel as the serialized body, not as query keys.
    /// </summary>
    public interface ISaleReturnReportEndPoint
    {
        [Post("/api/{company}/{branchId}/Reports/CustomerReturnReport")]
        Task<HttpResponseMessage> SaleReturnReport([Body] SaleReturnReportParams request, [AliasAs("company")] string company, [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);
        [Post("/api/{company}/{branchId}/Reports/CustomerReturnReport/Pdf")]
        Task<HttpResponseMessage> SaleReturnReportPdf([Body] SaleReturnReportParams request, [AliasAs("company")] string company, [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);
        [Post("/api/{company}/{branchId}/Reports/CustomerReturnReport/Excel")]
        Task<HttpResponseMessage> SaleReturnReportExcel([Body] SaleReturnReportParams request, [AliasAs("company")] string company, [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);
    }
}
