namespace LorroTix.Views
{
    using System;
    using System.ComponentModel;
    
    using Syncfusion.ListView.XForms;
    using Syncfusion.SfAutoComplete.XForms;
    using Xamarin.Forms;
    using Syncfusion.XForms.Buttons;
    using Syncfusion.XForms.TextInputLayout;
    
    using LorroTix.Extensions;
	using LorroTix.Behaviors;
	using LorroTix.Controls;

	public partial class VendorRefundFormView : global::Xamarin.Forms.ContentPage 
	{
		private sealed partial class TotalsTemplate
		{
			/// <summary>
			/// Builds one cell for the totals list: a vertical stack with the foreign-currency
			/// total, a divider and the local total, wrapped in a frame over a light grey grid.
			/// Each call returns a new ViewCell with its own name scope, so cells never share
			/// controls.
			/// </summary>
			internal object LoadDataTemplate()
			{
				global::Xamarin.Forms.RowDefinition __rowDefinition1;
				global::Xamarin.Forms.ColumnDefinition __columnDefinition1;
				global::Xamarin.Forms.Xaml.BindingExtension __bindingExtension23;
				global::Xamarin.Forms.Xaml.BindingExtension __bindingExtension24;
				global::Xamarin.Forms.Label __label9;
				global::Xamarin.Forms.Xaml.StaticResourceExtension __staticResourceExtension1;
				global::Xamarin.Forms.Xaml.BindingExtension __bindingExtension25;
				global::LorroTix.Behaviors.DecimalFormatBehavior __decimalFormatBehavior1;
				global::Xamarin.Forms.Label __label10;
				global::Xamarin.Forms.StackLayout __stackLayout9;
				global::Xamarin.Forms.Xaml.BindingExtension __bindingExtension27;
				global::Xamarin.Forms.BoxView __boxView1;
				global::Xamarin.Forms.StackLayout __stackLayout11;
				global::Xamarin.Forms.Label __label11;
				global::Xamarin.Forms.Xaml.StaticResourceExtension __staticResourceExtension2;
				global::Xamarin.Forms.Xaml.BindingExtension __bindingExtension28;
				global::LorroTix.Behaviors.DecimalFormatBehavior __decimalFormatBehavior2;
				global::Xamarin.Forms.Label __label12;
				global::Xamarin.Forms.StackLayout __stackLayout10;
				global::Xamarin.Forms.StackLayout __stackLayout12;
				global::Xamarin.Forms.Grid __grid4;
				global::Xamarin.Forms.Frame __frame3;
				global::Xamarin.Forms.Grid __grid5;
				global::Xamarin.Forms.ViewCell __viewCell1;
				__viewCell1 = new global::Xamarin.Forms.ViewCell ();
				global::Xamarin.Forms.Internals.NameScope __namescope4 = new global::Xamarin.Forms.Internals.NameScope();
				global::Xamarin.Forms.Internals.NameScope.SetNameScope (__viewCell1, __namescope4);
				// The 13 top margin separates the totals cell from the rows above it, and the grey
				// background shows through the frame's 1-unit margin as a thin border.
				__grid5 = new global::Xamarin.Forms.Grid {Margin = new global::Xamarin.Forms.Thickness (0d, 13d, 0d, 0d), BackgroundColor = new global::Xamarin.Forms.Color (0.9411764740943909d, 0.9411764740943909d, 0.9411764740943909d, 1d)};
				__frame3 = new global::Xamarin.Forms.Frame {Margin = new global::Xamarin.Forms.Thickness (1d, 1d, 1d, 1d), Padding = new global::Xamarin.Forms.Thickness (1d, 1d, 1d, 1d), CornerRadius = 2f, HasShadow = false, HorizontalOptions = global::Xamarin.Forms.LayoutOptions.FillAndExpand};
				// EndAndExpand pushes the totals block to the bottom right of the frame instead of
				// stretching it across the row.
				__grid4 = new global::Xamarin.Forms.Grid {Padding = new global::Xamarin.Forms.Thickness (10d, 10d, 10d, 10d), BackgroundColor = global::Xamarin.Forms.Color.Transparent, HorizontalOptions = global::Xamarin.Forms.LayoutOptions.EndAndExpand, VerticalOptions = global::Xamarin.Forms.LayoutOptions.EndAndExpand};
				__rowDefinition1 = new global::Xamarin.Forms.RowDefinition {Height = (global::Xamarin.Forms.GridLength)new global::Xamarin.Forms.GridLengthTypeConverter ().ConvertFromInvariantString ("*"), };
				__grid4.RowDefinitions.Add (__rowDefinition1);
				__columnDefinition1 = new global::Xamarin.Forms.ColumnDefinition {Width = (global::Xamarin.Forms.GridLength)new global::Xamarin.Forms.GridLengthTypeConverter ().ConvertFromInvariantString ("*"), };
				__grid4.ColumnDefinitions.Add (__columnDefinition1);

