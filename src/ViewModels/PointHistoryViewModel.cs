using Acr.UserDialogs;
using LorroTix.Models;
using LorroTix.ViewModels.Base;
using System;
using System.Collections.ObjectModel;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace LorroTix.ViewModels
{
	/// <summary>
	/// Loads only the newest page of points history, with no paging.
	/// </summary>
	class PointHistoryViewModel : ViewModelBase
	{
		#region Private Property
		/// <summary>
		/// An instance of Referral program.
		/// </summary>
		private readonly Services.Interface.IReferralProgramService _referralProgramService;

		private readonly LorroTix.Services.Interface.ITaxesService _taxesService;

		// An instance of point history result.
		PointHistoryResult pointHistoryResult;

		// An intstance of Point history.
		ObservableCollection<PointHistoryItem> pointHistoryItems = new ObservableCollection<PointHistoryItem>();
		#endregion

		#region Cnstructor

		/// <summary>
		/// Initialize a instance of PointHistoryViewModel with the given parameter.
		/// </summary>
		/// <param name="connectionService">The object of IConnectionService</param>
		/// <param name="navigationService">The object of INavigationService</param>
		/// <param name="referralProgramService">The object of IReferralPrpgramService</param>
		/// <param name="taxesService">The object of ITaxesService</param>
		/// <param name="dialogService">The object of IDialogService</param>
		/// <param name="settingService">The object of ISettingService</param>
		public PointHistoryViewModel(LorroTix.Services.Interface.IConnectionService connectionService, LorroTix.Services.Interface.INavigationService navigationService,
		   LorroTix.Services.Interface.IReferralProgramService referralProgramService, LorroTix.Services.Interface.ITaxesService taxesService, Services.Interface.IDialogService dialogService, Services.Interface.ISettingsService settingService)
		  : base(connectionService, navigationService, dialogService, settingService)
		{
			_referralProgramService = referralProgramService;
			_taxesService = taxesService;
		}
		#endregion

		#region Property

		/// <summary>
		/// An object of Point History Result model.
		/// </summary>
		public PointHistoryResult PointHistoryResult
		{
			get => pointHistoryResult;
			set
			{
				SetProperty(ref pointHistoryResult, value);
			}
		}
		#endregion

		#region Method
		/// <summary>
		/// Initialize the async method of Point History.
		/// </summary>
		/// <param name="data">The object of data</param>
		/// <returns>Task allowing perform background operation that loads the point history data.</returns>
		public override async Task InitializeAsync(object data)
		{
			using (_dialogService.Loading("Loading"))
			{
				PageTitle = "Points History";
				// First page only: 10 records, newest first by CreatedOn, unfiltered.
				var result = await _referralProgramService.GetPointsLogs(page:1,size:10,orderBy:"CreatedOn", filter:null, ascending:false);
				// A null result leaves PointHistoryResult null rather than throwing.
				PointHistoryResult = result?.Model;
				// The local list is replaced by the server's collection and may be null.
				pointHistoryItems = PointHistoryResult?.PointHistoryItemResult;
				// Null counts as empty, so NoRecordExist and RecordExist are always opposite.
				NoRecordExist = pointHistoryItems == null || pointHistoryItems.Count == 0;
				RecordExist = pointHistoryItems != null && pointHistoryItems.Count > 0;
			}
		}
		#endregion
	}
}
