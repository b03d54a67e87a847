/*
 * Builds, in code, a DataTemplate for a list of applied taxes, where each item becomes a card
 * whose single horizontal line shows the tax abbreviation, its rate and what it is applied on.
 * Resources are fetched through FindResource, which checks the page's own dictionary before the
 * application-wide one, so a page-level style or converter with the same key wins. The template is
 * a factory lambda, so each created cell builds its own view tree and repeats the lookups.
 */
using System.Xml.Serialization;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using Plugin.Settings;
using Plugin.Settings.Abstractions;
using Acr.UserDialogs;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Syncfusion.XForms.Buttons;
using Syncfusion.XForms.ComboBox;
using Syncfusion.XForms.PopupLayout;
using Syncfusion.XForms.TextInputLayout;
using Syncfusion.ListView.XForms;
using LorroTix.Models;
using LorroTix.SyncServices;
using LorroTix.ViewModels;
using LorroTix.Services;
using LorroTix.Services.Alert;
 
namespace LorroTix.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PurchaseReturnDetailFormView : ContentPage
	{
		public PurchaseReturnDetailFormView()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Returns null when the key is in neither dictionary; callers cast with "as", so a missing
		/// resource leaves a label unstyled or a value unconverted instead of throwing.
		/// </summary>
		private object FindResource(string key)
		{
			if (Resources != null && Resources.TryGetValue(key, out var value))
				return value;
			if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
				return value;
			return null;
		}

		private DataTemplate CreateAppliedTaxTemplate()
		{
			return new DataTemplate(() =>
			{
				// Fetched once per cell and shared by all three labels of that cell.
				var taxLabelStyle = FindResource("TaxLableFont") as Style;

				var abbreviationLabel = new Label { Style = taxLabelStyle };
				abbreviationLabel.SetBinding(Label.TextProperty, new Binding("Tax.Abbreviation"));

				var rateLabel = new Label { Style = taxLabelStyle };
				// Format "#,0.##" keeps up to two decimals and groups thousands, so a rate of 17.5
				// shows as "(17.5%) -", and a rate of 0 shows as "(0%) -".
				rateLabel.SetBinding(Label.TextProperty, new Binding("Tax.Rate", stringFormat: "({0:#,0.##}%) -"));

				var appliedOnLabel = new Label { Style = taxLabelStyle };
				// The value passes through the EnumDescriptionConverter resource, when found,
				// before being placed into "On {0}"; without it the raw value is formatted.
				appliedOnLabel.SetBinding(Label.TextProperty, new Binding("AppliedOn",
					converter: FindResource("EnumDescriptionConverter") as IValueConverter,
					stringFormat: "On {0}"));

				var taxLine = new StackLayout
				{
					HorizontalOptions = LayoutOptions.FillAndExpand,
					Orientation = StackOrientation.Horizontal
				};
				taxLine.Children.Add(abbreviationLabel);
				taxLine.Children.Add(rateLabel);
				taxLine.Children.Add(appliedOnLabel);

				var contentStack = new StackLayout
				{
					Orientation = StackOrientation.Vertical,
					VerticalOptions = LayoutOptions.FillAndExpand
				};
				Grid.SetRow(contentStack, 0);
				Grid.SetColumn(contentStack, 0);
				contentStack.Children.Add(taxLine);

				// Each nested grid has one star-sized row or column, and every child sits at row
				// 0, column 0, so the content fills the available area.
				var rowGrid = new Grid { VerticalOptions = LayoutOptions.Center };
				Grid.SetRow(rowGrid, 0);
				Grid.SetColumn(rowGrid, 0);
				rowGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
				rowGrid.Children.Add(contentStack);

				var columnGrid = new Grid { RowSpacing = 0 };
				columnGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
				columnGrid.Children.Add(rowGrid);

				var grid = new Grid
				{
					Padding = new Thickness(10, 10, 10, 10),
					RowSpacing = 0
				};
				grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
				grid.Children.Add(columnGrid);

				// The shadow is on only for Android and UWP; elsewhere the card relies on its
				// white outline.
				var frame = new Frame
				{
					Margin = new Thickness(1, 10, 1, 1),
					Padding = new Thickness(1),
					CornerRadius = 2f,
					HasShadow = Device.RuntimePlatform == Device.Android || Device.RuntimePlatform == Device.UWP,
					OutlineColor = Color.White,
					Content = grid
				};

				// The 2-unit padding shows this light grey background as a border around each
				// card.
				var outerGrid = new Grid
				{
					Padding = new Thickness(2),
					BackgroundColor = Color.FromRgb(240, 240, 240)
				};
				outerGrid.Children.Add(frame);

				return new ViewCell { View = outerGrid };
			});
		}
	}
}
