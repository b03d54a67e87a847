using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using LorroTix.Models.Reports.Parameters;
using Refit;

namespace LorroTix.Api.Interface
{
    /// <summary>
    /// Same layout as the other reports: one parameter object is posted to a plain, a Pdf and an
    /// Excel route, each returning the raw response.
    /// </summary>
    public interface ICustomerBalancesReportEndPoint
    {
        [Post("/api/{company}/{branchId}/Reports/CustomerBalancesReport")]
        Task<HttpResponseMessage> CustomerBalancesReport([Body]  CustomerBalancesParams request, [AliasAs("company")] string company, [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);

        [Post("/api/{company}/{branchId}/Reports/CustomerBalancesReport/Pdf")]
        Task<HttpResponseMessage> CustomerBalancesReportPdf([Body]  CustomerBalancesParams request, [AliasAs("company")] string company, [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);


        [Post("/api/{company}/{branchId}/Reports/CustomerBalancesReport/Excel")]
        Task<HttpResponseMessage> CustomerBalancesReportExcel([Body]  CustomerBalancesParams request, [AliasAs("company")] string company, [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);
    }

}
