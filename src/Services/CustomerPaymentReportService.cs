/*
 * Gets customer payment reports as a row list, a PDF or an Excel export. Each method posts the
 * caller's parameters with the active company and branch ids from settings. It registers a
 * CancellationTokenSource in the endpoint manager under the request Id, then hands the request to
 * the generic repository for parsing.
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
	public class CustomerPaymentReportService : ICustomerPaymentReportService
	{
		private readonly IGenericRepository _genericRepository;
		private readonly ISettingsService _settingsService;
		private readonly ApiManager<ICustomerPaymentReportEndPoint> ReportEndPoint;
		public CustomerPaymentReportService(IGenericRepository genericRepository, ISettingsService settingsService)
		{
			_genericRepository = genericRepository;
			_settingsService = settingsService;
			ReportEndPoint = new ApiManager<ICustomerPaymentReportEndPoint>();
		}

		/// <summary>
		/// The reply is parsed as a list of payment rows via ReturnType.ModelList, while the PDF
		/// and Excel calls use ReturnType.Model.
		/// </summary>
		public async Task<ResponseModel<CustomerPaymentReportItem>> CustomerPaymentReport(CustomerPaymentParams model)
		{
			CancellationTokenSource tokenSource = new CancellationTokenSource();
			var response = ReportEndPoint.RemoteRequestAsync<HttpResponseMessage>(ReportEndPoint.api.GetApi(Priority.Background).CustomerPaymentReport(model, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting));
			// Here the token source is only added to runningTasks; the endpoint call itself
			// receives no token, in each of the three methods.
			ReportEndPoint.runningTasks.Add(response.Id, tokenSource);
			var data = JsonConvert.SerializeObject(model);
			return await _genericRepository.PostAsync<CustomerPaymentReportItem>(response, ReturnType.ModelList);
		}

		/// <summary>
		/// Same parameters as the payment list; the PDF reply is read as a single model.
		/// </summary>
		public async Task<ResponseModel<CustomerPaymentReportItem>> CustomerPaymentReportPdf(CustomerPaymentParams model)
		{
			CancellationTokenSource tokenSource = new CancellationTokenSource();
			var response = ReportEndPoint.RemoteRequestAsync<HttpResponseMessage>(ReportEndPoint.api.GetApi(Priority.Background).CustomerPaymentReportPdf(model, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting));
			ReportEndPoint.runningTasks.Add(response.Id, tokenSource);
			var data = JsonConvert.SerializeObject(model);
			return await _genericRepository.PostAsync<CustomerPaymentReportItem>(response, ReturnType.Model);
		}

		/// <summary>
		/// Follows the PDF method exactly, calling the Excel endpoint.
		/// </summary>
		public async Task<ResponseModel<CustomerPaymentReportItem>> CustomerPaymentReportExcel(CustomerPaymentParams model)
		{
			CancellationTokenSource tokenSource = new CancellationTokenSource();
			var response = ReportEndPoint.RemoteRequestAsync<HttpResponseMessage>(ReportEndPoint.api.GetApi(Priority.Background).CustomerPaymentReportExcel(model, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting));
			ReportEndPoint.runningTasks.Add(response.Id, tokenSource);
			var data = JsonConvert.SerializeObject(model);
			return await _genericRepository.PostAsync<CustomerPaymentReportItem>(response, ReturnType.Model);
		}

	}
}