				__stackLayout12 = new global::Xamarin.Forms.StackLayout {Orientation = global::Xamarin.Forms.StackOrientation.Vertical, };
				global::Xamarin.Forms.Grid.SetRow (__stackLayout12, 0);
				global::Xamarin.Forms.Grid.SetColumn (__stackLayout12, 0);

				__stackLayout9 = new global::Xamarin.Forms.StackLayout {Orientation = global::Xamarin.Forms.StackOrientation.Horizontal, };
				__bindingExtension23 = new global::Xamarin.Forms.Xaml.BindingExtension ();
				__bindingExtension23.Path = "ShowExchangeRate";
				var __bindingBase23 = ((global::Xamarin.Forms.Xaml.IMarkupExtension<global::Xamarin.Forms.BindingBase>)__bindingExtension23).ProvideValue (null);
				// Both the foreign row and the divider bind to ShowExchangeRate on their own, so
				// hiding one does not hide the other; keep the two bindings on the same path.
				__stackLayout9.SetBinding (global::Xamarin.Forms.VisualElement.IsVisibleProperty, __bindingBase23);

				__label9 = new global::Xamarin.Forms.Label {FontSize = 12d, TextColor = global::Xamarin.Forms.Color.Green, };
				__bindingExtension24 = new global::Xamarin.Forms.Xaml.BindingExtension ();
				// With a SelectedCurrency.Code of "USD" the label reads "Total Amount (USD):".
				// When SelectedCurrency is null the path yields no value, so the text falls back
				// to the label's default.
				__bindingExtension24.StringFormat = "Total Amount ({0}):";
				__bindingExtension24.Path = "SelectedCurrency.Code";
				var __bindingBase24 = ((global::Xamarin.Forms.Xaml.IMarkupExtension<global::Xamarin.Forms.BindingBase>)__bindingExtension24).ProvideValue (null);
				__label9.SetBinding (global::Xamarin.Forms.Label.TextProperty, __bindingBase24);
				__stackLayout9.Children.Add (__label9);

				__label10 = new global::Xamarin.Forms.Label {FontSize = 12d, HorizontalOptions = global::Xamarin.Forms.LayoutOptions.End, TextColor = global::Xamarin.Forms.Color.Black, };
				__decimalFormatBehavior1 = new global::LorroTix.Behaviors.DecimalFormatBehavior ();
				__bindingExtension25 = new global::Xamarin.Forms.Xaml.BindingExtension ();
				// TwoWay has no source to write back to here, since a Label never edits its text;
				// the binding still reads the value the same way as a OneWay binding.
				__bindingExtension25.Mode = global::Xamarin.Forms.BindingMode.TwoWay;
				__staticResourceExtension1 = new global::Xamarin.Forms.Xaml.StaticResourceExtension {Key = "DecimalConverter", };
				// The parent chain runs innermost first, from the binding out to the cell, so the
				// "DecimalConverter" static resource can be looked up through each ancestor's
				// resources before the page-level parents in parentValues; reordering it changes
				// which dictionary is searched first.
				var __serviceProvider1 = CreateConverterServiceProvider (new object[] { __bindingExtension25, __decimalFormatBehavior1, __label10, __stackLayout9, __stackLayout12, __grid4, __frame3, __grid5, __viewCell1 }, __namescope4, 493, 90);
				// The converter must be resolved and assigned before ProvideValue on the binding
				// below, because the binding captures Converter at that moment; setting it
				// afterwards would leave the built binding without it.
				__bindingExtension25.Converter = (global::Xamarin.Forms.IValueConverter)((global::Xamarin.Forms.Xaml.IMarkupExtension)__staticResourceExtension1).ProvideValue (__serviceProvider1);
				__bindingExtension25.Path = "VendorRefund.TotalAmountInForgienCurrency";
				var __bindingBase25 = ((global::Xamarin.Forms.Xaml.IMarkupExtension<global::Xamarin.Forms.BindingBase>)__bindingExtension25).ProvideValue (null);
				// The amount is bound to the behavior rather than straight to the label's Text, so
				// DecimalFormatBehavior decides how the figure reaches the label.
				__decimalFormatBehavior1.SetBinding (global::LorroTix.Behaviors.DecimalFormatBehavior.TextProperty, __bindingBase25);
				__label10.Behaviors.Add (__decimalFormatBehavior1);
				__stackLayout9.Children.Add (__label10);
				__stackLayout12.Children.Add (__stackLayout9);

