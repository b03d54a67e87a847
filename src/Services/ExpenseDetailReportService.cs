/*
 * Fetches the expense detail report from the remote API in three forms (report data, PDF and
 * Excel), each scoped to the company and branch currently held by the settings service. Every
 * method follows the same sequence. It builds the endpoint call at Fusillade's user-initiated
 * priority and starts it through the ApiManager with a fresh cancellation token. It records that
 * token's source in the manager's runningTasks under the task's Id. It then awaits the generic
 * repository, which turns the HTTP response into a ResponseModel of ExpenseDetailReportItem.
 */
using Fusillade;
using Newtonsoft.Json;
using LorroTix.Api.Core;
using LorroTix.Api.Interface;
using LorroTix.Models;
using LorroTix.Models.Reports;
using LorroTix.Models.Reports.Parameters;
using LorroTix.Services.Interface;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using LorroTix.Enumerations;

namespace LorroTix.Services
{
    public class ExpenseDetailReportService : IExpenseDetailReportService
    {

        private readonly IGenericRepository _genericRepository;
        private readonly ISettingsService _settingsService;
        /// <summary>
        /// Created once in the constructor, so every report request from one service instance goes
        /// through the same ApiManager and registers in the same runningTasks.
        /// </summary>
        ApiManager<IExpenseDetailReportEndPoint> ReportEndPoint;

        public ExpenseDetailReportService(IGenericRepository genericRepository, ISettingsService settingsService)
        {
            _genericRepository = genericRepository;
            _settingsService = settingsService;
            ReportEndPoint = new ApiManager<IExpenseDetailReportEndPoint>();
        }

        public async Task<ResponseModel<ExpenseDetailReportItem>> ExpenseDetailReport(ExpenseDetailParams model)
        {
            // The token source is stored only in runningTasks below, so that entry is the one
            // place it can be reached after this method returns.
            var cancellationTokenSource = new CancellationTokenSource();
            // Company and branch are read from the settings service on each call, so a change to
            // either applies to the next request without rebuilding the service.
            var task = ReportEndPoint.RemoteRequestAsync<HttpResponseMessage>(ReportEndPoint.api.GetApi(Priority.UserInitiated).ExpenseDetailReport(model, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, cancellationTokenSource.Token));
            // The task must exist before this line because its Id is the key; a key already
            // present would be rejected by Add if runningTasks is a dictionary.
            ReportEndPoint.runningTasks.Add(task.Id, cancellationTokenSource);

            var json = JsonConvert.SerializeObject(model);
            // ModelList tells the repository to expect a list of report items here, while the PDF
            // and Excel variants below pass Model for a single item.
            return await _genericRepository.PostAsync<ExpenseDetailReportItem>(task, ReturnType.ModelList);
        }
        public async Task<ResponseModel<ExpenseDetailReportItem>> ExpenseDetailReportPdf(ExpenseDetailParams model)
        {
            var cancellationTokenSource = new CancellationTokenSource();
            var task = ReportEndPoint.RemoteRequestAsync<HttpResponseMessage>(ReportEndPoint.api.GetApi(Priority.UserInitiated).ExpenseDetailReportPdf(model, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, cancellationTokenSource.Token));
            ReportEndPoint.runningTasks.Add(task.Id, cancellationTokenSource);

            var json = JsonConvert.SerializeObject(model);
            // The PDF request is read back as a single ExpenseDetailReportItem (ReturnType.Model),
            // not as a list.
            return await _genericRepository.PostAsync<ExpenseDetailReportItem>(task, ReturnType.Model);
        }
        public async Task<ResponseModel<ExpenseDetailReportItem>> ExpenseDetailReportExcel(ExpenseDetailParams model)
        {
            var cancellationTokenSource = new CancellationTokenSource();
            var task = ReportEndPoint.RemoteRequestAsync<HttpResponseMessage>(ReportEndPoint.api.GetApi(Priority.UserInitiated).ExpenseDetailReportExcel(model, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, cancellationTokenSource.Token));
            ReportEndPoint.runningTasks.Add(task.Id, cancellationTokenSource);

            var json = JsonConvert.SerializeObject(model);
            // Same single-item handling as the PDF variant, only the endpoint method differs.
            return await _genericRepository.PostAsync<ExpenseDetailReportItem>(task, ReturnType.Model);
        }

    }
}
