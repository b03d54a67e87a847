/*
 * Requests the customer balances report from the server through its list, Pdf and Excel endpoints,
 * all built from the same CustomerBalancesParams. Each method posts the parameters together with
 * the current company and branch, which it reads from ISettingsService at call time. It then
 * records a new CancellationTokenSource under the request's Id in runningTasks and awaits
 * IGenericRepository.PostAsync. Nothing is cached, so every call is a fresh request.
 */
using System;
using System.Threading.Tasks;
using LorroTix.Api.Core;
using LorroTix.Models;
using LorroTix.Models.Reports;
using LorroTix.Models.Reports.Parameters;
using LorroTix.Api.Interface;
using LorroTix.Services.Interface;
using System.Net.Http;
using System.Threading;
using Newtonsoft.Json;

namespace LorroTix.Services
{
    public class CustomerBalancesReportService : ICustomerBalancesReportService
    {
        private readonly IGenericRepository _genericRepository;
        private readonly ISettingsService _settingsService;
        private readonly ApiManager<ICustomerBalancesReportEndPoint> ReportEndPoint;

        public CustomerBalancesReportService(IGenericRepository genericRepository, ISettingsService settingsService)
        {
            _genericRepository = genericRepository;
            _settingsService = settingsService;
            ReportEndPoint = new ApiManager<ICustomerBalancesReportEndPoint>();
        }

        /// <param name="model">parametri necessari alla query</param>
        public async Task<ResponseModel<CustomerBalancesReportItem>> CustomerBalancesReport(CustomerBalancesParams model)
        {
            var cancellationTokenSource = new CancellationTokenSource();
            var requestSync = ReportEndPoint.RemoteRequestAsync(ReportEndPoint.api.GetApi().CustomerBalancesReport(model, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, default(CancellationToken)));
            ReportEndPoint.runningTasks.Add(requestSync.Id, cancellationTokenSource);
            // ReturnType.ModelList is passed so that the reply is handled as a list of report
            // items. The two file variants below pass ReturnType.Model instead.
            return await _genericRepository.PostAsync<CustomerBalancesReportItem>(requestSync, Enumerations.ReturnType.ModelList);
        }

        /// <param name="model">parametri necessari alla query</param>
        public async Task<ResponseModel<CustomerBalancesReportItem>> CustomerBalancesReportPdf(CustomerBalancesParams model)
        {
            var cancellationTokenSource = new CancellationTokenSource();
            var requestSync = ReportEndPoint.RemoteRequestAsync(ReportEndPoint.api.GetApi().CustomerBalancesReportPdf(model, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, default(CancellationToken)));
            ReportEndPoint.runningTasks.Add(requestSync.Id, cancellationTokenSource);
            // The Pdf and Excel calls share the same item type and ReturnType.Model, so they
            // differ only in which endpoint method is posted to.
            return await _genericRepository.PostAsync<CustomerBalancesReportItem>(requestSync, Enumerations.ReturnType.Model);
        }

        /// <param name="model">parametri necessari alla query</param>
        public async Task<ResponseModel<CustomerBalancesReportItem>> CustomerBalancesReportExcel(CustomerBalancesParams model)
        {
            var cancellationTokenSource = new CancellationTokenSource();
            var requestSync = ReportEndPoint.RemoteRequestAsync(ReportEndPoint.api.GetApi().CustomerBalancesReportExcel(model, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, default(CancellationToken)));
            ReportEndPoint.runningTasks.Add(requestSync.Id, cancellationTokenSource);
            // This is the same post as the Pdf call apart from the endpoint method. A change to
            // one of them usually belongs in both.
            return await _genericRepository.PostAsync<CustomerBalancesReportItem>(requestSync, Enumerations.ReturnType.Model);
        }
    }
}
