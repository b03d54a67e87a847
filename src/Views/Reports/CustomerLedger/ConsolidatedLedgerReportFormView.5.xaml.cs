/*
 * Prepares a report form page by marking the sales summary button active, positioning a control,
 * turning off lazy loading on the search grid and sending menu taps to MenuPopup. It also defines
 * a grid style that shades alternating rows light gray.
 */
using Refit;
using Splendid.Mobile.Helper;
using Splendid.Mobile.Model;
using Splendid.Mobile.Service;
using Splendid.Mobile.ViewModel;
using Splendid.Mobile.Views;
using Splendid.Mobile.Views.Search;
using Syncfusion.SfAutoComplete.XForms;
using Syncfusion.SfDataGrid.XForms;
using Syncfusion.XForms.ComboBox;
using Xamarin.Forms;
using Xamarin.Forms.Extended;
using Xamarin.Forms.Xaml;
using LorroTix.Controls;
using Splendid.Mobile.ViewModel.Report.CustomerLedger;
using Splendid.Mobile.View.Report.CustomerLedger;
using Splendid.Mobile.Service.Report;

namespace LorroTix.Views.Reports.CustomerLedger
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ConsolidatedLedgerReportFormView : ContentPage
	{
		public ConsolidatedLedgerReportFormView()
		{
			InitializeComponent();
			ActiveButton = SalesSummaryButton;
			// Passes a rectangle one page height above the top edge, sized to the page's current
			// Width and Height.
			SetControlPosition(new Rectangle(0, -Height, Width, Height));
			SearchGrid.IsLazyLoading = false;
			// Each tapped menu item arrives as a BasicInformation and is passed to MenuPopup.
			menuInfo.ItemTappedCommand = new Command<BasicInformation>(t =>
			{
				MenuPopup(t);
			});
		}
	}

	public class CustomStyle : DataGridStyle
	{
		public CustomStyle()
		{

		}

		/// <summary>
		/// Only the alternating row background is overridden; every other color comes from
		/// DataGridStyle.
		/// </summary>
		public override Color GetAlternatingRowBackgroundColor()
		{
			return Color.LightGray;
		}
	}
}
