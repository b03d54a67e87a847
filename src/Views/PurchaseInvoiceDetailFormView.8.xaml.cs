/*
 * A page that shows a purchase invoice's items by binding to a PurchaseInvoiceItemsViewModel it
 * creates itself. Tapping a list row opens that item in a PurchaseInvoiceItemFormView.
 * CreateTaxCell builds, in code, a card-styled list cell with labels bound to a tax's
 * abbreviation, rate and applied-on value. Styles and converters come from FindResource, which
 * checks the page's resources before the application's.
 */
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using LorroTix.Views.Common;
using LorroTix.ViewModels.PurchaseInvoice;

using LorroTix.Models;

using Syncfusion.ListView.XForms;

namespace LorroTix.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PurchaseInvoiceDetailFormView : ContentPage
	{
		private PurchaseInvoiceItemsViewModel ViewModelInvoiceItem;

		public PurchaseInvoiceDetailFormView()
		{
			InitializeComponent();

			ViewModelInvoiceItem = new PurchaseInvoiceItemsViewModel();
			BindingContext = ViewModelInvoiceItem;
			// The view model gets the page's navigation stack so it can push pages itself.
			ViewModelInvoiceItem.Navigation = this.Navigation;

			listView.ItemTapped += ListView_ItemTapped;
		}
		
		void ListView_ItemTapped(object sender, Syncfusion.ListView.XForms.ItemTappedEventArgs e)
		{
			// The `as` cast yields null when the tapped data is not a PurchaseInvoiceItem, and
			// that null is passed on to the form.
			var item = e.ItemData as Models.PurchaseInvoiceItem;
			var page = new PurchaseInvoiceItemFormView((PurchaseInvoiceItem)item);
			Navigation.PushAsync(page);
		}

		private ViewCell CreateTaxCell()
		{
			// A missing style key gives null here, so the label keeps its default look.
			var taxAbbreviationLabel = new Label { Style = FindResource("TaxLableFont") as Style };
			taxAbbreviationLabel.SetBinding(Label.TextProperty, "Tax.Abbreviation");

			var taxRateLabel = new Label { Style = FindResource("TaxLableFont") as Style };
			// "#,0.##" prints a rate of 1250 as "(1,250%) -", 7.5 as "(7.5%) -" and 0 as
			// "(0%) -".
			taxRateLabel.SetBinding(Label.TextProperty, "Tax.Rate", stringFormat: "({0:#,0.##}%) -");

			var appliedOnLabel = new Label { Style = FindResource("TaxLableFont") as Style };
			// AppliedOn goes through the description converter first, and the result then fills
			// "On {0}".
			appliedOnLabel.SetBinding(Label.TextProperty, "AppliedOn",
				converter: FindResource("EnumDescriptionConverter") as IValueConverter,
				stringFormat: "On {0}");

			// The three labels sit side by side as one line, such as abbreviation, "(7.5%) -", "On
			// …".
			var taxLine = new StackLayout
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Orientation = StackOrientation.Horizontal,
				Children = { taxAbbreviationLabel, taxRateLabel, appliedOnLabel }
			};

			var taxStack = new StackLayout
			{
				Orientation = StackOrientation.Vertical,
				VerticalOptions = LayoutOptions.FillAndExpand,
				Children = { taxLine }
			};
			Grid.SetRow(taxStack, 0);
			Grid.SetColumn(taxStack, 0);

			var taxGrid = new Grid
			{
				VerticalOptions = LayoutOptions.Center,
				RowDefinitions = { new RowDefinition { Height = GridLength.Star } },
				Children = { taxStack }
			};
			Grid.SetRow(taxGrid, 0);
			Grid.SetColumn(taxGrid, 0);

			var contentGrid = new Grid
			{
				RowSpacing = 0,
				ColumnDefinitions = { new ColumnDefinition { Width = GridLength.Star } },
				Children = { taxGrid }
			};

			var grid = new Grid
			{
				Padding = new Thickness(10, 10, 10, 10),
				RowSpacing = 0,
				RowDefinitions = { new RowDefinition { Height = GridLength.Star } },
				Children = { contentGrid }
			};

			// Shadow is on for every platform except macOS.
			var frame = new Frame
			{
				Margin = new Thickness(1, 10, 1, 1),
				Padding = new Thickness(1),
				CornerRadius = 2f,
				HasShadow = Device.RuntimePlatform != Device.macOS,
				OutlineColor = Color.White,
				Content = grid
			};

			var cardGrid = new Grid
			{
				Padding = new Thickness(2),
				BackgroundColor = Color.FromRgb(240, 240, 240),
				Children = { frame }
			};

			return new ViewCell { View = cardGrid };
		}

		private object FindResource(string key)
		{
			// Page resources win over application resources on a duplicate key; null comes back
			// when neither holds the key.
			if (Resources != null && Resources.TryGetValue(key, out var value))
				return value;
			if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
				return value;
			return null;
		}
	}
}
