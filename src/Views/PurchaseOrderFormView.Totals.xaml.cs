/*
 * Builds, in code, the purchase order totals cell: a light-gray grid holding a frame with a
 * vertical stack of rows for gross, discount percent and amount, tax, an optional foreign-currency
 * net, and the primary-currency net. None of the bindings name a source, so every path resolves
 * against whatever binding context the cell inherits. Read-only figures are labels whose text
 * comes from a DecimalFormatBehavior bound through the "DecimalConverter" resource. The two
 * discount entries write back through two-way bindings and raise view-model commands via
 * EventToCommandBehavior. Error text and error state for the discount and net fields come from the
 * PurchaseOrder.ValidationErrors indexer through converters.
 */
using Xamarin.Forms;
using LorroTix.Controls;

namespace LorroTix.Views
{
	public partial class PurchaseOrderFormView : ContentPage
	{
		
		/// <summary>
		/// Looks the key up in the page's own resource dictionary first and falls back to the
		/// application-wide dictionary, so a page-level resource with the same key takes
		/// precedence. The result is cast to IValueConverter, so a resource of another type under
		/// that key fails at the cast.
		/// </summary>
		IValueConverter GetConverter(string key)
		{
			object converter;
			// The null check comes first because a page may have no resource dictionary, and the
			// && short-circuit keeps TryGetValue from being called on null.
			if (Resources != null && Resources.TryGetValue(key, out converter))
				return (IValueConverter)converter;
			return (IValueConverter)Application.Current.Resources[key];
		}