				__stackLayout11 = new global::Xamarin.Forms.StackLayout {Orientation = global::Xamarin.Forms.StackOrientation.Horizontal, };
				// An 85-unit line aligned to the end sits under the foreign amount to separate it
				// from the local total.
				__boxView1 = new global::Xamarin.Forms.BoxView {HeightRequest = 1d, HorizontalOptions = global::Xamarin.Forms.LayoutOptions.End, WidthRequest = 85d, Color = global::Xamarin.Forms.Color.Silver, };
				__bindingExtension27 = new global::Xamarin.Forms.Xaml.BindingExtension ();
				__bindingExtension27.Path = "ShowExchangeRate";
				var __bindingBase27 = ((global::Xamarin.Forms.Xaml.IMarkupExtension<global::Xamarin.Forms.BindingBase>)__bindingExtension27).ProvideValue (null);
				__boxView1.SetBinding (global::Xamarin.Forms.VisualElement.IsVisibleProperty, __bindingBase27);
				__stackLayout11.Children.Add (__boxView1);
				__stackLayout12.Children.Add (__stackLayout11);

				__stackLayout10 = new global::Xamarin.Forms.StackLayout {Orientation = global::Xamarin.Forms.StackOrientation.Horizontal, };
				// The local currency label is fixed text, not bound, so it stays the same whatever
				// currency is selected.
				__label11 = new global::Xamarin.Forms.Label {FontSize = 12d, Text = "Total Amount (PKR):", TextColor = global::Xamarin.Forms.Color.Green, };
				__stackLayout10.Children.Add (__label11);

				__label12 = new global::Xamarin.Forms.Label {FontSize = 12d, HorizontalOptions = global::Xamarin.Forms.LayoutOptions.End, TextColor = global::Xamarin.Forms.Color.Black, };
				__decimalFormatBehavior2 = new global::LorroTix.Behaviors.DecimalFormatBehavior ();
				__bindingExtension28 = new global::Xamarin.Forms.Xaml.BindingExtension ();
				__bindingExtension28.Mode = global::Xamarin.Forms.BindingMode.TwoWay;
				__staticResourceExtension2 = new global::Xamarin.Forms.Xaml.StaticResourceExtension {Key = "DecimalConverter", };
				var __serviceProvider2 = CreateConverterServiceProvider (new object[] { __bindingExtension28, __decimalFormatBehavior2, __label12, __stackLayout10, __stackLayout12, __grid4, __frame3, __grid5, __viewCell1 }, __namescope4, 517, 90);
				__bindingExtension28.Converter = (global::Xamarin.Forms.IValueConverter)((global::Xamarin.Forms.Xaml.IMarkupExtension)__staticResourceExtension2).ProvideValue (__serviceProvider2);
				// Same converter and behavior as the foreign amount, so both totals go through
				// identical formatting.
				__bindingExtension28.Path = "VendorRefund.TotalAmount";
				var __bindingBase28 = ((global::Xamarin.Forms.Xaml.IMarkupExtension<global::Xamarin.Forms.BindingBase>)__bindingExtension28).ProvideValue (null);
				__decimalFormatBehavior2.SetBinding (global::LorroTix.Behaviors.DecimalFormatBehavior.TextProperty, __bindingBase28);
				__label12.Behaviors.Add (__decimalFormatBehavior2);
				__stackLayout10.Children.Add (__label12);
				__stackLayout12.Children.Add (__stackLayout10);

				__grid4.Children.Add (__stackLayout12);
				__frame3.Content = __grid4;
				__grid5.Children.Add (__frame3);
				__viewCell1.View = __grid5;
				return __viewCell1;
			}

			private global::System.IServiceProvider CreateConverterServiceProvider (object[] parents, global::Xamarin.Forms.Internals.INameScope nameScope, int lineNumber, int linePosition)
			{
				// The static resource lookup searches the cell-level parents, nearest first, then
				// the application resources.
				var allParents = parents;
				// The target property is BindingExtension.Converter, which tells the static
				// resource lookup what it is providing a value for.
				var valueTargetProvider = new global::Xamarin.Forms.Xaml.Internals.SimpleValueTargetProvider (allParents, global::System.Reflection.RuntimeReflectionExtensions.GetRuntimeProperty (typeof (global::Xamarin.Forms.Xaml.BindingExtension), "Converter"), nameScope);
				var serviceProvider = new global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider ();
				serviceProvider.Add (typeof (global::Xamarin.Forms.Xaml.IProvideValueTarget), valueTargetProvider);
				serviceProvider.Add (typeof (global::Xamarin.Forms.Xaml.IReferenceProvider), valueTargetProvider);
				// The line and position only tag errors raised while resolving the resource, such
				// as a missing "DecimalConverter" key, with a place in the markup; they do not
				// affect layout.
				serviceProvider.Add (typeof (global::Xamarin.Forms.Xaml.IXmlLineInfoProvider), new global::Xamarin.Forms.Xaml.Internals.XmlLineInfoProvider (new global::Xamarin.Forms.Xaml.XmlLineInfo (lineNumber, linePosition)));
				return serviceProvider;
			}
		}
	}
}
