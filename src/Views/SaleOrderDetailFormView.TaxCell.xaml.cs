/*
 * Builds the row template for a list of tax lines, where each row is a framed cell showing the
 * item's tax abbreviation, its rate and what the tax is applied on, in one horizontal line of
 * labels. The DataTemplate factory builds a fresh view tree each time the template creates
 * content, so rows never share views. Styles and the converter are fetched by key through
 * FindResource, which checks the page's resources first and the application's second.
 */
using Xamarin.Forms;

namespace LorroTix.Views
{
	public partial class SaleOrderDetailFormView : ContentPage
	{
		private DataTemplate LoadDataTemplate()
		{
			return new DataTemplate(() =>
			{
				Grid outerGrid = new Grid
				{
					Padding = 2,
					BackgroundColor = Color.FromRgb(240, 240, 240)
				};

				Frame frame = new Frame
				{
					StyleId = "frame",
					Margin = new Thickness(1, 10, 1, 1),
					HasShadow = Device.RuntimePlatform != Device.macOS,
					OutlineColor = Color.White,
					Padding = 1,
					CornerRadius = 2,
				};
				
				Grid mainGrid = new Grid
				{
					StyleId = "grid",
					Padding = new Thickness(10, 10, 10, 10),
					RowSpacing = 0,
					RowDefinitions = { new RowDefinition { Height = new GridLength(1, GridUnitType.Star) } }
				};

				Grid nestedGrid = new Grid
				{
					RowSpacing = 0,
					ColumnDefinitions = { new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) } }
				};

				Grid nestedGrid1 = new Grid
				{
					VerticalOptions = LayoutOptions.Center,
					RowDefinitions = { new RowDefinition { Height = new GridLength(1, GridUnitType.Star) } }
				};
				Grid.SetRow(nestedGrid1, 0);
				Grid.SetColumn(nestedGrid1, 0);

				StackLayout mainStackL = new StackLayout
				{
					Orientation = StackOrientation.Vertical,
					VerticalOptions = LayoutOptions.FillAndExpand,
				};
				Grid.SetRow(mainStackL, 0);
				Grid.SetColumn(mainStackL, 0);

				StackLayout stackl1 = new StackLayout
				{
					HorizontalOptions = LayoutOptions.FillAndExpand,
					Orientation = StackOrientation.Horizontal
				};

				Label nestedLable = new Label
				{
					Style = FindResource("TaxLableFont") as Style
				};
					nestedLable.SetBinding(Label.TextProperty, new Binding("Tax.Abbreviation"));
					stackl1.Children.Add(nestedLable);

				Label nestedLable1 = new Label
				{
					Style = FindResource("TaxLableFont") as Style
				};
					// The "#,0.##" format keeps up to two decimal places and always prints at least
					// one digit, so a 0 rate shows "(0%) -" and 7.5 shows "(7.5%) -".
					nestedLable1.SetBinding(Label.TextProperty, new Binding("Tax.Rate", stringFormat: "({0:#,0.##}%) -"));
					stackl1.Children.Add(nestedLable1);

				Label nestedLable2 = new Label
				{
					Style = FindResource("TaxLableFont") as Style
				};
					// The converter turns the AppliedOn value into display text before "On {0}" is
					// applied. If the key is missing, the converter is null and the raw value's
					// text is shown instead.
					nestedLable2.SetBinding(Label.TextProperty, new Binding("AppliedOn", stringFormat: "On {0}", converter: FindResource("EnumDescriptionConverter") as IValueConverter));
					stackl1.Children.Add(nestedLable2);

					mainStackL.Children.Add(stackl1);

					nestedGrid1.Children.Add(mainStackL);
					nestedGrid.Children.Add(nestedGrid1);

					mainGrid.Children.Add(nestedGrid);

					frame.Content = mainGrid;

					outerGrid.Children.Add(frame);

				// The bindings resolve against the cell's BindingContext, which is the list item
				// for that row.
				ViewCell viewcell = new ViewCell
				{
					View = outerGrid
				};
				return viewcell;
			});
		}

		private object FindResource(string key)
		{
			// A page-level key hides an application-level key with the same name.
			if (Resources != null && Resources.TryGetValue(key, out object value))
				return value;
			if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
				return value;
			// Callers cast the null result with `as`, so a missing key degrades to no style or no
			// converter instead of throwing.
			return null;
		}
	}
}
