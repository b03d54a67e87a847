/*
 * Requests customer delivery reports from the server in three forms: a list of report rows, a PDF
 * and an Excel export. Each method sends the same parameter model with the active company and
 * branch ids from settings. It registers its CancellationTokenSource in the endpoint manager under
 * the request's Id, then lets the generic repository post the request and parse the reply.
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
	public class CustomerDeliveryReportService : ICustomerDeliveryReportService
	{
		private readonly IGenericRepository _genericRepository;
		private readonly ISettingsService _settingsService;
		private readonly ApiManager<ICustomerDeliveryReportEndPoint> ReportEndPoint;
		public CustomerDeliveryReportService(IGenericRepository genericRepository, ISettingsService settingsService)
		{
			_genericRepository = genericRepository;
			_settingsService = settingsService;
			ReportEndPoint = new ApiManager<ICustomerDeliveryReportEndPoint>();
		}

		/// <summary>
		/// Passes ReturnType.ModelList, so the reply is read as a list of report rows; the Pdf and
		/// Excel variants pass ReturnType.Model instead.
		/// </summary>
		public async Task<ResponseModel<CustomerDeliveriesReportItem>> CustomerDeliveryReport(CustomerDeliveriesParams model)
		{
			CancellationTokenSource tokenSource = new CancellationTokenSource();
			var response = ReportEndPoint.RemoteRequestAsync<HttpResponseMessage>(ReportEndPoint.api.GetApi(Priority.Background).CustomerDeliveryReport(model, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, tokenSource.Token));
			// The token source is stored in runningTasks keyed by request Id, so the manager can
			// cancel this request while it runs.
			ReportEndPoint.runningTasks.Add(response.Id, tokenSource);
			var data = JsonConvert.SerializeObject(model);
			return await _genericRepository.PostAsync<CustomerDeliveriesReportItem>(response, ReturnType.ModelList);
		}

		/// <summary>
		/// Takes the same parameters as the list report; only the endpoint call and the
		/// single-model result type differ.
		/// </summary>
		public async Task<ResponseModel<CustomerDeliveriesReportItem>> CustomerDeliveryReportPdf(CustomerDeliveriesParams model)
		{
			CancellationTokenSource tokenSource = new CancellationTokenSource();
			var response = ReportEndPoint.RemoteRequestAsync<HttpResponseMessage>(ReportEndPoint.api.GetApi(Priority.Background).CustomerDeliveryReportPdf(model, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, tokenSource.Token));
			ReportEndPoint.runningTasks.Add(response.Id, tokenSource);
			var data = JsonConvert.SerializeObject(model);
			return await _genericRepository.PostAsync<CustomerDeliveriesReportItem>(response, ReturnType.Model);
		}

		/// <summary>
		/// Mirrors the Pdf variant step for step, calling the Excel endpoint instead.
		/// </summary>
		public async Task<ResponseModel<CustomerDeliveriesReportItem>> CustomerDeliveryReportExcel(CustomerDeliveriesParams model)
		{
			CancellationTokenSource tokenSource = new CancellationTokenSource();
			var response = ReportEndPoint.RemoteRequestAsync<HttpResponseMessage>(ReportEndPoint.api.GetApi(Priority.Background).CustomerDeliveryReportExcel(model, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, tokenSource.Token));
			ReportEndPoint.runningTasks.Add(response.Id, tokenSource);
			var data = JsonConvert.SerializeObject(model);
			return await _genericRepository.PostAsync<CustomerDeliveriesReportItem>(response, ReturnType.Model);
		}

	}
}
