using LorroTix.Models;
using LorroTix.ViewModels.Base;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Windows.Input;
using Xamarin.Forms;

namespace LorroTix.ViewModels
{
	/// <summary>
	/// The view model of Region List
	/// </summary>
	public class RegionListViewModel : ViewModelBase
	{
		#region Constructor

		/// <summary>
		/// Initializes an instance of RegionListViewModel
		/// </summary>
		/// <param name="connectionService">The object of IConnectionService</param>
		/// <param name="navigationService">The object of INavigation is used to get source</param>
		/// <param name="dialogService">An instance of Dialog Service.</param>
		/// <param name="settingService">An instance of Settings Service.</param>
		public RegionListViewModel(Services.Interface.IConnectionService connectionService,
		   Services.Interface.INavigationService navigationService, Services.Interface.IDialogService dialogService, Services.Interface.ISettingsService settingService)
		  : base(connectionService, navigationService, dialogService, settingService)
		{
			PageTitle = "Regions";
			// Must follow PageTitle, which it reads: "Regions" gives " to create a regions from
			// your Computer / Laptop.".
			LastContent = " to create a " + PageTitle.ToLower() + " from your Computer / Laptop.";
		}
		/// <summary>
		/// Get-only; set once in the constructor.
		/// </summary>
		public string LastContent { get; }
		#endregion

		#region ICommand

		/// <summary>
		/// It used to open a link.
		/// </summary>
		public ICommand RedirectCommand
		{
			get
			{
				return new Command<string>(OnClickLink);
			}
		}
		#endregion

		#region Private Method

		/// <summary>
		/// It is used to open the given url. 
		/// </summary>
		/// <param name="url">Given url</param>
		public void OnClickLink(string url)
		{
			// url must be an absolute URI; new Uri throws on null or relative strings.
			Device.OpenUri(new Uri(url));
		}
		#endregion
	}
}
