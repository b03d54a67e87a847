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
			// The service is looked up by the interface name as its key, so it must be registered
			// under that same string.
			this.DialogService = ServiceContainer.Resolve<IDialogService>(nameof(IDialogService));

			InitializeComponent();
		}

		static DataTemplate CreateNameItemTemplate()
		{
			// The factory runs once per item, so each row gets its own label and layout.
			return new DataTemplate(() =>
			{
				var nameLabel = new Label
				{
					Margin = new Thickness(10, 0, 0, 0),
					FontSize = 18,
					TextColor = Color.Black,
					VerticalOptions = LayoutOptions.Center,
					WidthRequest = 500
				};
				// The binding is by string, so every item must expose a public Name property;
				// otherwise the label stays blank without raising an error.
				nameLabel.SetBinding(Label.TextProperty, "Name");

				var itemLayout = new StackLayout
				{
					Padding = new Thickness(2, 0, 0, 2),
					Orientation = StackOrientation.Horizontal
				};
				itemLayout.Children.Add(nameLabel);

				return itemLayout;
			});
		}
	}

	public class CustomStyle : DataGridStyle
	{
		public override Color GetAlternatingRowBackgroundColor()
		{
			return Color.LightGray;
		}
	}
}
