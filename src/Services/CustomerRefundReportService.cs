/*
 * Sends customer refund report requests, each built from a CustomerRefundReportParams body plus
 * the active company and branch, and returns the repository's parsed reply. All three methods POST
 * at user-initiated priority and register a CancellationTokenSource under the task's Id before
 * awaiting. They differ only in endpoint and in the ReturnType they ask of the repository: the
 * on-screen report asks for ModelList, while the PDF and Excel exports ask for Model.
 */
using Fusillade;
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
    public class CustomerRefundReportService : ICustomerRefundReportService
    {
        private readonly IGenericRepository _genericRepository;
        private readonly ISettingsService _settingsService;

        /// <summary>
        /// One manager per service instance, so the token sources of every report request made here
        /// collect in its single runningTasks map.
        /// </summary>
        private readonly ApiManager<ICustomerRefundReportEndPoint> ReportEndPoint;

        public CustomerRefundReportService(IGenericRepository genericRepository, ISettingsService settingsService)
        {
            _genericRepository = genericRepository;
            _settingsService = settingsService;

            ReportEndPoint = new ApiManager<ICustomerRefundReportEndPoint>();
        }

        /// <summary>
        /// Reads the reply with ReturnType.ModelList, so the ResponseModel is filled as a list of
        /// CustomerRefundReportItem rows.
        /// </summary>
        public async Task<ResponseModel<CustomerRefundReportItem>> CustomerRefundReport(CustomerRefundReportParams model)
        {
            var cancellationTokenSource = new CancellationTokenSource();
            var task = ReportEndPoint.RemoteRequestAsync(ReportEndPoint.api.GetApi(Priority.UserInitiated).CustomerRefundReport(model, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting));
            ReportEndPoint.runningTasks.Add(task.Id, cancellationTokenSource);
            var str = JsonConvert.SerializeObject(model);
            return await _genericRepository.PostAsync<CustomerRefundReportItem>(task, ReturnType.ModelList);

        }

        /// <summary>
        /// Takes the same parameters as the on-screen report but reads the reply with
        /// ReturnType.Model, so the export is returned as one CustomerRefundReportItem.
        /// </summary>
        public async Task<ResponseModel<CustomerRefundReportItem>> CustomerRefundReportPdf(CustomerRefundReportParams model)
        {

            var cancellationTokenSource = new CancellationTokenSource();
            var task = ReportEndPoint.RemoteRequestAsync(ReportEndPoint.api.GetApi(Priority.UserInitiated).CustomerRefundReportPdf(model, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting));
            ReportEndPoint.runningTasks.Add(task.Id, cancellationTokenSource);
            var str = JsonConvert.SerializeObject(model);
            return await _genericRepository.PostAsync<CustomerRefundReportItem>(task, ReturnType.Model);

        }

        /// <summary>
        /// Mirrors the PDF export against the Excel endpoint, with the same body, company and
        /// branch and the same single-model reading of the reply.
        /// </summary>
        public async Task<ResponseModel<CustomerRefundReportItem>> CustomerRefundReportExcel(CustomerRefundReportParams model)
        {
            var cancellationTokenSource = new CancellationTokenSource();
            var task = ReportEndPoint.RemoteRequestAsync(ReportEndPoint.api.GetApi(Priority.UserInitiated).CustomerRefundReportExcel(model, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting));
            ReportEndPoint.runningTasks.Add(task.Id, cancellationTokenSource);
            var str = JsonConvert.SerializeObject(model);
            return await _genericRepository.PostAsync<CustomerRefundReportItem>(task, ReturnType.Model);

        }
    }
}
