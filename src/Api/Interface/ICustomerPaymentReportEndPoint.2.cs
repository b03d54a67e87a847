using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Refit;
using LorroTix.Models.Reports.Parameters;

namespace LorroTix.Api.Interface
{
    /// <summary>
    /// The data, PDF and spreadsheet forms of the payment report all POST the same parameters as
    /// JSON. The raw response is returned, so status and content are read by the caller.
    /// </summary>
    public interface ICustomerPaymentReportEndPoint
    {
        [Post("/api/{company}/{branchId}/Reports/CustomerPaymentReport")]
        Task<HttpResponseMessage> CustomerPaymentReport([Body] CustomerPaymentParams request, [AliasAs("company")] string company, [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);

        [Post("/api/{company}/{branchId}/Reports/CustomerPaymentReport/Pdf")]
        Task<HttpResponseMessage> CustomerPaymentReportPdf([Body] CustomerPaymentParams request, [AliasAs("company")] string company, [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);

        [Post("/api/{company}/{branchId}/Reports/CustomerPaymentReport/Excel")]
        Task<HttpResponseMessage> CustomerPaymentReportExcel([Body] CustomerPaymentParams request, [AliasAs("company")] string company, [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);
    }
}
