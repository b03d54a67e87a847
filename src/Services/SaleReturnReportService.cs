/*
 * Sends sale return report requests for the active company and branch. Each method builds a
 * per-request CancellationTokenSource, passes its token to one endpoint call at UserInitiated
 * priority, and registers the source in the ApiManager's runningTasks under the task's Id. It then
 * awaits PostAsync for the result. One parameter model drives the list, PDF and Excel variants;
 * only the endpoint called and the expected reply shape differ.
 */
using LorroTix.Api.Core;
using LorroTix.Api.Interface;
using LorroTix.Enumerations;
using LorroTix.Models;
using LorroTix.Models.Reports;
using LorroTix.Models.Reports.Parameters;
using LorroTix.Services.Interface;
using Fusillade;
using System;
using System.Threading;
using Newtonsoft.Json;
using System.Threading.Tasks;

namespace LorroTix.Services
{
    public class SaleReturnReportService : ISaleReturnReportService
    {
        private readonly IGenericRepository _genericRepository;
        private readonly ISettingsService _settingsService;
        readonly ApiManager<ISaleReturnReportEndPoint> ReportEndPoint;

        public SaleReturnReportService(IGenericRepository genericRepository, ISettingsService settingsService)
        {
            _genericRepository = genericRepository;
            _settingsService = settingsService;
            ReportEndPoint = new ApiManager<ISaleReturnReportEndPoint>();
        }

        /// <summary>
        /// ReturnType.ModelList makes the repository treat the reply as many report rows, each a
        /// SaleReturnReportItem.
        /// </summary>
        public async Task<ResponseModel<SaleReturnReportItem>> SaleReturnReport(SaleReturnReportParams model)
        {
            var cts = new CancellationTokenSource();
            var ReportTask = ReportEndPoint.RemoteRequestAsync(ReportEndPoint
                .api
                .GetApi(Priority.UserInitiated)
               .SaleReturnReport(model, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, cts.Token));
            ReportEndPoint.runningTasks.Add(ReportTask.Id, cts);
            var obj = JsonConvert.SerializeObject(model);
            return await _genericRepository.PostAsync<SaleReturnReportItem>(ReportTask, ReturnType.ModelList);
        }

        /// <summary>
        /// Uses ReturnType.Model, so one item is expected in the reply rather than a list, even
        /// though the type parameter is still SaleReturnReportItem.
        /// </summary>
        public async Task<ResponseModel<SaleReturnReportItem>> SaleReturnReportPdf(SaleReturnReportParams model)
        {
            var cts = new CancellationTokenSource();
            var ReportTask = ReportEndPoint.RemoteRequestAsync(ReportEndPoint
                .api
                .GetApi(Priority.UserInitiated)
               .SaleReturnReportPdf(model, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, cts.Token));
            ReportEndPoint.runningTasks.Add(ReportTask.Id, cts);
            var obj = JsonConvert.SerializeObject(model);
            return await _genericRepository.PostAsync<SaleReturnReportItem>(ReportTask, ReturnType.Model);
        }

        /// <summary>
        /// Mirrors the PDF variant except for the endpoint called, again expecting a single item.
        /// </summary>
        public async Task<ResponseModel<SaleReturnReportItem>> SaleReturnReportExcel(SaleReturnReportParams model)
        {
            var cts = new CancellationTokenSource();
            var ReportTask = ReportEndPoint.RemoteRequestAsync(ReportEndPoint
                .api
                .GetApi(Priority.UserInitiated)
               .SaleReturnReportExcel(model, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, cts.Token));
            ReportEndPoint.runningTasks.Add(ReportTask.Id, cts);
            var obj = JsonConvert.SerializeObject(model);
            return await _genericRepository.PostAsync<SaleReturnReportItem>(ReportTask, ReturnType.Model);
        }
    }
}
