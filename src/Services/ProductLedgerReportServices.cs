/*
 * Requests product ledger reports from the remote API in three forms: list data, PDF and Excel.
 * Each method creates a cancellation token source, builds the report request from the caller's
 * parameters plus ActiveCompanySetting and BranchIdSetting, records the token in runningTasks
 * under the request's Id, and posts through the generic repository. Only the ReturnType passed to
 * the repository differs between the data call and the file calls.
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
using System.Threading;
using System.Threading.Tasks;

namespace LorroTix.Services
{
    class ProductLedgerReportServices : IProductLedgerReportServices
    {
        private readonly IGenericRepository _genericRepository;
        private readonly ISettingsService _settingsService;
        private readonly ApiManager<IProductLedgerReportEndPoint> ReportEndPoint;

        public ProductLedgerReportServices(IGenericRepository genericRepository, ISettingsService settingsService)
        {
            _genericRepository = genericRepository;
            _settingsService = settingsService;
            ReportEndPoint = new ApiManager<IProductLedgerReportEndPoint>();
        }

        public async Task<ResponseModel<ProductLedgerReportItem>> ProductLedgerReport(ProductLedgerReportParams model)
        {
            var cancellationTokenSource = new CancellationTokenSource();
            // The report parameters travel in the request together with the active company and
            // branch from settings.
            var request = ReportEndPoint.RemoteRequestAsync(ReportEndPoint.api.GetApi(Priority.UserInitiated).ProductLedgerReport(model, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, cancellationTokenSource.Token));
            ReportEndPoint.runningTasks.Add(request.Id, cancellationTokenSource);
            var json = JsonConvert.SerializeObject(model);
            // ReturnType.ModelList makes the repository read the response as a list of ledger
            // items.
            return await _genericRepository.PostAsync<ProductLedgerReportItem>(request, ReturnType.ModelList);
        }
        public async Task<ResponseModel<ProductLedgerReportItem>> ProductLedgerReportPdf(ProductLedgerReportParams model)
        {
            var cancellationTokenSource = new CancellationTokenSource();
            var request = ReportEndPoint.RemoteRequestAsync(ReportEndPoint.api.GetApi(Priority.UserInitiated).ProductLedgerReportPdf(model, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, cancellationTokenSource.Token));
            ReportEndPoint.runningTasks.Add(request.Id, cancellationTokenSource);
            var json = JsonConvert.SerializeObject(model);
            // The PDF request expects a single model back rather than a list.
            return await _genericRepository.PostAsync<ProductLedgerReportItem>(request, ReturnType.Model);
        }
        public async Task<ResponseModel<ProductLedgerReportItem>> ProductLedgerReportExcel(ProductLedgerReportParams model)
        {
            var cancellationTokenSource = new CancellationTokenSource();
            var request = ReportEndPoint.RemoteRequestAsync(ReportEndPoint.api.GetApi(Priority.UserInitiated).ProductLedgerReportExcel(model, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, cancellationTokenSource.Token));
            ReportEndPoint.runningTasks.Add(request.Id, cancellationTokenSource);
            var json = JsonConvert.SerializeObject(model);
            // Like the PDF call, the Excel export expects one model instead of a list of ledger
            // rows.
            return await _genericRepository.PostAsync<ProductLedgerReportItem>(request, ReturnType.Model);
        }
    }
}
