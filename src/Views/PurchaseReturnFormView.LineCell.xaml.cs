/*
 * Builds, in code, the list cell for one purchase-return line: a framed card showing the product
 * name, description, quantity, price, discount and tax on the left; net amount, tax rate and a
 * validation flag on the right; and a serial number along the bottom. Styles and converters are
 * looked up by key through FindResource, which checks the page's resources before the
 * application's. All bindings in the cell have no source, so they resolve against the cell's
 * BindingContext, the list item. Each cell gets its own name scope, into which a few of its views
 * are registered by name.
 */
using System;
using System.ComponentModel;
using LorroTix.Behaviors;
using Syncfusion.SfPullToRefresh.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace LorroTix.Views
{
	public partial class PurchaseReturnFormView : ContentPage
	{
		/// <summary>
		/// Looks in the page's Resources first, then in the application's, so a page-level entry
		/// overrides an application-level entry with the same key. Returns null when neither has
		/// the key.
		/// </summary>
		private object FindResource(string key)
		{
			object value;
			if (Resources != null && Resources.TryGetValue(key, out value))
				return value;
			if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
				return value;
			return null;
		}

		/// <summary>
		/// A missing key yields a null Style. A value of another type throws InvalidCastException
		/// here.
		/// </summary>
		private Style LabelStyle(string key)
		{
			return (Style)FindResource(key);
		}

		/// <summary>
		/// Same lookup and cast rules as LabelStyle, applied to converters.
		/// </summary>
		private IValueConverter Converter(string key)
		{
			return (IValueConverter)FindResource(key);
		}

		/// <summary>
		/// Shared shape of the green, non-wrapping captions above the quantity, price and discount
		/// values.
		/// </summary>
		private Label CaptionLabel(string text)
		{
			var label = new Label
			{
				LineBreakMode = LineBreakMode.NoWrap,
				Style = LabelStyle("LableFont"),
				Text = text,
				TextColor = Color.Green
			};
			return label;
		}

		/// <summary>
		/// Called once per cell. Every view is new, so cells never share view instances.
		/// </summary>
		private ViewCell CreateItemViewCell()
		{
			var cell = new ViewCell();
			// A fresh scope per cell lets every cell register the same names further down.
			var nameScope = new NameScope();
			NameScope.SetNameScope(cell, nameScope);

			var outerGrid = new Grid
			{
				Padding = new Thickness(2),
				BackgroundColor = Color.Transparent
			};
			// The outer grid, frame and inner grid all follow the item's IsEnabled, one way only.
			outerGrid.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsEnabled", BindingMode.OneWay));

			var frame = new Frame
			{
				Margin = new Thickness(1, 10, 1, 1),
				Padding = new Thickness(1),
				CornerRadius = 2f,
				HasShadow = Device.RuntimePlatform == Device.Android
					|| Device.RuntimePlatform == Device.iOS
					|| Device.RuntimePlatform == Device.UWP
			};
			frame.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsEnabled", BindingMode.OneWay));
			// The card's outline colour comes from the item's BorderColor.
			frame.SetBinding(Frame.OutlineColorProperty, new Binding("BorderColor", BindingMode.OneWay));

			var grid = new Grid
			{
				Padding = new Thickness(10, 10, 10, 10),
				RowSpacing = 0
			};
			grid.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsEnabled", BindingMode.OneWay));
			grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

			var contentGrid = new Grid { RowSpacing = 0 };
			// Star widths 70 and 30 split the row 70% to details and 30% to totals, whatever the
			// cell width.
			contentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(70, GridUnitType.Star) });
			contentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(30, GridUnitType.Star) });

			// Left column: product details and amounts
			var detailsGrid = new Grid { VerticalOptions = LayoutOptions.Center };
			Grid.SetRow(detailsGrid, 0);
			Grid.SetColumn(detailsGrid, 0);
			detailsGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

			var detailsStack = new StackLayout { Orientation = StackOrientation.Vertical };
			Grid.SetRow(detailsStack, 0);
			Grid.SetColumn(detailsStack, 0);

			var nameStack = new StackLayout { Orientation = StackOrientation.Horizontal };
			var productNameLabel = new Label
			{
				LineBreakMode = LineBreakMode.WordWrap,
				Style = LabelStyle("HeadingLableFont")
			};
			productNameLabel.SetBinding(Label.TextProperty, new Binding("Product.Name"));
			nameStack.Children.Add(productNameLabel);
			detailsStack.Children.Add(nameStack);

			var descriptionStack = new StackLayout { Orientation = StackOrientation.Horizontal };
			var description = new Label();
			// Visibility and text both come from Description. Whether the label shows depends on
			// the converter stored under this key.
			description.SetBinding(VisualElement.IsVisibleProperty, new Binding("Description", converter: Converter("StringNullOrEmptyBoolConverter")));
			description.LineBreakMode = LineBreakMode.WordWrap;
			description.Style = LabelStyle("LableFont");
			description.SetBinding(Label.TextProperty, new Binding("Description"));
			descriptionStack.Children.Add(description);
			detailsStack.Children.Add(descriptionStack);

			var amountsStack = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				Spacing = 13
			};

			var quantityStack = new StackLayout { Orientation = StackOrientation.Vertical };
			quantityStack.Children.Add(CaptionLabel("Qty"));
			var quantityLabel = new Label
			{
				LineBreakMode = LineBreakMode.NoWrap,
				Style = LabelStyle("LableFont")
			};
			// An item quantity of 1234.5 shows as "1,234.50" under comma-grouping cultures.
			quantityLabel.SetBinding(Label.TextProperty, new Binding("MyQuantity", stringFormat: "{0:#,0.00}"));
			quantityStack.Children.Add(quantityLabel);
			amountsStack.Children.Add(quantityStack);

			var priceStack = new StackLayout { Orientation = StackOrientation.Vertical };
			priceStack.Children.Add(CaptionLabel("Price"));
			var priceLabel = new Label
			{
				LineBreakMode = LineBreakMode.NoWrap,
				Style = LabelStyle("LableFont")
			};
			// The label's Text is not bound. Price goes through DecimalConverter into the
			// behavior's Text property, and the behavior attached to the label decides what it
			// displays.
			var priceFormat = new DecimalFormatBehavior();
			priceFormat.SetBinding(DecimalFormatBehavior.TextProperty, new Binding("Price", converter: Converter("DecimalConverter")));
			priceLabel.Behaviors.Add(priceFormat);
			priceStack.Children.Add(priceLabel);
			amountsStack.Children.Add(priceStack);

			var discountStack = new StackLayout { Orientation = StackOrientation.Vertical };
			discountStack.Children.Add(CaptionLabel("Disc"));
			var discountLabel = new Label
			{
				LineBreakMode = LineBreakMode.NoWrap,
				Style = LabelStyle("LableFont")
			};
			// Unlike the price, the discount is bound straight to Text through the converter, with
			// no behavior.
			discountLabel.SetBinding(Label.TextProperty, new Binding("DiscountAmount", converter: Converter("DecimalConverter")));
			discountStack.Children.Add(discountLabel);
			amountsStack.Children.Add(discountStack);

			var taxStack = new StackLayout { Orientation = StackOrientation.Vertical };
			var taxCaption = new Label();
			// The caption and the value below use the same TaxAmount binding and converter, so
			// they appear and disappear together.
			taxCaption.SetBinding(VisualElement.IsVisibleProperty, new Binding("TaxAmount", converter: Converter("IfDecimalValueExistConverter")));
			taxCaption.LineBreakMode = LineBreakMode.NoWrap;
			taxCaption.Style = LabelStyle("LableFont");
			taxCaption.Text = "Tax Amount";
			taxCaption.TextColor = Color.Green;
			taxStack.Children.Add(taxCaption);
			var taxLabel = new Label();
			taxLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("TaxAmount", converter: Converter("IfDecimalValueExistConverter")));
			taxLabel.LineBreakMode = LineBreakMode.NoWrap;
			taxLabel.Style = LabelStyle("LableFont");
			// StringFormat is applied after DecimalConverter, so a converted value of 12.5 shows
			// as "12.50".
			taxLabel.SetBinding(Label.TextProperty, new Binding("TaxAmount", BindingMode.OneWay, Converter("DecimalConverter"), stringFormat: "{0:0.00}"));
			taxStack.Children.Add(taxLabel);
			amountsStack.Children.Add(taxStack);

			detailsStack.Children.Add(amountsStack);
			detailsGrid.Children.Add(detailsStack);
			contentGrid.Children.Add(detailsGrid);

			// Right column: net amount, tax rate and validation state
			var totalsGrid = new Grid
			{
				HorizontalOptions = LayoutOptions.EndAndExpand,
				VerticalOptions = LayoutOptions.Start
			};
			Grid.SetRow(totalsGrid, 0);
			Grid.SetColumn(totalsGrid, 1);

			var totalsStack = new StackLayout { Orientation = StackOrientation.Vertical };

			var netAmountStack = new StackLayout
			{
				HorizontalOptions = LayoutOptions.EndAndExpand,
				Orientation = StackOrientation.Horizontal
			};
			var netAmountLabel = new Label
			{
				FontAttributes = FontAttributes.Bold,
				LineBreakMode = LineBreakMode.WordWrap,
				Style = LabelStyle("LableFont")
			};
			var netAmountFormat = new DecimalFormatBehavior();
			// Same pattern as the price: NetAmount reaches the label only through the behavior.
			netAmountFormat.SetBinding(DecimalFormatBehavior.TextProperty, new Binding("NetAmount", converter: Converter("DecimalConverter")));
			netAmountLabel.Behaviors.Add(netAmountFormat);
			netAmountStack.Children.Add(netAmountLabel);
			totalsStack.Children.Add(netAmountStack);

			var taxRateLabel = new Label
			{
				HorizontalOptions = LayoutOptions.EndAndExpand,
				HorizontalTextAlignment = TextAlignment.End
			};
			// Visibility follows TaxId, while the text below comes from TaxRate.
			taxRateLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("TaxId", converter: Converter("ValidObjectConverter")));
			taxRateLabel.Style = LabelStyle("LableFont");
			// The percent sign sits outside the placeholder, so it is literal text rather than a
			// percent specifier. A rate of 18 shows as "+18.00% Tax" and is not multiplied by 100.
			taxRateLabel.SetBinding(Label.TextProperty, new Binding("TaxRate", stringFormat: "+{0:#,0.00}% Tax"));
			taxRateLabel.TextColor = Color.FromHex("#1AA1D6");
			totalsStack.Children.Add(taxRateLabel);

			var errorLabel = new Label();
			// The text is fixed, and DisplayError only switches it on or off.
			errorLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("DisplayError", BindingMode.OneWay));
			errorLabel.Style = LabelStyle("LableFont");
			errorLabel.Text = "Validation Error";
			errorLabel.TextColor = Color.Red;
			totalsStack.Children.Add(errorLabel);

			totalsGrid.Children.Add(totalsStack);
			contentGrid.Children.Add(totalsGrid);

			// Bottom row: serial number
			var serialGrid = new Grid { VerticalOptions = LayoutOptions.Center };
			Grid.SetRow(serialGrid, 1);
			Grid.SetColumn(serialGrid, 0);
			// Placed under both content columns by spanning the 70/30 split.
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
			// Hidden or shown by the converter under this key, the same way as the description.
			lblSerialNumber.SetBinding(VisualElement.IsVisibleProperty, new Binding("SerialNumber", converter: Converter("StringNullOrEmptyBoolConverter")));
			lblSerialNumber.LineBreakMode = LineBreakMode.WordWrap;
			lblSerialNumber.Style = LabelStyle("LableFont");
			lblSerialNumber.SetBinding(Label.TextProperty, new Binding("SerialNumber"));
			serialRow.Children.Add(lblSerialNumber);
			serialStack.Children.Add(serialRow);
			serialGrid.Children.Add(serialStack);
			contentGrid.Children.Add(serialGrid);

			grid.Children.Add(contentGrid);
			frame.Content = grid;
			outerGrid.Children.Add(frame);
			// The view tree is complete and attached before any name is registered.
			cell.View = outerGrid;

			((INameScope)nameScope).RegisterName("frame", frame);
			// A StyleId that is already set is kept. Only a null one gets the registered name.
			if (frame.StyleId == null)
				frame.StyleId = "frame";
			((INameScope)nameScope).RegisterName("grid", grid);
			if (grid.StyleId == null)
				grid.StyleId = "grid";
			((INameScope)nameScope).RegisterName("description", description);
			if (description.StyleId == null)
				description.StyleId = "description";
			((INameScope)nameScope).RegisterName("LblSerialNumber", lblSerialNumber);
			if (lblSerialNumber.StyleId == null)
				lblSerialNumber.StyleId = "LblSerialNumber";

			// The cell is returned with BindingContext unset. Its bindings resolve once the list
			// assigns an item.
			return cell;
		}
	}
}
