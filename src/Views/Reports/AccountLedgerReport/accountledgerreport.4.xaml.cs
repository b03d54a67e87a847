/*
 * Defines a compiled XAML report page that gets a dialog service before it builds its layout. It
 * also defines a data grid style that shades alternating rows light gray.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Acr.UserDialogs;

using LorroTix.Views.Masters;

using LorroTix.Models;
using LorroTix.Models.Transactions;
using LorroTix.Models.Masters;
using LorroTix.ViewModels.Transactions;
using LorroTix.ViewModels.Masters;
using LorroTix.Logic;
using LorroTix.Resources;
using Syncfusion.SfDataGrid.XForms;
using Syncfusion.SfDataGrid.XForms.DataPager;
using LorroTix.ViewModels.Reports;
using Xamarin.Forms.Extended;
using Syncfusion.XForms.ComboBox;
using Xamarin.Essentials;
using LorroTix.Models.Attributes;

namespace LorroTix.Views.Reports.AccountLedgerReport
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AccountLedgerReport : ContentPage
	{

		IDialogService DialogService { get; }

		public AccountLedgerReport()
		{
			// Resolved before InitializeComponent, so the dialog service is already set while the
			// XAML layout is built.
			this.DialogService = ServiceContainer.Resolve<IDialogService>(nameof(IDialogService));

			InitializeComponent();
		}
	}

	public class CustomStyle : DataGridStyle
	{
		/// <summary>
		/// Returns a fixed light gray for alternating rows, whatever the theme or platform.
		/// </summary>
		public override Color GetAlternatingRowBackgroundColor()
		{
			return Color.LightGray;
		}
	}
}
