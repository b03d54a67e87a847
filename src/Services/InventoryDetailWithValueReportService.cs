/*
 * Fetches the inventory detail report with values from the remote API as rows, PDF or Excel. It
 * reuses InventoryDetailParams for input and InventoryDetailReportItem for results, the same types
 * as the plain detail report. Each method builds the call at UserInitiated priority with the
 * params plus the active company and branch. It records a fresh CancellationTokenSource under the
 * task's Id in runningTasks, then awaits PostAsync. Only the rows call passes
 * ReturnType.ModelList; the PDF and Excel calls pass ReturnType.Model.
 */
using LorroTix.Api.Core;
using LorroTix.Api.Interface;
using LorroTix.Models;
using LorroTix.Services.Interface;
using System;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using System.Net.Http;
using Fusillade;
using LorroTix.Enumerations;
using LorroTix.Models.Reports.Parameters;
using LorroTix.Models.Reports;

namespace LorroTix.Services
{
    public class InventoryDetailWithValueReportService : IInventoryDetailWithValueReportService
    {
        private readonly IGenericRepository _genericRepository;
        private readonly ISettingsService _settingsService;

        /// <summary>
        /// Built once in the constructor; its runningTasks collects the token source of each report
        /// request made through this instance.
        /// </summary>
        readonly ApiManager<IInventoryDetailWithValueReportEndPoint> ReportEndPoint;
        public InventoryDetailWithValueReportService(IGenericRepository genericRepository, ISettingsService settingsService)
        {
            _genericRepository = genericRepository;
            _settingsService = settingsService;
            ReportEndPoint = new ApiManager<IInventoryDetailWithValueReportEndPoint>();
        }

        /// <summary>
        /// Returns the report rows as a list, because ReturnType.ModelList is passed to PostAsync.
        /// </summary>
        public async Task<ResponseModel<InventoryDetailReportItem>> InventoryDetailWithValueReport(InventoryDetailParams model)
        {

            var cts = new CancellationTokenSource();
            var task = ReportEndPoint.RemoteRequestAsync(ReportEndPoint.api.GetApi(Priority.UserInitiated).InventoryDetailWithValueReport(model, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, cts.Token));
            ReportEndPoint.runningTasks.Add(task.Id, cts);
            var json = JsonConvert.SerializeObject(model);
            return await _genericRepository.PostAsync<InventoryDetailReportItem>(task, ReturnType.ModelList);

        }
        /// <summary>
        /// Sends the same params as the rows call, but passes ReturnType.Model, so a single item is
        /// expected in the response.
        /// </summary>
        public async Task<ResponseModel<InventoryDetailReportItem>> InventoryDetailWithValueReportPdf(InventoryDetailParams model)
        {

            var cts = new CancellationTokenSource();
            var task = ReportEndPoint.RemoteRequestAsync(ReportEndPoint.api.GetApi(Priority.UserInitiated).InventoryDetailWithValueReportPdf(model, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, cts.Token));
            ReportEndPoint.runningTasks.Add(task.Id, cts);
            var json = JsonConvert.SerializeObject(model);
            return await _genericRepository.PostAsync<InventoryDetailReportItem>(task, ReturnType.Model);

        }
        /// <summary>
        /// Matches the PDF call except for the endpoint method it invokes.
        /// </summary>
        public async Task<ResponseModel<InventoryDetailReportItem>> InventoryDetailWithValueReportExcel(InventoryDetailParams model)
        {

            var cts = new CancellationTokenSource();
            var task = ReportEndPoint.RemoteRequestAsync(ReportEndPoint.api.GetApi(Priority.UserInitiated).InventoryDetailWithValueReportExcel(model, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, cts.Token));
            ReportEndPoint.runningTasks.Add(task.Id, cts);
            var json = JsonConvert.SerializeObject(model);
            return await _genericRepository.PostAsync<InventoryDetailReportItem>(task, ReturnType.Model);

        }
    }
}
