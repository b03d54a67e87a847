/*
 * Retrieves customer ledger reports as a row list, a PDF or an Excel export. Every call posts the
 * given parameters along with the active company and branch ids from settings. The
 * CancellationTokenSource is registered in runningTasks by request Id, and the generic repository
 * then awaits the request and parses its body.
 */
using LorroTix.Api.Core;
using LorroTix.Api.Interface;
using LorroTix.Enumerations;
using LorroTix.Models;
using LorroTix.Models.Reports;
using LorroTix.Models.Reports.Parameters;
using LorroTix.Services.Interface;
using Fusillade;
using Newtonsoft.Json;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace LorroTix.Services
{
	public class CustomerLedgerReportService : ICustomerLedgerReportService
	{
		private readonly IGenericRepository _genericRepository;
		private readonly ISettingsService _settingsService;
		private readonly ApiManager<ICustomerLedgerReportEndPoint> ReportEndPoint;
		public CustomerLedgerReportService(IGenericRepository genericRepository, ISettingsService settingsService)
		{
			_genericRepository = genericRepository;
			_settingsService = settingsService;
			ReportEndPoint = new ApiManager<ICustomerLedgerReportEndPoint>();
		}

		/// <summary>
		/// With ReturnType.ModelList the reply is parsed into a list of ledger rows; the two export
		/// methods ask for ReturnType.Model.
		/// </summary>
		public async Task<ResponseModel<CustomerLedgerReportItem>> CustomerLedgerReport(CustomerLedgerParams model)
		{
			CancellationTokenSource tokenSource = new CancellationTokenSource();
			var response = ReportEndPoint.RemoteRequestAsync<HttpResponseMessage>(ReportEndPoint.api.GetApi(Priority.Background).CustomerLedgerReport(model, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, tokenSource.Token));
			// The token source stays reachable through runningTasks under this request's Id, so
			// the request can be cancelled from the manager.
			ReportEndPoint.runningTasks.Add(response.Id, tokenSource);
			var data = JsonConvert.SerializeObject(model);
			return await _genericRepository.PostAsync<CustomerLedgerReportItem>(response, ReturnType.ModelList);
		}

		/// <summary>
		/// Uses the same inputs as the ledger list; the PDF endpoint's reply is parsed as one
		/// model.
		/// </summary>
		public async Task<ResponseModel<CustomerLedgerReportItem>> CustomerLedgerReportPdf(CustomerLedgerParams model)
		{
			CancellationTokenSource tokenSource = new CancellationTokenSource();
			var response = ReportEndPoint.RemoteRequestAsync<HttpResponseMessage>(ReportEndPoint.api.GetApi(Priority.Background).CustomerLedgerReportPdf(model, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, tokenSource.Token));
			ReportEndPoint.runningTasks.Add(response.Id, tokenSource);
			var data = JsonConvert.SerializeObject(model);
			return await _genericRepository.PostAsync<CustomerLedgerReportItem>(response, ReturnType.Model);
		}

		/// <summary>
		/// Same flow as the PDF method, sent to the Excel endpoint.
		/// </summary>
		public async Task<ResponseModel<CustomerLedgerReportItem>> CustomerLedgerReportExcel(CustomerLedgerParams model)
		{
			CancellationTokenSource tokenSource = new CancellationTokenSource();
			var response = ReportEndPoint.RemoteRequestAsync<HttpResponseMessage>(ReportEndPoint.api.GetApi(Priority.Background).CustomerLedgerReportExcel(model, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, tokenSource.Token));
			ReportEndPoint.runningTasks.Add(response.Id, tokenSource);
			var data = JsonConvert.SerializeObject(model);
			return await _genericRepository.PostAsync<CustomerLedgerReportItem>(response, ReturnType.Model);
		}

	}
}
