/*
 * Builds, in code, the list cell that shows one purchase order line. The cell is a framed
 * two-column grid. The left column holds the product name, the description and a row of quantity,
 * price, discount and tax figures. The right column holds the net amount, the tax rate and a
 * validation error flag. Every binding resolves against the cell's BindingContext. Styles and
 * converters come from the application resource dictionary through FindResource, so each key used
 * here must be present before LoadDataTemplate runs.
 */
#pragma warning disable
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using LorroTix.Behaviors;

namespace LorroTix.Views {
	public partial class PurchaseOrderFormView : ContentPage {

		private sealed partial class OrderLineTemplate {

			internal object LoadDataTemplate() {
				// The ViewCell is the root of the built tree and is what the method returns, typed
				// as object.
				var cell = new ViewCell();

				var cellGrid = new Grid {
					Margin = new Thickness(0, 0, 0, 0),
					Padding = new Thickness(2),
					BackgroundColor = Color.Transparent
				};

				// The shadow is on for every runtime platform except macOS.
				var frame = new Frame {
					Margin = new Thickness(1, 10, 1, 1),
					Padding = new Thickness(1),
					CornerRadius = 2f,
					HasShadow = Device.RuntimePlatform != Device.macOS
				};
				// The outline colour follows the bound item's BorderColor in one direction only,
				// from item to view.
				frame.SetBinding(Frame.OutlineColorProperty, new Binding("BorderColor", BindingMode.OneWay));

				var grid = new Grid {
					Padding = new Thickness(10, 10, 10, 10),
					RowSpacing = 0d
				};
				grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

