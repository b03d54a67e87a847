/*
 * Fetches customer invoice reports from the server as a row list, a PDF or an Excel export. All
 * three methods post the caller's parameters with the active company and branch ids taken from
 * settings. Each one stores its CancellationTokenSource in the endpoint manager's runningTasks
 * under the request Id before the generic repository awaits and parses the reply.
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
	public class CustomerInvoiceReportService : ICustomerInvoiceReportService
	{
		private readonly IGenericRepository _genericRepository;
		private readonly ISettingsService _settingsService;
		private readonly ApiManager<ICustomerInvoiceReportEndPoint> ReportEndPoint;
		public CustomerInvoiceReportService(IGenericRepository genericRepository, ISettingsService settingsService)
		{
			_genericRepository = genericRepository;
			_settingsService = settingsService;
			ReportEndPoint = new ApiManager<ICustomerInvoiceReportEndPoint>();
		}

		/// <summary>
		/// ReturnType.ModelList makes the repository read the reply as a list of invoice rows,
		/// where the export methods use ReturnType.Model.
		/// </summary>
		public async Task<ResponseModel<CustomerInvoiceReportItem>> CustomerInvoiceReport(CustomerInvoiceParams model)
		{
			CancellationTokenSource tokenSource = new CancellationTokenSource();
			var response = ReportEndPoint.RemoteRequestAsync<HttpResponseMessage>(ReportEndPoint.api.GetApi(Priority.Background).CustomerInvoiceReport(model, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, tokenSource.Token));
			// Keyed by request Id, the stored token source lets the endpoint manager cancel this
			// call before it completes.
			ReportEndPoint.runningTasks.Add(response.Id, tokenSource);
			var data = JsonConvert.SerializeObject(model);
			return await _genericRepository.PostAsync<CustomerInvoiceReportItem>(response, ReturnType.ModelList);
		}

		/// <summary>
		/// Same parameters as the row report; the PDF endpoint's reply is read as a single model.
		/// </summary>
		public async Task<ResponseModel<CustomerInvoiceReportItem>> CustomerInvoiceReportPdf(CustomerInvoiceParams model)
		{
			CancellationTokenSource tokenSource = new CancellationTokenSource();
			var response = ReportEndPoint.RemoteRequestAsync<HttpResponseMessage>(ReportEndPoint.api.GetApi(Priority.Background).CustomerInvoiceReportPdf(model, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, tokenSource.Token));
			ReportEndPoint.runningTasks.Add(response.Id, tokenSource);
			var data = JsonConvert.SerializeObject(model);
			return await _genericRepository.PostAsync<CustomerInvoiceReportItem>(response, ReturnType.Model);
		}

		/// <summary>
		/// Identical to the PDF method except for the endpoint it calls.
		/// </summary>
		public async Task<ResponseModel<CustomerInvoiceReportItem>> CustomerInvoiceReportExcel(CustomerInvoiceParams model)
		{
			CancellationTokenSource tokenSource = new CancellationTokenSource();
			var response = ReportEndPoint.RemoteRequestAsync<HttpResponseMessage>(ReportEndPoint.api.GetApi(Priority.Background).CustomerInvoiceReportExcel(model, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, tokenSource.Token));
			ReportEndPoint.runningTasks.Add(response.Id, tokenSource);
			var data = JsonConvert.SerializeObject(model);
			return await _genericRepository.PostAsync<CustomerInvoiceReportItem>(response, ReturnType.Model);
		}

	}
}
