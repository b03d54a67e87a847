/*
 * Fetches the product-wise profit report from the server in three forms: as data, as a PDF and as
 * an Excel file. Each method follows the same steps. It gets the endpoint with user-initiated
 * priority and starts the call with the report parameters and the company and branch read from the
 * settings service. It then stores the returned task's Id with a new cancellation source in the
 * manager's runningTasks. Finally it hands the task to the generic repository, which awaits it and
 * wraps the outcome in a ResponseModel.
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
    public class ProductWiseProfitReportService : IProductWiseProfitReportService
    {
        private readonly IGenericRepository _genericRepository;
        private readonly ISettingsService _settingsService;
        /// <summary>
        /// The constructor creates this manager itself rather than receiving it as a dependency.
        /// </summary>
        private readonly ApiManager<IProductWiseProfitReportEndPoint> ReportEndPoint;


        public ProductWiseProfitReportService(IGenericRepository genericRepository, ISettingsService settingsService)
        {
            _genericRepository = genericRepository;
            _settingsService = settingsService;
            ReportEndPoint = new ApiManager<IProductWiseProfitReportEndPoint>();
        }

        /// <summary>
        /// Only this variant asks the repository for ReturnType.ModelList, so the reply is read as
        /// a list of report items. The PDF and Excel variants below use ReturnType.Model.
        /// </summary>
        public async Task<ResponseModel<ProductWiseProfitReportItem>> ProductWiseProfitReport(ProductWiseProfitReportParams model)
        {


            var cts = new CancellationTokenSource();
            // Company and branch are read from the settings service on every call, so a settings
            // change applies to the next report without recreating the service.
            var listPageTask = ReportEndPoint.RemoteRequestAsync(ReportEndPoint.api.GetApi(Priority.UserInitiated).ProductWiseProfitReport(model, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, default(CancellationToken)));
            // The cancellation source is stored under the Id of this request's task, which ties
            // the source to this request in the manager's table.
            ReportEndPoint.runningTasks.Add(listPageTask.Id, cts);

            var json = JsonConvert.SerializeObject(model);

            return await _genericRepository.PostAsync<ProductWiseProfitReportItem>(listPageTask, ReturnType.ModelList);

        }

        public async Task<ResponseModel<ProductWiseProfitReportItem>> ProductWiseProfitReportPdf(ProductWiseProfitReportParams model)
        {


            var cts = new CancellationTokenSource();
            var listPageTask = ReportEndPoint.RemoteRequestAsync(ReportEndPoint.api.GetApi(Priority.UserInitiated).ProductWiseProfitReportPdf(model, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, default(CancellationToken)));
            ReportEndPoint.runningTasks.Add(listPageTask.Id, cts);

            var json = JsonConvert.SerializeObject(model);

            // ReturnType.Model reads the reply as a single item rather than a list; the Excel
            // method below does the same.
            return await _genericRepository.PostAsync<ProductWiseProfitReportItem>(listPageTask, ReturnType.Model);

        }

        public async Task<ResponseModel<ProductWiseProfitReportItem>> ProductWiseProfitReportExcel(ProductWiseProfitReportParams model)
        {


            var cts = new CancellationTokenSource();
            var listPageTask = ReportEndPoint.RemoteRequestAsync(ReportEndPoint.api.GetApi(Priority.UserInitiated).ProductWiseProfitReportExcel(model, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, default(CancellationToken)));
            ReportEndPoint.runningTasks.Add(listPageTask.Id, cts);

            var json = JsonConvert.SerializeObject(model);

            return await _genericRepository.PostAsync<ProductWiseProfitReportItem>(listPageTask, ReturnType.Model);

        }
    }
}
