/*
 * Builds, in code, a list cell for one discount entry: a ViewCell holding nested grids and a named
 * frame, with the discount name on the left and its value on the right. The value area holds three
 * holders (percent, amount, price), each shown or hidden by its own bound flag. Each label inside
 * is also hidden through IfDecimalValueExistConverter. Styles and converters come from
 * FindResource. It checks the parentValues providers first and then application resources, and
 * throws if the key is found nowhere.
 */
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace LorroTix.Views
{
  public partial class SaleReturnDetailFormView
  {
	private sealed partial class DiscountCellTemplate
	{
		internal object LoadDataTemplate()
		{
			// The cell gets its own NameScope so that "frame" is registered per cell and can be
			// looked up by name within it.
			var cell = new ViewCell();
			var nameScope = new NameScope();
			NameScope.SetNameScope(cell, nameScope);

			var outerGrid = new Grid
			{
				Margin = new Thickness(0, 0, 0, 0),
				Padding = new Thickness(2),
				BackgroundColor = Color.Transparent
			};

			var frame = new Frame
			{
				Margin = new Thickness(1, 1, 1, 1),
				Padding = new Thickness(1),
				CornerRadius = 2f,
				HasShadow = Device.RuntimePlatform != Device.macOS
			};
			((INameScope)nameScope).RegisterName("frame", frame);
			// An existing StyleId is kept, and only a null one is set to the registered name.
			if (frame.StyleId == null)
				frame.StyleId = "frame";
			// The frame's outline colour follows the row's BorderColor, and the binding is
			// two-way.
			frame.SetBinding(Frame.OutlineColorProperty, new Binding("BorderColor", BindingMode.TwoWay));

			var contentGrid = new Grid { VerticalOptions = LayoutOptions.Center };
			contentGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

			var spacingGrid = new Grid { RowSpacing = 0d };

			var rowGrid = new Grid { VerticalOptions = LayoutOptions.Center };
			rowGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

			// Discount name column
			var nameColumn = new StackLayout { Orientation = StackOrientation.Vertical };
			var nameRow = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 13 };
			var nameHolder = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center
			};
			var nameLabel = new Label
			{
				LineBreakMode = LineBreakMode.NoWrap,
				Style = (Style)FindResource("LableFont"),
				FontSize = 14d
			};
			nameLabel.SetBinding(Label.TextProperty, new Binding("Discount.Name"));
			nameHolder.Children.Add(nameLabel);
			nameRow.Children.Add(nameHolder);
			nameColumn.Children.Add(nameRow);
			rowGrid.Children.Add(nameColumn);

			// Discount value column
			var valueColumn = new StackLayout { Orientation = StackOrientation.Vertical };
			// The value column goes in column index 1, beside the name column, which stays in the
			// default column 0.
			Grid.SetColumn(valueColumn, 1);
			var valueRow = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 13 };

			var percentHolder = new StackLayout { Orientation = StackOrientation.Horizontal };
			// A value shows only when both the holder's flag and the label's own converter-driven
			// visibility allow it.
			percentHolder.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsDiscountInPercent", BindingMode.TwoWay));
			percentHolder.HorizontalOptions = LayoutOptions.Center;
			percentHolder.VerticalOptions = LayoutOptions.Center;
			var percentLabel = new Label();
			percentLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("DiscountInPercent",
				converter: (IValueConverter)FindResource("IfDecimalValueExistConverter")));
			percentLabel.LineBreakMode = LineBreakMode.NoWrap;
			percentLabel.Style = (Style)FindResource("LableFont");
			percentLabel.FontSize = 14d;
			percentLabel.SetBinding(Label.TextProperty, new Binding("DiscountInPercent",
				converter: (IValueConverter)FindResource("DecimalConverter"), stringFormat: "{0:0.00} %"));
			percentHolder.Children.Add(percentLabel);
			valueRow.Children.Add(percentHolder);

			var amountHolder = new StackLayout { Orientation = StackOrientation.Horizontal };
			amountHolder.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsDiscountInAmount", BindingMode.TwoWay));
			var amountLabel = new Label();
			amountLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("DiscountInAmount",
				converter: (IValueConverter)FindResource("IfDecimalValueExistConverter")));
			amountLabel.LineBreakMode = LineBreakMode.NoWrap;
			amountLabel.Style = (Style)FindResource("LableFont");
			amountLabel.FontSize = 14d;
			amountLabel.SetBinding(Label.TextProperty, new Binding("DiscountInAmount",
				converter: (IValueConverter)FindResource("DecimalConverter"), stringFormat: "{0:0.00}"));
			amountHolder.Children.Add(amountLabel);
			valueRow.Children.Add(amountHolder);

			var priceHolder = new StackLayout { Orientation = StackOrientation.Horizontal };
			priceHolder.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsDiscountInPrice", BindingMode.TwoWay));
			var priceLabel = new Label();
			priceLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("DiscountInPrice",
				converter: (IValueConverter)FindResource("IfDecimalValueExistConverter")));
			priceLabel.LineBreakMode = LineBreakMode.NoWrap;
			priceLabel.Style = (Style)FindResource("LableFont");
			priceLabel.FontSize = 14d;
			priceLabel.SetBinding(Label.TextProperty, new Binding("DiscountInPrice",
				converter: (IValueConverter)FindResource("DecimalConverter"), stringFormat: "{0:0} dp"));
			priceHolder.Children.Add(priceLabel);
			valueRow.Children.Add(priceHolder);

			valueColumn.Children.Add(valueRow);
			rowGrid.Children.Add(valueColumn);

			// Nesting order from inside out: rowGrid, spacingGrid, contentGrid, frame, outerGrid,
			// then the cell's View.
			spacingGrid.Children.Add(rowGrid);
			contentGrid.Children.Add(spacingGrid);
			frame.Content = contentGrid;
			outerGrid.Children.Add(frame);
			cell.View = outerGrid;
			return cell;
		}

		/// <summary>
		/// Returns the first match for the key, so a parent provider overrides an application
		/// resource with the same key. Callers cast the result, so a resource of the wrong type
		/// fails at that cast.
		/// </summary>
		private object FindResource(string key)
		{
			foreach (object parent in parentValues)
			{
				// Providers whose resources have not been created are skipped, and so are values
				// that are not providers.
				if (parent is IResourcesProvider provider && provider.IsResourcesCreated
					&& provider.Resources.TryGetValue(key, out object value))
					return value;
			}
			// Falls back to application resources only when an Application is running. Otherwise,
			// or if the key is still missing, KeyNotFoundException is thrown.
			if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out object appValue))
				return appValue;
			throw new KeyNotFoundException($"StaticResource not found for key {key}");
		}
	}
  }
}
