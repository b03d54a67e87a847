/*
 * Declares Refit calls that POST an ExpenseDetailParams body to get the expense-detail report for
 * one company branch, as the plain report, as PDF or as Excel. The three methods differ only in
 * the last route segment, so one parameter object can be passed to any of them. Each returns the
 * raw HttpResponseMessage for the caller to read.
 */
using Refit;
using LorroTix.Models;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
namespace LorroTix.Api.Interface
{

    /// <summary>
    /// Every method here needs both the company name and the numeric branch id to build its route.
    /// </summary>
    public interface IExpenseDetailReportEndPoint
    {
        /// <summary>
        /// The parameter type is written out in full because this file imports only
        /// LorroTix.Models and not its Reports.Parameters namespace.
        /// </summary>
        [Post("/api/{company}/{branchId}/Reports/ExpenseDetailReport")]
        Task<HttpResponseMessage> ExpenseDetailReport([Body] LorroTix.Models.Reports.Parameters.ExpenseDetailParams request,
                                                    [AliasAs("company")] string company,
                                                    [AliasAs("branchId")] int branchId,
                                                    CancellationToken cancellationToken);
        /// <summary>
        /// Takes the same body and route values as the plain call and adds a /Pdf suffix; the
        /// caller reads the returned content from the raw response.
        /// </summary>
        [Post("/api/{company}/{branchId}/Reports/ExpenseDetailReport/Pdf")]
        Task<HttpResponseMessage> ExpenseDetailReportPdf([Body] LorroTix.Models.Reports.Parameters.ExpenseDetailParams request,
                                                    [AliasAs("company")] string company,
                                                    [AliasAs("branchId")] int branchId,
                                                    CancellationToken cancellationToken);
        /// <summary>
        /// Mirrors the PDF call with an /Excel suffix, so switching export format only means
        /// calling a different method with the same arguments.
        /// </summary>
        [Post("/api/{company}/{branchId}/Reports/ExpenseDetailReport/Excel")]
        Task<HttpResponseMessage> ExpenseDetailReportExcel([Body] LorroTix.Models.Reports.Parameters.ExpenseDetailParams request,
                                                    [AliasAs("company")] string company,
                                                    [AliasAs("branchId")] int branchId,
                                                    CancellationToken cancellationToken);

    }
}
