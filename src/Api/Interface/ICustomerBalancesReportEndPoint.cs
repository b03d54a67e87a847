/*
 * Refit client for the customer balances report of one company branch. One CustomerBalancesParams
 * body is posted to the base route or to its /Pdf or /Excel variant.
 */
using LorroTix.Models.Reports.Parameters;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Refit;

namespace LorroTix.Api.Interface
{ 
    public partial interface ICustomerBalancesReportEndPoint
    {
        [Post("/api/{company}/{branchId}/Reports/CustomerBalancesReport")]
        Task<HttpResponseMessage> CustomerBalancesReport([Body] CustomerBalancesParams request, string company, int branchId, CancellationToken cancellationToken);
        /// <summary>
        /// The body and scope match the base report, and only the /Pdf suffix differs.
        /// </summary>
        [Post("/api/{company}/{branchId}/Reports/CustomerBalancesReport/Pdf")]
        Task<HttpResponseMessage> CustomerBalancesReportPdf([Body] CustomerBalancesParams request, string company, int branchId, CancellationToken cancellationToken);
        /// <summary>
        /// Identical to the Pdf call apart from the /Excel suffix. The response is returned unread.
        /// </summary>
        [Post("/api/{company}/{branchId}/Reports/CustomerBalancesReport/Excel")]
        Task<HttpResponseMessage> CustomerBalancesReportExcel([Body] CustomerBalancesParams request, string company, int branchId, CancellationToken cancellationToken);
    }

}
