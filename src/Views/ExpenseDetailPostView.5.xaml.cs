/*
 * Builds an expense detail page whose binding context is a fresh ExpenseRowPostViewModel, created
 * in the constructor after InitializeComponent loads the XAML. Two factory methods return data
 * templates built in code. One shows an item's Name in a padded horizontal row. The other wraps a
 * tax's abbreviation and rate in a framed, shaded card inside a ViewCell. Label styles for that
 * card are looked up by key through GetTemplateResource, which checks the page's resources before
 * the application's.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Syncfusion.SfDataGrid;
using Syncfusion.XForms;
using Syncfusion.XForms.PopupLayout;
using Syncfusion.XForms.Buttons;

using LorroTix.Services;
using LorroTix.Models;
using LorroTix.ViewModels;
using System.Net.Http.Headers;
using System.Net.Http;
using System.Runtime.CompilerServices;

namespace LorroTix.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	[XamlFilePath("Views\\Expense\\ExpenseDetailPostView.xaml")]
	public partial class ExpenseDetailPostView : ContentPage
	{
		protected ExpenseRowPostViewModel viewModel = null;
		
		public ExpenseDetailPostView()
		{
			InitializeComponent();
			
			// Assigning both the field and BindingContext in one step keeps code-behind and XAML
			// bindings pointing at the same view model instance.
			this.BindingContext = viewModel = new ExpenseRowPostViewModel();
		}

		private DataTemplate CreateNameItemTemplate()
		{
			// The factory lambda runs for each item the template is applied to, so every item gets
			// its own label and layout; this template returns a bare layout rather than a cell.
			return new DataTemplate(() =>
			{
				var layout = new StackLayout
				{
					Padding = new Thickness(2, 0, 0, 2),
					Orientation = StackOrientation.Horizontal
				};

				var nameLabel = new Label
				{
					Margin = new Thickness(10, 0, 0, 0),
					VerticalOptions = LayoutOptions.Center
				};
				// The binding resolves against each item's binding context, so items need a Name
				// property for text to appear.
				nameLabel.SetBinding(Label.TextProperty, new Binding("Name"));
				layout.Children.Add(nameLabel);

				return layout;
			});
		}

		private DataTemplate CreateTaxItemTemplate()
		{
			return new DataTemplate(() =>
			{
				var outerGrid = new Grid
				{
					Padding = new Thickness(2),
					BackgroundColor = Color.FromRgb(240, 240, 240)
				};

				var frame = new Frame
				{
					Margin = new Thickness(1, 10, 1, 1),
					Padding = new Thickness(1),
					CornerRadius = 2f,
					HasShadow = Device.RuntimePlatform != Device.macOS,
					OutlineColor = Color.White
				};
				// Sets a StyleId only when none has been given.
				if (frame.StyleId == null)
				{
					frame.StyleId = "frame";
				}

				var grid = new Grid
				{
					Padding = new Thickness(10, 10, 10, 10),
					RowSpacing = 0
				};
				if (grid.StyleId == null)
				{
					grid.StyleId = "grid";
				}
				grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

				var columnGrid = new Grid
				{
					RowSpacing = 0
				};
				columnGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

				var contentGrid = new Grid
				{
					VerticalOptions = LayoutOptions.Center
				};
				// Row and column 0 place the content in the single star-sized cell of its parent
				// grid.
				Grid.SetRow(contentGrid, 0);
				Grid.SetColumn(contentGrid, 0);
				contentGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

				var verticalLayout = new StackLayout
				{
					Orientation = StackOrientation.Vertical,
					VerticalOptions = LayoutOptions.FillAndExpand
				};
				Grid.SetRow(verticalLayout, 0);
				Grid.SetColumn(verticalLayout, 0);

				var taxLayout = new StackLayout
				{
					HorizontalOptions = LayoutOptions.FillAndExpand,
					Orientation = StackOrientation.Horizontal
				};

				var abbreviationLabel = new Label
				{
					Style = (Style)GetTemplateResource("TaxLableFont")
				};
				abbreviationLabel.SetBinding(Label.TextProperty, new Binding("Tax.Abbreviation"));
				taxLayout.Children.Add(abbreviationLabel);

				var rateLabel = new Label
				{
					Style = (Style)GetTemplateResource("TaxLableFont")
				};
				// Rate is shown as stored, not multiplied by 100, with up to two decimals and
				// group separators: 17 shows "(17%)", 7.5 shows "(7.5%)" and 1500 shows "(1,500%)".
				// A rate of 0 shows as "(0%)".
				rateLabel.SetBinding(Label.TextProperty, new Binding("Tax.Rate", stringFormat: "({0:#,0.##}%)"));
				taxLayout.Children.Add(rateLabel);

				verticalLayout.Children.Add(taxLayout);
				contentGrid.Children.Add(verticalLayout);
				columnGrid.Children.Add(contentGrid);
				grid.Children.Add(columnGrid);
				frame.Content = grid;
				outerGrid.Children.Add(frame);

				return new ViewCell { View = outerGrid };
			});
		}

		private object GetTemplateResource(string key)
		{
			// Page resources win over application resources when both hold the key.
			if (Resources != null && Resources.TryGetValue(key, out object value))
			{
				return value;
			}
			if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
			{
				return value;
			}
			return null;
		}
	}
}
