using Refit;
using LorroTix.Models;
using LorroTix.Models.Reports.Parameters;
using System.Diagnostics.CodeAnalysis;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using static LorroTix.Api.CustomerPaymentReportEndPoint;


namespace LorroTix.Api.Interface
{
    [ExcludeFromCodeCoverage]
    public interface ICustomerPaymentReportEndPoint
    {
        /// <summary>
        /// request is not a path placeholder, so on a GET Refit flattens its properties into the
        /// query string. Adding a property to CustomerPaymentParams changes the query sent.
        /// </summary>
        [Get("/v1/SplendidCashManagement/Company/{company}/Branch/{branchId}/CustomerPayment/CustomerPaymentReport")]
        Task<HttpResponseMessage> CustomerPaymentReport(CustomerPaymentParams request, string company, int branchId,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// This returns a binary PDF. Read the content as bytes or a stream, not as text.
        /// </summary>
        [Get("/v1/SplendidCashManagement/Company/{company}/Branch/{branchId}/CustomerPayment/CustomerPaymentReportPdf")]
        Task<HttpResponseMessage> CustomerPaymentReportPdf(CustomerPaymentParams request, string company, int branchId,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// This takes the same parameters as the data report, so all three formats stay
        /// interchangeable.
        /// </summary>
        [Get("/v1/SplendidCashManagement/Company/{company}/Branch/{branchId}/CustomerPayment/CustomerPaymentReportExcel")]
        Task<HttpResponseMessage> CustomerPaymentReportExcel(CustomerPaymentParams request, string company, int branchId,
            CancellationToken cancellationToken = default);
    }
}
