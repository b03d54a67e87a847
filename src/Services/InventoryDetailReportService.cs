/*
 * Requests the inventory detail report from the remote API in three forms: report rows, PDF and
 * Excel. Each method builds the endpoint call at UserInitiated priority with the caller's
 * InventoryDetailParams plus the active company and branch. It records its own
 * CancellationTokenSource under the task's Id in the endpoint manager's runningTasks, then awaits
 * the generic repository's PostAsync. Only the rows call asks for ReturnType.ModelList; the PDF
 * and Excel calls ask for ReturnType.Model.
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
    public class InventoryDetailReportService : IInventoryDetailReportService
    {
        private readonly IGenericRepository _genericRepository;
        private readonly ISettingsService _settingsService;

        /// <summary>
        /// Built once in the constructor and shared by the three report calls on this instance.
        /// </summary>
        readonly ApiManager<IInventoryDetailReportEndPoint> ReportEndPoint;
        public InventoryDetailReportService(IGenericRepository genericRepository, ISettingsService settingsService)
        {
            _genericRepository = genericRepository;
            _settingsService = settingsService;
            ReportEndPoint = new ApiManager<IInventoryDetailReportEndPoint>();
        }

        /// <summary>
        /// The rows call: the reply is read as a list of InventoryDetailReportItem because
        /// ReturnType.ModelList is passed.
        /// </summary>
        public async Task<ResponseModel<InventoryDetailReportItem>> InventoryDetailReport(InventoryDetailParams model)
        {

            var cts = new CancellationTokenSource();
            var task = ReportEndPoint.RemoteRequestAsync(ReportEndPoint.api.GetApi(Priority.UserInitiated).InventoryDetailReport(model, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, cts.Token));
            ReportEndPoint.runningTasks.Add(task.Id, cts);
            var json = JsonConvert.SerializeObject(model);
            return await _genericRepository.PostAsync<InventoryDetailReportItem>(task, ReturnType.ModelList);

        }
        /// <summary>
        /// Takes the same parameters as the rows call, but passes ReturnType.Model, so PostAsync is
        /// asked for a single InventoryDetailReportItem.
        /// </summary>
        public async Task<ResponseModel<InventoryDetailReportItem>> InventoryDetailReportPdf(InventoryDetailParams model)
        {

            var cts = new CancellationTokenSource();
            var task = ReportEndPoint.RemoteRequestAsync(ReportEndPoint.api.GetApi(Priority.UserInitiated).InventoryDetailReportPdf(model, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, cts.Token));
            ReportEndPoint.runningTasks.Add(task.Id, cts);
            var json = JsonConvert.SerializeObject(model);
            return await _genericRepository.PostAsync<InventoryDetailReportItem>(task, ReturnType.Model);

        }
        /// <summary>
        /// Matches the PDF call in every step except the endpoint method it invokes.
        /// </summary>
        public async Task<ResponseModel<InventoryDetailReportItem>> InventoryDetailReportExcel(InventoryDetailParams model)
        {

            var cts = new CancellationTokenSource();
            var task = ReportEndPoint.RemoteRequestAsync(ReportEndPoint.api.GetApi(Priority.UserInitiated).InventoryDetailReportExcel(model, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, cts.Token));
            ReportEndPoint.runningTasks.Add(task.Id, cts);
            var json = JsonConvert.SerializeObject(model);
            return await _genericRepository.PostAsync<InventoryDetailReportItem>(task, ReturnType.Model);

        }
    }
}
