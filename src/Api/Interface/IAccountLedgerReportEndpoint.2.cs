using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using  LorroTix.Models.Reports.Parameters;
using Refit;

namespace LorroTix.Api.Interface
{
    /// <summary>
    /// All three routes post the same parameter object; the Pdf and Excel variants differ only by
    /// route suffix. Each returns the raw HttpResponseMessage, so callers check the status and read
    /// the content themselves.
    /// </summary>
    public interface IAccountLedgerReportEndPoint
    {
        [Post("/api/{company}/{branchId}/Reports/AccountLedgerReport")]
        Task<HttpResponseMessage> AccountLedgerReport( [Body] AccountLedgerReportParams request, [AliasAs("company")] string company, [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);


        [Post("/api/{company}/{branchId}/Reports/AccountLedgerReport/Pdf")]
        Task<HttpResponseMessage> AccountLedgerReportPdf([Body] AccountLedgerReportParams request, [AliasAs("company")] string company, [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);


        [Post("/api/{company}/{branchId}/Reports/AccountLedgerReport/Excel")]
        Task<HttpResponseMessage> AccountLedgerReportExcel( [Body] AccountLedgerReportParams request, [AliasAs("company")] string company, [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);
    }

}
