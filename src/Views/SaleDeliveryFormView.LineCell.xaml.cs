/*
 * Builds the row template for the sale delivery list. Each templated cell is a framed card showing
 * the product name, an optional description, the quantity with a validation flag, and an optional
 * serial number, all bound to the row's item. Every call of the template factory creates a new
 * view tree and a new name scope, so names registered for one row cannot clash with another row's.
 * Styles and converters come from FindResource, which checks the page's resources before the
 * application's. RegisterCellName adds the named elements to the cell's scope once the tree is
 * assembled.
 */
using Acr.UserDialogs;
using LorroTix.ViewModels;
using Syncfusion.XForms.Buttons;
using Syncfusion.XForms.TextInputLayout;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace LorroTix.Views
{
	public partial class SaleDeliveryFormView : ContentPage
	{
		/// <summary>
		/// A template is returned rather than a cell, so the list runs the factory once per row;
		/// looked-up resources are the only objects rows share.
		/// </summary>
		private DataTemplate CreateItemTemplate()
		{
			return new DataTemplate(() =>
			{
				var cell = new ViewCell();
				var nameScope = new NameScope();
				// The scope is attached to the cell, the root of this tree, so name lookups from
				// any element in the row resolve within that row.
				NameScope.SetNameScope(cell, nameScope);

				var outerGrid = new Grid
				{
					Padding = new Thickness(2d),
					BackgroundColor = Color.Transparent
				};
				// IsEnabled is bound two-way on the outer grid, the frame and the inner grid, so
				// the item's IsEnabled drives all three levels.
				outerGrid.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsEnabled", BindingMode.TwoWay));

				var frame = new Frame
				{
					Margin = new Thickness(1d, 10d, 1d, 1d),
					Padding = new Thickness(1d),
					CornerRadius = 2f,
					HasShadow = Device.RuntimePlatform == Device.Android
						|| Device.RuntimePlatform == Device.iOS
						|| Device.RuntimePlatform == Device.UWP
				};
				frame.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsEnabled", BindingMode.TwoWay));
				// The frame's outline colour follows the item's BorderColor property.
				frame.SetBinding(Frame.OutlineColorProperty, new Binding("BorderColor", BindingMode.TwoWay));

				var grid = new Grid
				{
					Padding = new Thickness(10d, 10d, 10d, 10d),
					RowSpacing = 0d
				};
				grid.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsEnabled", BindingMode.TwoWay));
				grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

				var contentGrid = new Grid { RowSpacing = 0d };
				// Two equal star columns split the card in half, with product details on the left
				// and quantity on the right; the serial number row below spans both.
				contentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
				contentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

				// Product name and description
				var productGrid = new Grid { VerticalOptions = LayoutOptions.Center };
				productGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
				Grid.SetRow(productGrid, 0);
				Grid.SetColumn(productGrid, 0);

				var productStack = new StackLayout
				{
					Orientation = StackOrientation.Vertical,
					VerticalOptions = LayoutOptions.FillAndExpand
				};
				Grid.SetRow(productStack, 0);
				Grid.SetColumn(productStack, 0);

				var nameStack = new StackLayout
				{
					HorizontalOptions = LayoutOptions.FillAndExpand,
					Orientation = StackOrientation.Horizontal
				};
				var nameLabel = new Label { Style = (Style)FindResource("HeadingLableFont") };
				nameLabel.SetBinding(Label.TextProperty, new Binding("Product.Name"));
				nameStack.Children.Add(nameLabel);
				productStack.Children.Add(nameStack);

				var descriptionStack = new StackLayout { Orientation = StackOrientation.Horizontal };
				var description = new Label();
				// Visibility is derived from Description through the
				// StringNullOrEmptyBoolConverter resource; if that key is missing, FindResource
				// returns null and the binding runs with no converter.
				description.SetBinding(VisualElement.IsVisibleProperty, new Binding("Description", converter: (IValueConverter)FindResource("StringNullOrEmptyBoolConverter")));
				description.LineBreakMode = LineBreakMode.WordWrap;
				description.Style = (Style)FindResource("LableFont");
				description.SetBinding(Label.TextProperty, new Binding("Description"));
				descriptionStack.Children.Add(description);
				productStack.Children.Add(descriptionStack);

				productGrid.Children.Add(productStack);
				contentGrid.Children.Add(productGrid);

				// Quantity and validation
				var quantityGrid = new Grid
				{
					HorizontalOptions = LayoutOptions.End,
					VerticalOptions = LayoutOptions.Start
				};
				Grid.SetRow(quantityGrid, 0);
				Grid.SetColumn(quantityGrid, 1);

				var quantityStack = new StackLayout
				{
					HorizontalOptions = LayoutOptions.EndAndExpand,
					Orientation = StackOrientation.Horizontal
				};
				var quantityCaption = new Label
				{
					Style = (Style)FindResource("LableFont"),
					Text = "Quantity:",
					TextColor = Color.Green
				};
				quantityStack.Children.Add(quantityCaption);

				var quantityLabel = new Label { Style = (Style)FindResource("LableFont") };
				// The format adds group separators and exactly two decimals, so a MyQuantity of
				// 1234.5 shows as 1,234.50 and 0 shows as 0.00.
				quantityLabel.SetBinding(Label.TextProperty, new Binding("MyQuantity", stringFormat: "{0:#,0.00}"));
				quantityStack.Children.Add(quantityLabel);

				var errorStack = new StackLayout
				{
					HorizontalOptions = LayoutOptions.End,
					Orientation = StackOrientation.Horizontal
				};
				var errorLabel = new Label();
				// The fixed red text is visible only while the item's DisplayError is true.
				errorLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("DisplayError", BindingMode.TwoWay));
				errorLabel.Style = (Style)FindResource("LableFont");
				errorLabel.Text = "Validation Error";
				errorLabel.TextColor = Color.Red;
				errorStack.Children.Add(errorLabel);
				quantityStack.Children.Add(errorStack);

				quantityGrid.Children.Add(quantityStack);
				contentGrid.Children.Add(quantityGrid);

				// Serial number
				var serialGrid = new Grid { VerticalOptions = LayoutOptions.Center };
				Grid.SetRow(serialGrid, 1);
				Grid.SetColumn(serialGrid, 0);
				// Row 1 with a span of 2 places the serial number under both the product and the
				// quantity.
				Grid.SetColumnSpan(serialGrid, 2);
				serialGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

				var serialStack = new StackLayout
				{
					Orientation = StackOrientation.Vertical,
					VerticalOptions = LayoutOptions.FillAndExpand
				};
				Grid.SetRow(serialStack, 0);
				Grid.SetColumn(serialStack, 0);

				var serialRow = new StackLayout { Orientation = StackOrientation.Horizontal };
				var lblSerialNumber = new Label();
				lblSerialNumber.SetBinding(VisualElement.IsVisibleProperty, new Binding("SerialNumber", converter: (IValueConverter)FindResource("StringNullOrEmptyBoolConverter")));
				lblSerialNumber.LineBreakMode = LineBreakMode.WordWrap;
				lblSerialNumber.Style = (Style)FindResource("LableFont");
				lblSerialNumber.SetBinding(Label.TextProperty, new Binding("SerialNumber"));
				serialRow.Children.Add(lblSerialNumber);
				serialStack.Children.Add(serialRow);

				serialGrid.Children.Add(serialStack);
				contentGrid.Children.Add(serialGrid);

				grid.Children.Add(contentGrid);
				frame.Content = grid;
				outerGrid.Children.Add(frame);
				cell.View = outerGrid;

				// Names are registered after the tree is complete. Registering the same name twice
				// in one scope throws, and the fresh scope per cell prevents that across rows.
				RegisterCellName(nameScope, "frame", frame);
				RegisterCellName(nameScope, "grid", grid);
				RegisterCellName(nameScope, "description", description);
				RegisterCellName(nameScope, "LblSerialNumber", lblSerialNumber);

				return cell;
			});
		}

		/// <summary>
		/// Adds the element to the cell's scope and copies the name into StyleId only when StyleId
		/// is null, so an existing StyleId is kept.
		/// </summary>
		private static void RegisterCellName(NameScope nameScope, string name, Element element)
		{
			((INameScope)nameScope).RegisterName(name, element);
			if (element.StyleId == null)
			{
				element.StyleId = name;
			}
		}

		/// <summary>
		/// Looks up a key on the page first, then on the running application, and returns null when
		/// neither has it. Callers cast the result, so a missing style leaves the label unstyled,
		/// while a value of the wrong type throws on the cast.
		/// </summary>
		private object FindResource(string key)
		{
			object value;
			if (Resources != null && Resources.TryGetValue(key, out value))
			{
				return value;
			}
			// The null-conditional guards against Application.Current being null when no
			// application instance is running.
			if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
			{
				return value;
			}
			return null;
		}
	}
}
