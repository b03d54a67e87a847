/*
 * Requests the account ledger report from the server as a list of items, as a PDF or as an Excel
 * result, stamping each request with the active company and branch taken from settings at call
 * time. Each method builds the endpoint call, wraps it with ReportEndPoint.RemoteRequestAsync and
 * records the task's Id with a new CancellationTokenSource in ReportEndPoint.runningTasks. It then
 * awaits the generic repository, whose ReturnType argument selects how the reply is read.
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
using System.Threading;
using System.Threading.Tasks;

namespace LorroTix.Services
{
    public class AccountLedgerReportService: IAccountLedgerReportService
    {
        readonly IGenericRepository _genericRepository;
        readonly ISettingsService _settingsService;
        /// <summary>
        /// Each service instance has one ApiManager, and every request this service starts adds an
        /// entry to its runningTasks.
        /// </summary>
        readonly ApiManager<IAccountLedgerReportEndPoint> ReportEndPoint;
        public AccountLedgerReportService(IGenericRepository genericRepository, ISettingsService settingsService)
        {
            _genericRepository = genericRepository;
            _settingsService = settingsService;
            ReportEndPoint = new ApiManager<IAccountLedgerReportEndPoint>();
        }


        public async Task<LorroTix.Models.ResponseModel<AccountLedgerReportItem>> AccountLedgerReport(AccountLedgerReportParams model)
        {
            var cancelTokenSource = new CancellationTokenSource();
            // ActiveCompanySetting and BranchIdSetting are read at this moment, so changing them
            // later affects only later calls.
            var httpRequestTask = ReportEndPoint.RemoteRequestAsync(
                    ReportEndPoint.api.GetApi().AccountLedgerReport(model, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting)
                    );
            ReportEndPoint.runningTasks.Add(httpRequestTask.Id, cancelTokenSource);
            var postData = JsonConvert.SerializeObject(model);
            // ModelList asks the repository to read the reply as a list of
            // AccountLedgerReportItem.
            return await _genericRepository.PostAsync<AccountLedgerReportItem>(
                    httpRequestTask, ReturnType.ModelList
              );
        }

        public async Task<LorroTix.Models.ResponseModel<AccountLedgerReportItem>> AccountLedgerReportPdf(AccountLedgerReportParams model)
        {
            var cancelTokenSource = new CancellationTokenSource();

            var httpRequestTask = ReportEndPoint.RemoteRequestAsync(
                    ReportEndPoint.api.GetApi().AccountLedgerReportPdf(model, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting)
                    );
            ReportEndPoint.runningTasks.Add(httpRequestTask.Id, cancelTokenSource);
            var postData = JsonConvert.SerializeObject(model);
            // This call passes Model rather than ModelList, so the PDF reply is read as a single
            // item.
            return await _genericRepository.PostAsync<AccountLedgerReportItem>(
                    httpRequestTask, ReturnType.Model
              );
        }
        public async Task<LorroTix.Models.ResponseModel<AccountLedgerReportItem>> AccountLedgerReportExcel(AccountLedgerReportParams model)
        {
            var cancelTokenSource = new CancellationTokenSource();

            var httpRequestTask = ReportEndPoint.RemoteRequestAsync(
                    ReportEndPoint.api.GetApi().AccountLedgerReportExcel(model, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting)
                    );
            ReportEndPoint.runningTasks.Add(httpRequestTask.Id, cancelTokenSource);
            var postData = JsonConvert.SerializeObject(model);
            // Follows the same flow as the PDF call; only the endpoint method differs.
            return await _genericRepository.PostAsync<AccountLedgerReportItem>(
                    httpRequestTask, ReturnType.Model
              );
        }
    }
}