		/// <summary>
		/// Each call builds a fresh ViewCell and control tree, so no controls are shared between
		/// cells. This shape fits a DataTemplate factory.
		/// </summary>
		ViewCell OnLoadDataTemplate()
		{
			Grid VendorGrid = new Grid() {
				Padding = new Thickness(5),
				BackgroundColor = Color.Transparent,
				HorizontalOptions = LayoutOptions.EndAndExpand,
				VerticalOptions = LayoutOptions.EndAndExpand
			};

			// One star row and one star column hold the single stacked child. The Grid.SetRow and
			// SetColumn calls below only set attached values, because those elements sit inside
			// StackLayouts, which place children in the order they are added.
			RowDefinition rowDefinition = new RowDefinition();
			rowDefinition.Height = new GridLength(1, GridUnitType.Star);
			VendorGrid.RowDefinitions.Add(rowDefinition);

			ColumnDefinition columnDefinition = new ColumnDefinition();
			columnDefinition.Width = new GridLength(1, GridUnitType.Star);
			VendorGrid.ColumnDefinitions.Add(columnDefinition);

			StackLayout VendormainStackLayout = new StackLayout() { Orientation = StackOrientation.Vertical };

			StackLayout VendorTitleLayout = new StackLayout() { Orientation = StackOrientation.Horizontal };
			Grid.SetRow(VendorTitleLayout, 0);
			var grossLabel = new Label() { FontSize = 12, Text = "Gross: ", TextColor = Color.Green };
			Grid.SetColumn(grossLabel, 0);
			VendorTitleLayout.Children.Add(grossLabel);
			
			// FillAndExpand takes the rest of the row's width, and End alignment puts the number
			// at the right edge, so figures in different rows line up on the right.
			var VendorValueLabel = new Label() { FontSize = 12, HorizontalOptions = LayoutOptions.FillAndExpand, HorizontalTextAlignment = TextAlignment.End, TextColor = Color.Black };
			Grid.SetColumn(VendorValueLabel, 1);
			var grossFormatBehavior = new LorroTix.Behaviors.DecimalFormatBehavior();
			// The label's text is not bound directly. The behavior's Text property carries the
			// bound value, converted by DecimalConverter, and the behavior supplies the label's
			// display.
			grossFormatBehavior.SetBinding(LorroTix.Behaviors.DecimalFormatBehavior.TextProperty, new Binding("PurchaseOrder.GrossAmount", BindingMode.TwoWay, GetConverter("DecimalConverter")));
			VendorValueLabel.Behaviors.Add(grossFormatBehavior);
			VendorTitleLayout.Children.Add(VendorValueLabel);
			VendormainStackLayout.Children.Add(VendorTitleLayout);

			// The -7 top margin pulls the discount row up toward the gross row. The discount
			// label's own 8-unit top margin pushes it down beside the taller input containers.
			StackLayout TaxLayout = new StackLayout() { Orientation = StackOrientation.Horizontal, Margin = new Thickness(0, -7, 0, 0) };
			Grid.SetRow(TaxLayout, 1);
			var discountLabel = new Label() { FontSize = 12, Margin = new Thickness(0, 8, 0, 0), Text = "Discount: ", TextColor = Color.Green };
			Grid.SetColumn(discountLabel, 0);
			TaxLayout.Children.Add(discountLabel);
			StackLayout DiscountChildLayout = new StackLayout() { Orientation = StackOrientation.Horizontal };
			Grid.SetColumn(DiscountChildLayout, 1);
			
			Syncfusion.XForms.TextInputLayout.SfTextInputLayout DiscountInputLayout = new Syncfusion.XForms.TextInputLayout.SfTextInputLayout {
				ContainerBackgroundColor = Color.White,
				ErrorColor = Color.Red,
				FocusedColor = Color.Red,
				HorizontalOptions = LayoutOptions.FillAndExpand
			};
			// Both bindings read the same ValidationErrors entry keyed "DiscountPercent". One
			// converter turns it into the message shown, the other into the HasError flag that
			// switches on the red error styling.
			DiscountInputLayout.SetBinding(Syncfusion.XForms.TextInputLayout.SfTextInputLayout.ErrorTextProperty, new Binding("PurchaseOrder.ValidationErrors[DiscountPercent]", converter: GetConverter("FirstValidationErrorConverter")));
			DiscountInputLayout.SetBinding(Syncfusion.XForms.TextInputLayout.SfTextInputLayout.HasErrorProperty, new Binding("PurchaseOrder.ValidationErrors[DiscountPercent]", converter: GetConverter("ValidPropertyConverter")));

			var DiscountPercentEntry = new Entry() {
				BackgroundColor = Color.White,
				FontSize = 12,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				HorizontalTextAlignment = TextAlignment.End,
				Keyboard = Keyboard.Numeric,
				Placeholder = "Percent",
				PlaceholderColor = Color.Black,
				TextColor = Color.Black,
				WidthRequest = 80
			};
			// Editing is enabled or disabled together with the context's IsEnabled value.
			DiscountPercentEntry.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsEnabled", BindingMode.TwoWay));
			DiscountPercentEntry.SetBinding(Entry.TextProperty, new Binding("PurchaseOrder.DiscountPercent", BindingMode.TwoWay, GetConverter("DecimalConverter")));
			var percentChangeBehavior = new LorroTix.Behaviors.EventToCommandBehavior();
			// This command fires on every TextChanged event, so each keystroke in the percent box
			// reaches PercentChangeCommand while the two-way Text binding also updates
			// DiscountPercent.
			percentChangeBehavior.SetBinding(LorroTix.Behaviors.EventToCommandBehavior.CommandProperty, new Binding("PercentChangeCommand"));
			percentChangeBehavior.SetValue(LorroTix.Behaviors.EventToCommandBehavior.EventNameProperty, "TextChanged");
			DiscountPercentEntry.Behaviors.Add(percentChangeBehavior);
			// Setting the entry as InputView lets the SfTextInputLayout draw the container and
			// error text around it.
			DiscountInputLayout.InputView = DiscountPercentEntry;
			DiscountChildLayout.Children.Add(DiscountInputLayout);

			Syncfusion.XForms.TextInputLayout.SfTextInputLayout DiscountAmountInputLayout = new Syncfusion.XForms.TextInputLayout.SfTextInputLayout {
				ContainerBackgroundColor = Color.White,
				ErrorColor = Color.Red,
				FocusedColor = Color.Red,
				HorizontalOptions = LayoutOptions.FillAndExpand
			};
			DiscountAmountInputLayout.SetBinding(Syncfusion.XForms.TextInputLayout.SfTextInputLayout.ErrorTextProperty, new Binding("PurchaseOrder.ValidationErrors[DiscountAmount]", converter: GetConverter("FirstValidationErrorConverter")));
			DiscountAmountInputLayout.SetBinding(Syncfusion.XForms.TextInputLayout.SfTextInputLayout.HasErrorProperty, new Binding("PurchaseOrder.ValidationErrors[DiscountAmount]", converter: GetConverter("ValidPropertyConverter")));

			// Width 83 with a -3 right margin lets the amount box reach slightly past the row's
			// right edge.
			var DiscountAmountEntry = new Entry() {
				BackgroundColor = Color.White,
				FontSize = 12,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				HorizontalTextAlignment = TextAlignment.End,
				Keyboard = Keyboard.Numeric,
				Placeholder = "Amount",
				PlaceholderColor = Color.Black,
				Margin = new Thickness(0,0,-3,0),
				TextColor = Color.Black,
				WidthRequest = 83
			};
			DiscountAmountEntry.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsEnabled", BindingMode.TwoWay));
			DiscountAmountEntry.SetBinding(Entry.TextProperty, new Binding("PurchaseOrder.DiscountAmount", BindingMode.TwoWay, GetConverter("DecimalConverter")));
			var amountChangeBehavior = new LorroTix.Behaviors.EventToCommandBehavior();
			amountChangeBehavior.SetBinding(LorroTix.Behaviors.EventToCommandBehavior.CommandProperty, new Binding("AmountChangeCommand"));
			// Unlike the percent box, the amount command fires only when the entry loses focus,
			// not on each keystroke.
			amountChangeBehavior.SetValue(LorroTix.Behaviors.EventToCommandBehavior.EventNameProperty, "Unfocused");
			DiscountAmountEntry.Behaviors.Add(amountChangeBehavior);
			DiscountAmountInputLayout.InputView = DiscountAmountEntry;
			DiscountChildLayout.Children.Add(DiscountAmountInputLayout);
			TaxLayout.Children.Add(DiscountChildLayout);
			VendormainStackLayout.Children.Add(TaxLayout);

			StackLayout NetLayout = new StackLayout() { Orientation = StackOrientation.Horizontal };
			Grid.SetRow(NetLayout, 2);
			var taxLabel = new Label() { FontSize = 12, Text = "Tax: ", TextColor = Color.Green };
			Grid.SetColumn(taxLabel, 0);
			NetLayout.Children.Add(taxLabel);
			// Despite the name this is a read-only Label, so tax is display-only here.
			var DecimalTaxAmountEntry = new Label() { FontSize = 12, HorizontalOptions = LayoutOptions.FillAndExpand, HorizontalTextAlignment = TextAlignment.End, TextColor = Color.Black };
			Grid.SetColumn(DecimalTaxAmountEntry, 1);
			var taxFormatBehavior = new LorroTix.Behaviors.DecimalFormatBehavior();
			taxFormatBehavior.SetBinding(LorroTix.Behaviors.DecimalFormatBehavior.TextProperty, new Binding("PurchaseOrder.TaxAmount", BindingMode.TwoWay, GetConverter("DecimalConverter")));
			DecimalTaxAmountEntry.Behaviors.Add(taxFormatBehavior);
			NetLayout.Children.Add(DecimalTaxAmountEntry);

			VendormainStackLayout.Children.Add(NetLayout);

			// This stack has no children, so it adds no visible content.
			StackLayout emptyLayout = new StackLayout() { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.EndAndExpand };
			Grid.SetRow(emptyLayout, 3);
			VendormainStackLayout.Children.Add(emptyLayout);

			StackLayout netLayout1 = new StackLayout() { Orientation = StackOrientation.Horizontal };
			// The whole foreign-currency net row is shown only when ShowExchangeRate is true.
			netLayout1.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowExchangeRate"));

			var exchangeCurrencyCodeLabel = new Label() { FontSize = 12, FontAttributes = FontAttributes.Bold, HorizontalTextAlignment = TextAlignment.End, TextColor = Color.Green };
			// The vendor's currency code is inserted into the label. For example, "EUR" displays
			// as "Net (EUR):".
			exchangeCurrencyCodeLabel.SetBinding(Label.TextProperty, new Binding("SelectedVendor.CurrencyCode", stringFormat: "Net ({0}):") );
			netLayout1.Children.Add(exchangeCurrencyCodeLabel);
			var netInForgienCurrency = new Label() { FontSize = 12, HorizontalOptions = LayoutOptions.FillAndExpand, HorizontalTextAlignment = TextAlignment.End, TextColor = Color.Black };
			var netInForgienCurrencyBehavior = new LorroTix.Behaviors.DecimalFormatBehavior();
			// The foreign-currency net uses the same decimal formatting path as gross and tax.
			netInForgienCurrencyBehavior.SetBinding(LorroTix.Behaviors.DecimalFormatBehavior.TextProperty, new Binding("PurchaseOrder.NetInForgienCurrency", BindingMode.TwoWay, GetConverter("DecimalConverter")));
			netInForgienCurrency.Behaviors.Add(netInForgienCurrencyBehavior);
			netLayout1.Children.Add(netInForgienCurrency);

			VendormainStackLayout.Children.Add(netLayout1);
			
			StackLayout netLayout2 = new StackLayout() { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.EndAndExpand };
			// A 2-unit-high, 162-wide gray rule separates the foreign net from the primary net.
			// Only the line is bound to ShowExchangeRate; its containing stack is added either
			// way.
			var netLayout2Line = new BoxView() { HeightRequest = 2, HorizontalOptions = LayoutOptions.End, WidthRequest = 162, Color = Color.DarkGray };
			netLayout2Line.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowExchangeRate"));
			netLayout2.Children.Add(netLayout2Line);
			
			VendormainStackLayout.Children.Add(netLayout2);

			StackLayout netLayoutPrmaryCurrency = new StackLayout() { Orientation = StackOrientation.Horizontal };
			var primaryCurrencyCodeLabel = new Label() { FontAttributes = FontAttributes.Bold, FontSize = 12, TextColor = Color.Green };
			Grid.SetColumn(primaryCurrencyCodeLabel, 0);
			// This row reads CurrencyCode from the context itself, not from SelectedVendor, so it
			// shows the primary currency.
			primaryCurrencyCodeLabel.SetBinding(Label.TextProperty, new Binding("CurrencyCode", stringFormat: "Net ({0}):"));
			netLayoutPrmaryCurrency.Children.Add(primaryCurrencyCodeLabel);
			Syncfusion.XForms.TextInputLayout.SfTextInputLayout NetInputLayout = new Syncfusion.XForms.TextInputLayout.SfTextInputLayout {
				ContainerBackgroundColor = Color.White,
				ErrorColor = Color.Red,
				FocusedColor = Color.Red,
				HorizontalOptions = LayoutOptions.FillAndExpand
			};
			// NetAmount errors reach the net figure through the same converter pair used for the
			// discount fields, even though the value itself is read-only.
			NetInputLayout.SetBinding(Syncfusion.XForms.TextInputLayout.SfTextInputLayout.ErrorTextProperty, new Binding("PurchaseOrder.ValidationErrors[NetAmount]", converter: GetConverter("FirstValidationErrorConverter")));
			NetInputLayout.SetBinding(Syncfusion.XForms.TextInputLayout.SfTextInputLayout.HasErrorProperty, new Binding("PurchaseOrder.ValidationErrors[NetAmount]", converter: GetConverter("ValidPropertyConverter")));
			
			// A bold Label is used as the InputView, so the net total gets the input container's
			// error styling without being editable.
			var NetEntry = new Label() {
				FontAttributes = FontAttributes.Bold,
				FontSize = 12,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				HorizontalTextAlignment = TextAlignment.End,
				TextColor = Color.Black
			};
			Grid.SetColumn(NetEntry, 1);
			var netFormatBehavior = new LorroTix.Behaviors.DecimalFormatBehavior();
			netFormatBehavior.SetBinding(LorroTix.Behaviors.DecimalFormatBehavior.TextProperty, new Binding("PurchaseOrder.NetAmount", BindingMode.TwoWay, GetConverter("DecimalConverter")));
			NetEntry.Behaviors.Add(netFormatBehavior);
			NetInputLayout.InputView = NetEntry;
			netLayoutPrmaryCurrency.Children.Add(NetInputLayout);
			VendormainStackLayout.Children.Add(netLayoutPrmaryCurrency);

			VendorGrid.Children.Add(VendormainStackLayout);

			// The frame gives the totals block a small rounded border with no shadow.
			Frame VendorFrame = new Frame() {
				Margin = new Thickness(1),
				Padding = new Thickness(1),
				CornerRadius = 2,
				HasShadow = false,
				HorizontalOptions = LayoutOptions.FillAndExpand
			};
			VendorFrame.Content = VendorGrid;

			// The outer grid adds a 13-unit top gap and the light-gray backdrop, and EndAndExpand
			// pushes the block to the right.
			Grid VendorFrameGrid = new Grid() {
				Margin = new Thickness(0, 13, 0, 0),
				BackgroundColor = Color.FromRgb(240, 240, 240),
				HorizontalOptions = LayoutOptions.EndAndExpand
			};
			VendorFrameGrid.Children.Add(VendorFrame);

			// The outer grid becomes the cell's view, and the cell passes its binding context down
			// to every binding built above.
			return new ViewCell() { View = VendorFrameGrid };
		}
	}
}
