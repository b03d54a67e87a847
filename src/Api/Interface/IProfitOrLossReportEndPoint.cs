using Refit;
using LorroTix.Models.Reports.Parameters;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace LorroTix.Api.Interface
{
    /// <summary>
    /// The methods say ProfitOrLoss but the routes say ProfitAndLossReport. Only the route text
    /// reaches the server, so renaming the methods is safe and changing the route is not.
    /// </summary>
    public interface IProfitOrLossReportEndPoint
    {
        /// <summary>
        /// Get profit or loss Report
        /// </summary>
        /// <param name="request"></param>
        /// <param name="company"></param>
        /// <param name="branchId"></param>
        /// <returns></returns>
        [Post("/api/{company}/{branchId}/Reports/ProfitAndLossReport")]
        Task<HttpResponseMessage> ProfitOrLossReport([Body] ProfitOrLossReportParams request, string company, int branchId, CancellationToken cancellationToken);

        /// <summary>
        /// Get profit or loss Report in pdf format
        /// </summary>
        /// <param name="request"></param>
        /// <param name="company"></param>
        /// <param name="branchId"></param>
        /// <returns></returns>
        [Post("/api/{company}/{branchId}/Reports/ProfitAndLossReport/Pdf")]
        Task<HttpResponseMessage> ProfitOrLossReportPdf([Body] ProfitOrLossReportParams request, string company, int branchId, CancellationToken cancellationToken);

        /// <summary>
        /// Get profit or loss Report in excel format
        /// </summary>
        /// <param name="request"></param>
        /// <param name="company"></param>
        /// <param name="branchId"></param>
        /// <returns></returns>
        [Post("/api/{company}/{branchId}/Reports/ProfitAndLossReport/Excel")]
        Task<HttpResponseMessage> ProfitOrLossReportExcel([Body] ProfitOrLossReportParams request, string company, int branchId, CancellationToken cancellationToken);
    }
}
