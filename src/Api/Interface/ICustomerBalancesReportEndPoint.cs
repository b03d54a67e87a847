using LorroTix.Models.Reports.Parameters;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace LorroTix.Api.Interface
{ 
    public partial interface ICustomerBalancesReportEndPoint
    {
        /// <summary>
        /// Same argument list for data, PDF and spreadsheet. The method called picks the format
        /// returned.
        /// </summary>
        Task<HttpResponseMessage> CustomerBalancesReport(CustomerBalancesParams request, string company, int branchId, CancellationToken cancellationToken);
        Task<HttpResponseMessage> CustomerBalancesReportPdf(CustomerBalancesParams request, string company, int branchId, CancellationToken cancellationToken);
        Task<HttpResponseMessage> CustomerBalancesReportExcel(CustomerBalancesParams request, string company, int branchId, CancellationToken cancellationToken);
    }

}
