/*
 * Requests the aged accounts-receivable report from the remote API in three forms: as report rows,
 * as a PDF and as an Excel export. Each method posts the same parameter model, scoped by both the
 * active company and branch settings. It registers a CancellationTokenSource in runningTasks under
 * the request task's Id and lets the generic repository parse the reply.
 */
using Newtonsoft.Json;
using LorroTix.Api.Core;
using LorroTix.Api.Interface;
using LorroTix.Enumerations;
using LorroTix.Models;
using LorroTix.Models.Reports;
using LorroTix.Models.Reports.Parameters;
using LorroTix.Services.Interface;
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace LorroTix.Services
{
    public class AgedAccountReceivableReportService : IAgedAccountReceivableReportService
    {
        private readonly IGenericRepository _genericRepository;
        private readonly ISettingsService _settingsService;
        /// <summary>
        /// Endpoint manager shared by all three report calls.
        /// </summary>
        private readonly ApiManager<IAgedAccountReceivableReportEndPoint> ReportEndPoint;

        public AgedAccountReceivableReportService(IGenericRepository genericRepository, ISettingsService settingsService)
        {
            _genericRepository = genericRepository;
            _settingsService = settingsService;
            ReportEndPoint = new ApiManager<IAgedAccountReceivableReportEndPoint>();
        }

        /// <summary>
        /// The rows form is read with ReturnType.ModelList, so results arrive in the
        /// ResponseModel's list rather than as one item.
        /// </summary>
        public async Task<ResponseModel<AgedAccountReceivableReportItem>> AgedAccountReceivableReport(AgedAccountReceivableParams model)
        {
            var cts = new CancellationTokenSource();
            // BranchIdSetting is passed along with the company setting. Both are read at call
            // time, so a change to either takes effect on the next request.
            Task<HttpResponseMessage> response = ReportEndPoint.RemoteRequestAsync(
                                                 ReportEndPoint.api.GetApi(Fusillade.Priority.UserInitiated).AgedAccountReceivableReport(model, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, default(CancellationToken)));
            ReportEndPoint.runningTasks.Add(response.Id, cts);
            var js = JsonConvert.SerializeObject(model);
            return await _genericRepository.PostAsync<AgedAccountReceivableReportItem>(response, ReturnType.ModelList);
        }


        /// <summary>
        /// Differs from the rows form only in the endpoint it calls and in reading the reply with
        /// ReturnType.Model as a single AgedAccountReceivableReportItem.
        /// </summary>
        public async Task<ResponseModel<AgedAccountReceivableReportItem>> AgedAccountReceivableReportPdf(AgedAccountReceivableParams model)
        {
            var cts = new CancellationTokenSource();
            Task<HttpResponseMessage> response = ReportEndPoint.RemoteRequestAsync(
                                                 ReportEndPoint.api.GetApi(Fusillade.Priority.UserInitiated).AgedAccountReceivableReportPdf(model, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, default(CancellationToken)));
            ReportEndPoint.runningTasks.Add(response.Id, cts);
            var js = JsonConvert.SerializeObject(model);
            return await _genericRepository.PostAsync<AgedAccountReceivableReportItem>(response, ReturnType.Model);
        }

        /// <summary>
        /// Excel form; it follows the same flow as the PDF method, including the same parameter
        /// model and ReturnType.Model.
        /// </summary>
        public async Task<ResponseModel<AgedAccountReceivableReportItem>> AgedAccountReceivableReportExcel(AgedAccountReceivableParams model)
        {
            var cts = new CancellationTokenSource();
            Task<HttpResponseMessage> response = ReportEndPoint.RemoteRequestAsync(
                                                 ReportEndPoint.api.GetApi(Fusillade.Priority.UserInitiated).AgedAccountReceivableReportExcel(model, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, default(CancellationToken)));
            ReportEndPoint.runningTasks.Add(response.Id, cts);
            var js = JsonConvert.SerializeObject(model);
            return await _genericRepository.PostAsync<AgedAccountReceivableReportItem>(response, ReturnType.Model);
        }
    }
}
