/*
 * Sends sale order report requests to the remote API and returns the repository's parsed response.
 * Each of the three methods follows the same path: it builds the endpoint call with the report
 * parameters, the active company and the branch, then hands the pending request to the generic
 * repository. Before that hand-off, each method records the request in the endpoint's running-task
 * registry together with its cancellation source. The methods differ only in which endpoint they
 * call and in whether the repository is asked for a model list or a single model.
 */
using LorroTix.Api.Core;
using LorroTix.Api.Interface;
using LorroTix.Enumerations;
using LorroTix.Models;
using LorroTix.Models.Reports;
using LorroTix.Models.Reports.Parameters;
using LorroTix.Services.Interface;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace LorroTix.Services
{

    public class SaleOrderReportService : ISaleOrderReportService
    {
        private readonly IGenericRepository _genericRepository;
        private readonly ISettingsService _settingsService;

        /// <summary>
        /// One endpoint manager per service instance, created in the constructor; every request and
        /// its cancellation registration go through it.
        /// </summary>
        readonly ApiManager<ISaleOrderReportEndPoint> ReportEndPoint;

        public SaleOrderReportService(IGenericRepository genericRepository, ISettingsService settingsService) 
        {
            _genericRepository = genericRepository;
            _settingsService = settingsService;
            // Built here, not injected, so each service instance has its own manager and
            // running-task registry.
            ReportEndPoint = new ApiManager<ISaleOrderReportEndPoint>();
        }

        /// <summary>
        /// Returns report rows as a list, because it passes ReturnType.ModelList where the PDF and
        /// Excel variants pass ReturnType.Model.
        /// </summary>
        public async Task<ResponseModel<SaleOrderReportItem>> SaleOrderReport(SaleOrderReportParams model)
        {
            var cancelToken = new CancellationTokenSource();
            // Company and branch are read from settings on every call, so a change to either
            // applies to the next request without rebuilding the service.
            var result = ReportEndPoint.RemoteRequestAsync(ReportEndPoint.api.GetApi().SaleOrderReport(model, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, cancelToken.Token));
            // Registering under the request's Id pairs the pending request with its token source,
            // so the source can later be looked up by that Id.
            ReportEndPoint.runningTasks.Add(result.Id, cancelToken);
            var json = JsonConvert.SerializeObject(model);

            return await _genericRepository.PostAsync<SaleOrderReportItem>(result, ReturnType.ModelList);
        }

        public async Task<ResponseModel<SaleOrderReportItem>> SaleOrderReportPdf(SaleOrderReportParams model)
        {
            var cancelToken = new CancellationTokenSource();
            var result = ReportEndPoint.RemoteRequestAsync(ReportEndPoint.api.GetApi().SaleOrderReportPdf(model, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, cancelToken.Token));
            ReportEndPoint.runningTasks.Add(result.Id, cancelToken);
            var json = JsonConvert.SerializeObject(model);

            // The PDF variant asks for a single model rather than a list; the call is otherwise
            // identical to SaleOrderReport.
            return await _genericRepository.PostAsync<SaleOrderReportItem>(result, ReturnType.Model);
        }

        public async Task<ResponseModel<SaleOrderReportItem>> SaleOrderReportExcel(SaleOrderReportParams model)
        {
            var cancelToken = new CancellationTokenSource();
            var result = ReportEndPoint.RemoteRequestAsync(ReportEndPoint.api.GetApi().SaleOrderReportExcel(model, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, cancelToken.Token));
            ReportEndPoint.runningTasks.Add(result.Id, cancelToken);
            var json = JsonConvert.SerializeObject(model);

            // Same as the PDF variant apart from the endpoint method called.
            return await _genericRepository.PostAsync<SaleOrderReportItem>(result, ReturnType.Model);
        }
    }
}