				var contentGrid = new Grid { RowSpacing = 0d };
				// The two star widths split the row 70:30 before spacing. For example, 300 units
				// of width give about 210 to the details and 90 to the totals.
				contentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(70, GridUnitType.Star) });
				contentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(30, GridUnitType.Star) });

				// Left column: product details
				var detailsGrid = new Grid { VerticalOptions = LayoutOptions.Center };
				// These attached properties place detailsGrid in row 0, column 0 of contentGrid,
				// which contentGrid.Children.Add later honours.
				Grid.SetRow(detailsGrid, 0);
				Grid.SetColumn(detailsGrid, 0);
				detailsGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

				var detailsStack = new StackLayout { Orientation = StackOrientation.Vertical };
				Grid.SetRow(detailsStack, 0);
				Grid.SetColumn(detailsStack, 0);

				var productStack = new StackLayout { Orientation = StackOrientation.Horizontal };
				var productName = new Label {
					LineBreakMode = LineBreakMode.TailTruncation,
					Style = (Style)FindResource("HeadingLableFont")
				};
				productName.SetBinding(Label.TextProperty, new Binding("Product.Name"));
				productStack.Children.Add(productName);
				detailsStack.Children.Add(productStack);

				var descriptionStack = new StackLayout { Orientation = StackOrientation.Horizontal };
				var description = new Label();
				// Visibility comes from Description passed through the
				// StringNullOrEmptyBoolConverter resource, so whether the label shows depends on
				// that converter's result.
				description.SetBinding(VisualElement.IsVisibleProperty, new Binding("Description", converter: (IValueConverter)FindResource("StringNullOrEmptyBoolConverter")));
				description.LineBreakMode = LineBreakMode.TailTruncation;
				description.Style = (Style)FindResource("LableFont");
				description.SetBinding(Label.TextProperty, new Binding("Description"));
				descriptionStack.Children.Add(description);
				detailsStack.Children.Add(descriptionStack);

				var amountsStack = new StackLayout {
					Orientation = StackOrientation.Horizontal,
					Spacing = 13d
				};

				var quantityStack = new StackLayout { Orientation = StackOrientation.Vertical };
				var quantityCaption = new Label {
					LineBreakMode = LineBreakMode.NoWrap,
					Style = (Style)FindResource("LableFont"),
					Text = "Qty",
					TextColor = Color.Green
				};
				quantityStack.Children.Add(quantityCaption);
				var quantity = new Label {
					LineBreakMode = LineBreakMode.NoWrap,
					Style = (Style)FindResource("LableFont")
				};
				// With "#,0.00", a quantity of 1234.5 shows as "1,234.50". Separators follow the
				// current culture.
				quantity.SetBinding(Label.TextProperty, new Binding("MyQuantity", stringFormat: "{0:#,0.00}"));
				quantityStack.Children.Add(quantity);
				amountsStack.Children.Add(quantityStack);

				var priceStack = new StackLayout { Orientation = StackOrientation.Vertical };
				var priceCaption = new Label {
					LineBreakMode = LineBreakMode.NoWrap,
					Style = (Style)FindResource("LableFont"),
					Text = "Price",
					TextColor = Color.Green
				};
				priceStack.Children.Add(priceCaption);
				var price = new Label {
					LineBreakMode = LineBreakMode.NoWrap,
					Style = (Style)FindResource("LableFont")
				};
				// The price label gets no Text binding of its own. Its text is left to this
				// behavior, whose Text property receives Price after the DecimalConverter
				// resource.
				var priceFormat = new DecimalFormatBehavior();
				priceFormat.SetBinding(DecimalFormatBehavior.TextProperty, new Binding("Price", converter: (IValueConverter)FindResource("DecimalConverter")));
				price.Behaviors.Add(priceFormat);
				priceStack.Children.Add(price);
				amountsStack.Children.Add(priceStack);

				var discountStack = new StackLayout { Orientation = StackOrientation.Vertical };
				var discountCaption = new Label {
					LineBreakMode = LineBreakMode.NoWrap,
					Style = (Style)FindResource("LableFont"),
					Text = "Disc",
					TextColor = Color.Green
				};
				discountStack.Children.Add(discountCaption);
				var discount = new Label {
					LineBreakMode = LineBreakMode.NoWrap,
					Style = (Style)FindResource("LableFont")
				};
				// Unlike the tax value, the discount binding has no string format, so it shows
				// whatever text the DecimalConverter produces.
				discount.SetBinding(Label.TextProperty, new Binding("DiscountAmount", converter: (IValueConverter)FindResource("DecimalConverter")));
				discountStack.Children.Add(discount);
				amountsStack.Children.Add(discountStack);

				var taxStack = new StackLayout { Orientation = StackOrientation.Vertical };
				var taxCaption = new Label();
				// The caption and the value bind visibility to TaxAmount through the same
				// converter, so they show or hide together.
				taxCaption.SetBinding(VisualElement.IsVisibleProperty, new Binding("TaxAmount", converter: (IValueConverter)FindResource("IfDecimalValueExistConverter")));
				taxCaption.LineBreakMode = LineBreakMode.NoWrap;
				taxCaption.Style = (Style)FindResource("LableFont");
				taxCaption.Text = "Tax Amount";
				taxCaption.TextColor = Color.Green;
				taxStack.Children.Add(taxCaption);
				var tax = new Label();
				tax.SetBinding(VisualElement.IsVisibleProperty, new Binding("TaxAmount", converter: (IValueConverter)FindResource("IfDecimalValueExistConverter")));
				tax.LineBreakMode = LineBreakMode.NoWrap;
				tax.Style = (Style)FindResource("LableFont");
				// The string format applies to the converter's output. "0.00" has no grouping, so
				// a numeric 1234.5 would read "1234.50".
				tax.SetBinding(Label.TextProperty, new Binding("TaxAmount", BindingMode.OneWay, (IValueConverter)FindResource("DecimalConverter"), stringFormat: "{0:0.00}"));
				taxStack.Children.Add(tax);
				amountsStack.Children.Add(taxStack);

				detailsStack.Children.Add(amountsStack);
				detailsGrid.Children.Add(detailsStack);
				contentGrid.Children.Add(detailsGrid);

				// Right column: totals
				var totalsGrid = new Grid {
					HorizontalOptions = LayoutOptions.EndAndExpand,
					VerticalOptions = LayoutOptions.Start
				};
				Grid.SetRow(totalsGrid, 0);
				Grid.SetColumn(totalsGrid, 1);

				var totalsStack = new StackLayout { Orientation = StackOrientation.Vertical };

				var netAmountStack = new StackLayout {
					HorizontalOptions = LayoutOptions.EndAndExpand,
					Orientation = StackOrientation.Horizontal
				};
				var netAmount = new Label {
					FontAttributes = FontAttributes.Bold,
					LineBreakMode = LineBreakMode.TailTruncation,
					Style = (Style)FindResource("LableFont")
				};
				var netAmountFormat = new DecimalFormatBehavior();
				netAmountFormat.SetBinding(DecimalFormatBehavior.TextProperty, new Binding("NetAmount", converter: (IValueConverter)FindResource("DecimalConverter")));
				netAmount.Behaviors.Add(netAmountFormat);
				netAmountStack.Children.Add(netAmount);
				totalsStack.Children.Add(netAmountStack);

				var taxRate = new Label { HorizontalOptions = LayoutOptions.EndAndExpand };
				// Visibility depends on TaxId through ValidObjectConverter, while the text comes
				// from TaxRate. A rate of 7.5 reads "+7.50% Tax".
				taxRate.SetBinding(VisualElement.IsVisibleProperty, new Binding("TaxId", converter: (IValueConverter)FindResource("ValidObjectConverter")));
				taxRate.Style = (Style)FindResource("LableFont");
				taxRate.SetBinding(Label.TextProperty, new Binding("TaxRate", stringFormat: "+{0:#,0.00}% Tax"));
				taxRate.TextColor = Color.FromRgb(26, 161, 214);
				totalsStack.Children.Add(taxRate);

				var errorStack = new StackLayout {
					HorizontalOptions = LayoutOptions.End,
					Orientation = StackOrientation.Horizontal
				};
				var error = new Label();
				// The text is fixed; only its visibility follows the item's DisplayError, one way.
				error.SetBinding(VisualElement.IsVisibleProperty, new Binding("DisplayError", BindingMode.OneWay));
				error.Style = (Style)FindResource("LableFont");
				error.Text = "Validation Error";
				error.TextColor = Color.Red;
				errorStack.Children.Add(error);
				totalsStack.Children.Add(errorStack);

				totalsGrid.Children.Add(totalsStack);
				// totalsGrid was given column 1 earlier, so it lands in the 30-share column beside
				// the details.
				contentGrid.Children.Add(totalsGrid);

				grid.Children.Add(contentGrid);
				frame.Content = grid;
				cellGrid.Children.Add(frame);
				cell.View = cellGrid;

				// The name scope is attached to the cell, so its names are looked up per cell
				// rather than shared across cells. Only frame, grid and description are
				// registered, and each also gets a matching StyleId.
				INameScope nameScope = new NameScope();
				NameScope.SetNameScope(cell, nameScope);
				nameScope.RegisterName("frame", frame);
				frame.StyleId = "frame";
				nameScope.RegisterName("grid", grid);
				grid.StyleId = "grid";
				nameScope.RegisterName("description", description);
				description.StyleId = "description";

				return cell;
			}

			/// <summary>
			/// Resolves a resource key in the application dictionary, whose indexer throws for a
			/// key it does not hold.
			/// </summary>
			object FindResource(string key) {
				// Callers cast the result straight to Style or IValueConverter, so a resource of
				// another type throws InvalidCastException while the cell is being built.
				return Application.Current.Resources[key];
			}
		}
	}
}
