/*
 * Requests vendor ledger reports from the server in three forms: report rows, a PDF and an Excel
 * file. Each method sends the VendorLedgerParams with the active company and branch settings at
 * Fusillade background priority. It registers the call with its cancellation source on the
 * endpoint's running tasks and posts it through the generic repository.
 */
using Newtonsoft.Json;
using LorroTix.Api.Core;
using LorroTix.Api.Interface;
using LorroTix.Enumerations;
using LorroTix.Models;
using LorroTix.Models.Reports;
using LorroTix.Models.Reports.Parameters;
using LorroTix.Services.Interface;
using LorroTix.SQLLIteDB;
using LorroTix.SQLLIteDB.Entity;
using SQLite;
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace LorroTix.Services
{
    public class VendorLedgerReportService : IVendorLedgerReportService
    {
        readonly IGenericRepository _genericRepository;
        readonly ISettingsService _settingsService;
        /// <summary>
        /// One ApiManager per service instance, created in the constructor and shared by the three
        /// report calls.
        /// </summary>
        readonly ApiManager<IVendorLedgerReportEndPoint> ReportEndPoint;
        #region ctor
        public VendorLedgerReportService(IGenericRepository genericRepository, ISettingsService settingsService)
        {
            _genericRepository = genericRepository;
            _settingsService = settingsService;
            ReportEndPoint = new ApiManager<IVendorLedgerReportEndPoint>();
        }
        #endregion
        public async Task<ResponseModel<VendorLedgerReportItem>> VendorLedgerReport(VendorLedgerParams model)
        {
            var cts = new CancellationTokenSource();
            var httpcall = ReportEndPoint.RemoteRequestAsync(ReportEndPoint.api.GetApi(Fusillade.Priority.Background)
                .VendorLedgerReport(model, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, default(CancellationToken)));
            ReportEndPoint.runningTasks.Add(httpcall.Id, cts);
            var js = JsonConvert.SerializeObject(model);
            // ReturnType.ModelList has the repository read the reply as a list of ledger rows.
            return await _genericRepository.PostAsync<VendorLedgerReportItem>(httpcall, ReturnType.ModelList);
        }
        public async Task<ResponseModel<VendorLedgerReportItem>> VendorLedgerReportPdf(VendorLedgerParams model)
        {
            var cts = new CancellationTokenSource();
            var httpcall = ReportEndPoint.RemoteRequestAsync(ReportEndPoint.api.GetApi(Fusillade.Priority.Background)
                .VendorLedgerReportPdf(model, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, default(CancellationToken)));
            ReportEndPoint.runningTasks.Add(httpcall.Id, cts);
            var js = JsonConvert.SerializeObject(model);
            // ReturnType.Model has the repository read one item instead of a list, so the PDF
            // result comes back as a single VendorLedgerReportItem rather than as report rows.
            return await _genericRepository.PostAsync<VendorLedgerReportItem>(httpcall, ReturnType.Model);
        }

        public async Task<ResponseModel<VendorLedgerReportItem>> VendorLedgerReportExcel(VendorLedgerParams model)
        {
            var cts = new CancellationTokenSource();
            var httpcall = ReportEndPoint.RemoteRequestAsync(ReportEndPoint.api.GetApi(Fusillade.Priority.Background)
                .VendorLedgerReportExcel(model, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, default(CancellationToken)));
            ReportEndPoint.runningTasks.Add(httpcall.Id, cts);
            var js = JsonConvert.SerializeObject(model);
            // Same single-item read as the PDF call; only the endpoint method differs.
            return await _genericRepository.PostAsync<VendorLedgerReportItem>(httpcall, ReturnType.Model);
        }
    }


}
