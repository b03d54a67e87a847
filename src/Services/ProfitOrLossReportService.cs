/*
 * Fetches the profit-or-loss report from the server as data, as a PDF or as an Excel file, using
 * the same three steps in each case. The endpoint is obtained with user-initiated priority and
 * called with the parameters and the active company and branch from the settings service. The
 * returned task's Id is stored with a new cancellation source in the manager's runningTasks. The
 * task is then awaited through the generic repository's PostAsync.
 */
using System;
using LorroTix.Api.Core;
using LorroTix.Api.Interface;
using LorroTix.Models;
using LorroTix.Enumerations;
using System.Threading.Tasks;
using System.Threading;
using Newtonsoft.Json;
using LorroTix.Services.Interface;
using System.Net.Http;
using LorroTix.Models.Reports;
using LorroTix.Models.Reports.Parameters;
using Fusillade;

namespace LorroTix.Services
{
    public class ProfitOrLossReportService : IProfitOrLossReportService
    {
        private readonly IGenericRepository _genericRepository;
        private readonly ISettingsService _settingsService;
        /// <summary>
        /// Created in the constructor, so each instance of this service gets its own manager
        /// instead of an injected one.
        /// </summary>
        private readonly ApiManager<IProfitOrLossReportEndPoint> ReportEndPoint;


        public ProfitOrLossReportService(IGenericRepository genericRepository, ISettingsService settingsService)
        {
            _genericRepository = genericRepository;
            _settingsService = settingsService;
            ReportEndPoint = new ApiManager<IProfitOrLossReportEndPoint>();
        }

        /// <summary>
        /// All three profit-or-loss calls read the response as one ProfitOrLossResultSet through
        /// ReturnType.Model, not as a list.
        /// </summary>
        public async Task<ResponseModel<ProfitOrLossResultSet>> ProfitOrLossReport(ProfitOrLossReportParams model)
        {


            var cts = new CancellationTokenSource();
            // The parameters object is forwarded to the endpoint unchanged; nothing in it is
            // checked or filled in here.
            var listPageTask = ReportEndPoint.RemoteRequestAsync(ReportEndPoint.api.GetApi(Priority.UserInitiated).ProfitOrLossReport(model, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, default(CancellationToken)));
            ReportEndPoint.runningTasks.Add(listPageTask.Id, cts);

            var json = JsonConvert.SerializeObject(model);

            return await _genericRepository.PostAsync<ProfitOrLossResultSet>(listPageTask, ReturnType.Model);

        }

        public async Task<ResponseModel<ProfitOrLossResultSet>> ProfitOrLossReportPdf(ProfitOrLossReportParams model)
        {


            var cts = new CancellationTokenSource();
            // Differs from the report call only in the endpoint method chosen; the parameters,
            // priority, company and branch scoping, and result handling are the same.
            var listPageTask = ReportEndPoint.RemoteRequestAsync(ReportEndPoint.api.GetApi(Priority.UserInitiated).ProfitOrLossReportPdf(model, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, default(CancellationToken)));
            ReportEndPoint.runningTasks.Add(listPageTask.Id, cts);

            var json = JsonConvert.SerializeObject(model);

            return await _genericRepository.PostAsync<ProfitOrLossResultSet>(listPageTask, ReturnType.Model);

        }

        public async Task<ResponseModel<ProfitOrLossResultSet>> ProfitOrLossReportExcel(ProfitOrLossReportParams model)
        {


            var cts = new CancellationTokenSource();
            var listPageTask = ReportEndPoint.RemoteRequestAsync(ReportEndPoint.api.GetApi(Priority.UserInitiated).ProfitOrLossReportExcel(model, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, default(CancellationToken)));
            ReportEndPoint.runningTasks.Add(listPageTask.Id, cts);

            var json = JsonConvert.SerializeObject(model);

            return await _genericRepository.PostAsync<ProfitOrLossResultSet>(listPageTask, ReturnType.Model);

        }
    }
}
