/*
 * Declares Refit calls that request the due-invoice report for one company branch in three forms:
 * plain, PDF and Excel. All three POST the same DueInvoiceParams as the body, so one parameter
 * object can drive each endpoint. Only the trailing route segment differs, and each call returns
 * the raw response for the caller to read.
 */
using Refit;
using LorroTix.Models;
using LorroTix.Models.Reports.Parameters;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
namespace LorroTix.Api.Interface
{
    public interface IDueInvoiceReportEndPoint
    {

        /// <summary>
        /// Refit's configured content serializer writes the DueInvoiceParams body, while company
        /// and branchId only shape the route.
        /// </summary>
        [Post("/api/{company}/{branchId}/Reports/DueInvoiceReport")]
        Task<HttpResponseMessage> DueInvoiceReport([Body] DueInvoiceParams request,
                                                    [AliasAs("company")] string company,
                                                    [AliasAs("branchId")] int branchId,
                                                    CancellationToken cancellationToken);
        [Post("/api/{company}/{branchId}/Reports/DueInvoiceReport/Pdf")]
        Task<HttpResponseMessage> DueInvoiceReportPdf([Body] DueInvoiceParams request,
                                                    [AliasAs("company")] string company,
                                                    [AliasAs("branchId")] int branchId,
                                                    CancellationToken cancellationToken);
        [Post("/api/{company}/{branchId}/Reports/DueInvoiceReport/Excel")]
        Task<HttpResponseMessage> DueInvoiceReportExcel([Body] DueInvoiceParams request,
                                                    [AliasAs("company")] string company,
                                                    [AliasAs("branchId")] int branchId,
                                                    CancellationToken cancellationToken);

    }
}
