/*
 * Requests the due invoice report from the remote report API in three forms: data rows, PDF and
 * Excel. Each call posts the DueInvoiceParams with the active company and branch, and registers
 * the cancellation source under the request's Id. The repository then reads the POST reply. The
 * data form reads a list of DueInvoiceReportItem, while the PDF and Excel forms read a single
 * DueInvoiceReportItem.
 */
using System.Net.Http;
using LorroTix.Api.Core;
using LorroTix.Api.Interface;
using LorroTix.Enumerations;
using LorroTix.Models;
using LorroTix.Services.Interface;
using LorroTix.Models.Reports;
using Newtonsoft.Json;
using LorroTix.Models.Reports.Parameters;
using System.Threading.Tasks;
using System.Threading;

namespace LorroTix.Services
{
    public class DueInvoiceReportService : IDueInvoiceReportService
    {
        private readonly IGenericRepository _genericRepository;
        private readonly ISettingsService _settingsService;
        /// <summary>
        /// Created per service instance in the constructor; all three report calls go through it.
        /// </summary>
        private readonly ApiManager<IDueInvoiceReportEndPoint> ReportEndPoint;

        public DueInvoiceReportService(IGenericRepository genericRepository, ISettingsService settingsService)
        {
            _genericRepository = genericRepository;
            _settingsService = settingsService;
            ReportEndPoint = new ApiManager<IDueInvoiceReportEndPoint>();
        }

        /// <summary>
        /// ReturnType.ModelList makes the repository fill the response's list of items rather than
        /// a single model.
        /// </summary>
        public async Task<ResponseModel<DueInvoiceReportItem>> DueInvoiceReport(DueInvoiceParams model)
        {
            var cancellationTokenSource = new CancellationTokenSource();
            var httpResponse = ReportEndPoint.RemoteRequestAsync<HttpResponseMessage>(ReportEndPoint.api.GetApi().DueInvoiceReport(model,_settingsService.ActiveCompanySetting,_settingsService.BranchIdSetting, cancellationTokenSource.Token));
            // The source is stored before the await, so it is held under this request's Id while
            // the report is produced.
            ReportEndPoint.runningTasks.Add(httpResponse.Id, cancellationTokenSource);

            var output = JsonConvert.SerializeObject(model);

            return await _genericRepository.PostAsync<DueInvoiceReportItem>(httpResponse, ReturnType.ModelList);
        }

        /// <summary>
        /// ReturnType.Model means one item comes back, not a list. The same params type is sent as
        /// for DueInvoiceReport, so the filters used for the data report can be reused unchanged.
        /// </summary>
        public async Task<ResponseModel<DueInvoiceReportItem>> DueInvoiceReportPdf(DueInvoiceParams model)
        {
            var cancellationTokenSource = new CancellationTokenSource();
            var httpResponse = ReportEndPoint.RemoteRequestAsync<HttpResponseMessage>(ReportEndPoint.api.GetApi().DueInvoiceReportPdf(model, _settingsService.ActiveCompanySetting,_settingsService.BranchIdSetting, cancellationTokenSource.Token));
            ReportEndPoint.runningTasks.Add(httpResponse.Id, cancellationTokenSource);

            var output = JsonConvert.SerializeObject(model);

            return await _genericRepository.PostAsync<DueInvoiceReportItem>(httpResponse, ReturnType.Model);
        }

        /// <summary>
        /// Same shape as DueInvoiceReportPdf, including the single-model read; only the endpoint
        /// method differs.
        /// </summary>
        public async Task<ResponseModel<DueInvoiceReportItem>> DueInvoiceReportExcel(DueInvoiceParams model)
        {
            var cancellationTokenSource = new CancellationTokenSource();
            var httpResponse = ReportEndPoint.RemoteRequestAsync<HttpResponseMessage>(ReportEndPoint.api.GetApi().DueInvoiceReportExcel(model, _settingsService.ActiveCompanySetting,_settingsService.BranchIdSetting, cancellationTokenSource.Token));
            ReportEndPoint.runningTasks.Add(httpResponse.Id, cancellationTokenSource);

            var output = JsonConvert.SerializeObject(model);

            return await _genericRepository.PostAsync<DueInvoiceReportItem>(httpResponse, ReturnType.Model);
        }
    }
}
