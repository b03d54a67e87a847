using LorroTix.Models;
using LorroTix.ViewModels.Base;
using System;
using System.Net.Http;
using System.Windows.Input;
using Xamarin.Forms;

namespace LorroTix.ViewModels
{
	class RecurringInvoiceListViewModel : ViewModelBase
	{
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
