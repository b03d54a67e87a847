/*
 * Declares a Refit client that posts a customer delivery report request for one company and branch
 * to three sibling routes: base, Pdf and Excel. Each call hands back the raw HttpResponseMessage
 * for the caller to check and read.
 */
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Refit;
using LorroTix.Models.Reports.Parameters;


namespace LorroTix.Api.Interface
{
    public interface ICustomerDeliveryReportEndPoint
    {
        /// <summary>
        /// Refit fills {company} and {branchId} from the aliased arguments and serializes request
        /// as the body. The token cancels the pending HTTP call.
        /// </summary>
        [Post("/api/{company}/{branchId}/Reports/CustomerDeliveryReport")]
        Task<HttpResponseMessage> CustomerDeliveryReport([Body] CustomerDeliveriesParams request, [AliasAs("company")] string company, [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);

        /// <summary>
        /// This call takes the same parameters as CustomerDeliveryReport, and its route adds the
        /// Pdf segment.
        /// </summary>
        [Post("/api/{company}/{branchId}/Reports/CustomerDeliveryReport/Pdf")]
        Task<HttpResponseMessage> CustomerDeliveryReportPdf([Body] CustomerDeliveriesParams request, [AliasAs("company")] string company, [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);

        [Post("/api/{company}/{branchId}/Reports/CustomerDeliveryReport/Excel")]
        Task<HttpResponseMessage> CustomerDeliveryReportExcel([Body] CustomerDeliveriesParams request, [AliasAs("company")] string company, [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);
    }
}
