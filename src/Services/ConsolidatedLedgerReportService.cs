/*
 * Requests the consolidated ledger report from the server in three forms: as a list of rows, and
 * as single results for the PDF and Excel variants. Each method builds the call with the active
 * company and branch taken from the settings service. It runs the call at user-initiated priority
 * through the endpoint manager and registers a token source under the task's id. The generic
 * repository then parses the reply.
 */
using LorroTix.Api.Core;
using LorroTix.Api.Interface;
using LorroTix.Enumerations;
using LorroTix.Models;
using LorroTix.Models.Reports;
using LorroTix.Models.Reports.Parameters;
using LorroTix.Services.Interface;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace LorroTix.Services
{
    public class ConsolidatedLedgerReportService : IConsolidatedLedgerReportService
    {
        private readonly IGenericRepository _genericRepository;
        private readonly ISettingsService _settingsService;
        /// <summary>
        /// Supplies the report API client and holds the running-task collection shared by the three
        /// requests.
        /// </summary>
        private readonly ApiManager<IConsolidatedLedgerReportEndPoint> ReportEndPoint;

        public ConsolidatedLedgerReportService(IGenericRepository genericRepository, ISettingsService settingsService)
        {
            _genericRepository = genericRepository;
            _settingsService = settingsService;
            ReportEndPoint = new ApiManager<IConsolidatedLedgerReportEndPoint>();

        }

        /// <summary>
        /// Parsed with ReturnType.ModelList, so the report rows arrive in the response's list.
        /// </summary>
        public async Task<ResponseModel<ConsolidatedLedgerReportItem>> ConsolidatedLedgerReport(
            ConsolidatedLedgerParams model)
        {
            var cts = new CancellationTokenSource();
            var task = ReportEndPoint.RemoteRequestAsync(ReportEndPoint.api.GetApi(Fusillade.Priority.UserInitiated)
                .ConsolidatedLedgerReport(model, _settingsService.ActiveCompanySetting,
                _settingsService.BranchIdSetting, default(CancellationToken)));
            // Registers the token source under the task's id in the endpoint manager's
            // running-task collection.
            ReportEndPoint.runningTasks.Add(task.Id, cts);
            var json = Newtonsoft.Json.JsonConvert.SerializeObject(model);
            return await _genericRepository.PostAsync<ConsolidatedLedgerReportItem>(task, ReturnType.ModelList);
        }

        /// <summary>
        /// Sends the same parameters, company and branch as the list form, but parses the reply as
        /// a single item (ReturnType.Model).
        /// </summary>
        public async Task<ResponseModel<ConsolidatedLedgerReportItem>> ConsolidatedLedgerReportPdf(
            ConsolidatedLedgerParams model)
        {
            var cts = new CancellationTokenSource();
            var task = ReportEndPoint.RemoteRequestAsync(ReportEndPoint.api.GetApi(Fusillade.Priority.UserInitiated)
            .ConsolidatedLedgerReportPdf(model, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting,
                default(CancellationToken)));
            ReportEndPoint.runningTasks.Add(task.Id, cts);
            var json = Newtonsoft.Json.JsonConvert.SerializeObject(model);
            return await _genericRepository.PostAsync<ConsolidatedLedgerReportItem>(task, ReturnType.Model);
        }

        /// <summary>
        /// Matches the PDF request except for the endpoint method called; the reply is also parsed
        /// as a single item.
        /// </summary>
        public async Task<ResponseModel<ConsolidatedLedgerReportItem>> ConsolidatedLedgerReportExcel(
            ConsolidatedLedgerParams model)
        {
            var cts = new CancellationTokenSource();
            var task = ReportEndPoint.RemoteRequestAsync(ReportEndPoint.api.GetApi(Fusillade.Priority.UserInitiated)
                .ConsolidatedLedgerReportExcel(model,
                    _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, default(CancellationToken)));
            ReportEndPoint.runningTasks.Add(task.Id, cts);
            var json = Newtonsoft.Json.JsonConvert.SerializeObject(model);
            return await _genericRepository.PostAsync<ConsolidatedLedgerReportItem>(task, ReturnType.Model);
        }
    }
}
