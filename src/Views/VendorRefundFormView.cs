/*
 * Builds the view cell that shows the refund totals on the vendor refund form: an outer grid holds
 * a frame, the frame holds a padded grid, and that grid holds a vertical stack of three rows. The
 * first row shows the total in the selected foreign currency, with a caption naming the currency
 * code. That row and the divider below it show only while the binding context's ShowExchangeRate
 * is true. The last row always shows the total under a fixed PKR caption, and each amount reaches
 * its label through a DecimalFormatBehavior whose DecimalConverter resource is found through a
 * service provider that the helper builds.
 */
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
			/// Returns the finished ViewCell typed as object, which is the shape a DataTemplate
			/// factory expects. Each call creates a new set of controls and a new name scope, so no
			/// two cells share an element. Leaves are built first and added to their parents from
			/// the inside out, and cell.View is set last.
			/// </summary>
			internal object LoadDataTemplate()
			{
				global::Xamarin.Forms.RowDefinition starRow;
				global::Xamarin.Forms.ColumnDefinition starColumn;
				global::Xamarin.Forms.Xaml.BindingExtension foreignRowVisibleExtension;
				global::Xamarin.Forms.Xaml.BindingExtension foreignCaptionExtension;
				global::Xamarin.Forms.Label foreignTotalCaption;
				global::Xamarin.Forms.Xaml.StaticResourceExtension foreignConverterResource;
				global::Xamarin.Forms.Xaml.BindingExtension foreignTotalExtension;
				global::LorroTix.Behaviors.DecimalFormatBehavior foreignTotalFormat;
				global::Xamarin.Forms.Label foreignTotalLabel;
				global::Xamarin.Forms.StackLayout foreignTotalRow;
				global::Xamarin.Forms.Xaml.BindingExtension dividerVisibleExtension;
				global::Xamarin.Forms.BoxView divider;
				global::Xamarin.Forms.StackLayout dividerRow;
				global::Xamarin.Forms.Label localTotalCaption;
				global::Xamarin.Forms.Xaml.StaticResourceExtension localConverterResource;
				global::Xamarin.Forms.Xaml.BindingExtension localTotalExtension;
				global::LorroTix.Behaviors.DecimalFormatBehavior localTotalFormat;
				global::Xamarin.Forms.Label localTotalLabel;
				global::Xamarin.Forms.StackLayout localTotalRow;
				global::Xamarin.Forms.StackLayout totalsStack;
				global::Xamarin.Forms.Grid totalsGrid;
				global::Xamarin.Forms.Frame frame;
				global::Xamarin.Forms.Grid cellGrid;
				global::Xamarin.Forms.ViewCell cell;
				cell = new global::Xamarin.Forms.ViewCell ();
				// The same scope object is passed to both converter lookups below, so any name
				// resolution during those lookups stays within this cell.
				global::Xamarin.Forms.Internals.NameScope nameScope = new global::Xamarin.Forms.Internals.NameScope();
				global::Xamarin.Forms.Internals.NameScope.SetNameScope (cell, nameScope);
				cellGrid = new global::Xamarin.Forms.Grid {Margin = new global::Xamarin.Forms.Thickness (0d, 13d, 0d, 0d), BackgroundColor = new global::Xamarin.Forms.Color (0.9411764740943909d, 0.9411764740943909d, 0.9411764740943909d, 1d)};
				frame = new global::Xamarin.Forms.Frame {Margin = new global::Xamarin.Forms.Thickness (1d, 1d, 1d, 1d), Padding = new global::Xamarin.Forms.Thickness (1d, 1d, 1d, 1d), CornerRadius = 2f, HasShadow = false, HorizontalOptions = global::Xamarin.Forms.LayoutOptions.FillAndExpand};
				totalsGrid = new global::Xamarin.Forms.Grid {Padding = new global::Xamarin.Forms.Thickness (10d, 10d, 10d, 10d), BackgroundColor = global::Xamarin.Forms.Color.Transparent, HorizontalOptions = global::Xamarin.Forms.LayoutOptions.EndAndExpand, VerticalOptions = global::Xamarin.Forms.LayoutOptions.EndAndExpand};
				// There is one star row and one star column, so the stack placed in row 0, column
				// 0 fills the whole padded grid.
				starRow = new global::Xamarin.Forms.RowDefinition {Height = (global::Xamarin.Forms.GridLength)new global::Xamarin.Forms.GridLengthTypeConverter ().ConvertFromInvariantString ("*"), };
				totalsGrid.RowDefinitions.Add (starRow);
				starColumn = new global::Xamarin.Forms.ColumnDefinition {Width = (global::Xamarin.Forms.GridLength)new global::Xamarin.Forms.GridLengthTypeConverter ().ConvertFromInvariantString ("*"), };
				totalsGrid.ColumnDefinitions.Add (starColumn);

				totalsStack = new global::Xamarin.Forms.StackLayout {Orientation = global::Xamarin.Forms.StackOrientation.Vertical, };
				global::Xamarin.Forms.Grid.SetRow (totalsStack, 0);
				global::Xamarin.Forms.Grid.SetColumn (totalsStack, 0);

				foreignTotalRow = new global::Xamarin.Forms.StackLayout {Orientation = global::Xamarin.Forms.StackOrientation.Horizontal, };
				// Plain bindings like this one are produced with a null service provider. Only the
				// static resource lookup for the converter is given services.
				foreignRowVisibleExtension = new global::Xamarin.Forms.Xaml.BindingExtension ();
				foreignRowVisibleExtension.Path = "ShowExchangeRate";
				var foreignRowVisibleBinding = ((global::Xamarin.Forms.Xaml.IMarkupExtension<global::Xamarin.Forms.BindingBase>)foreignRowVisibleExtension).ProvideValue (null);
				// When ShowExchangeRate is false, the whole foreign-currency row is hidden,
				// caption and amount together.
				foreignTotalRow.SetBinding (global::Xamarin.Forms.VisualElement.IsVisibleProperty, foreignRowVisibleBinding);

				foreignTotalCaption = new global::Xamarin.Forms.Label {FontSize = 12d, TextColor = global::Xamarin.Forms.Color.Green, };
				foreignCaptionExtension = new global::Xamarin.Forms.Xaml.BindingExtension ();
				// With SelectedCurrency.Code equal to "USD", the caption reads "Total Amount
				// (USD):".
				foreignCaptionExtension.StringFormat = "Total Amount ({0}):";
				foreignCaptionExtension.Path = "SelectedCurrency.Code";
				var foreignCaptionBinding = ((global::Xamarin.Forms.Xaml.IMarkupExtension<global::Xamarin.Forms.BindingBase>)foreignCaptionExtension).ProvideValue (null);
				foreignTotalCaption.SetBinding (global::Xamarin.Forms.Label.TextProperty, foreignCaptionBinding);
				foreignTotalRow.Children.Add (foreignTotalCaption);

				foreignTotalLabel = new global::Xamarin.Forms.Label {FontSize = 12d, HorizontalOptions = global::Xamarin.Forms.LayoutOptions.End, TextColor = global::Xamarin.Forms.Color.Black, };
				foreignTotalFormat = new global::LorroTix.Behaviors.DecimalFormatBehavior ();
				foreignTotalExtension = new global::Xamarin.Forms.Xaml.BindingExtension ();
				// Because the mode is TwoWay, a change to the behavior's Text can be written back
				// to TotalAmountInForgienCurrency through the converter as well as read from it.
				foreignTotalExtension.Mode = global::Xamarin.Forms.BindingMode.TwoWay;
				foreignConverterResource = new global::Xamarin.Forms.Xaml.StaticResourceExtension {Key = "DecimalConverter", };
				var foreignConverterServices = CreateConverterServiceProvider (new object[] { foreignTotalExtension, foreignTotalFormat, foreignTotalLabel, foreignTotalRow, totalsStack, totalsGrid, frame, cellGrid, cell }, nameScope, 493, 90);
				// The converter has to be set before ProvideValue on the next lines is called. The
				// binding copies the extension's properties when it is produced, so a converter
				// assigned later would not reach it.
				foreignTotalExtension.Converter = (global::Xamarin.Forms.IValueConverter)foreignConverterResource.ProvideValue (foreignConverterServices);
				foreignTotalExtension.Path = "VendorRefund.TotalAmountInForgienCurrency";
				var foreignTotalBinding = ((global::Xamarin.Forms.Xaml.IMarkupExtension<global::Xamarin.Forms.BindingBase>)foreignTotalExtension).ProvideValue (null);
				// The binding targets the behavior's TextProperty rather than the label's own
				// Text. The label gets its value only through the behavior that is attached on the
				// next line.
				foreignTotalFormat.SetBinding (global::LorroTix.Behaviors.DecimalFormatBehavior.TextProperty, foreignTotalBinding);
				foreignTotalLabel.Behaviors.Add (foreignTotalFormat);
				foreignTotalRow.Children.Add (foreignTotalLabel);
				totalsStack.Children.Add (foreignTotalRow);

				dividerRow = new global::Xamarin.Forms.StackLayout {Orientation = global::Xamarin.Forms.StackOrientation.Horizontal, };
				divider = new global::Xamarin.Forms.BoxView {HeightRequest = 1d, HorizontalOptions = global::Xamarin.Forms.LayoutOptions.End, WidthRequest = 85d, Color = global::Xamarin.Forms.Color.Silver, };
				dividerVisibleExtension = new global::Xamarin.Forms.Xaml.BindingExtension ();
				dividerVisibleExtension.Path = "ShowExchangeRate";
				var dividerVisibleBinding = ((global::Xamarin.Forms.Xaml.IMarkupExtension<global::Xamarin.Forms.BindingBase>)dividerVisibleExtension).ProvideValue (null);
				// The visibility binding is on the divider itself, not on dividerRow, so the row
				// stays in the stack even while the divider is hidden.
				divider.SetBinding (global::Xamarin.Forms.VisualElement.IsVisibleProperty, dividerVisibleBinding);
				dividerRow.Children.Add (divider);
				totalsStack.Children.Add (dividerRow);

				localTotalRow = new global::Xamarin.Forms.StackLayout {Orientation = global::Xamarin.Forms.StackOrientation.Horizontal, };
				// This caption is fixed text with no binding, and its row has no visibility
				// binding, so the local total shows whatever ShowExchangeRate is.
				localTotalCaption = new global::Xamarin.Forms.Label {FontSize = 12d, Text = "Total Amount (PKR):", TextColor = global::Xamarin.Forms.Color.Green, };
				localTotalRow.Children.Add (localTotalCaption);

				localTotalLabel = new global::Xamarin.Forms.Label {FontSize = 12d, HorizontalOptions = global::Xamarin.Forms.LayoutOptions.End, TextColor = global::Xamarin.Forms.Color.Black, };
				localTotalFormat = new global::LorroTix.Behaviors.DecimalFormatBehavior ();
				localTotalExtension = new global::Xamarin.Forms.Xaml.BindingExtension ();
				localTotalExtension.Mode = global::Xamarin.Forms.BindingMode.TwoWay;
				localConverterResource = new global::Xamarin.Forms.Xaml.StaticResourceExtension {Key = "DecimalConverter", };
				// The lookup needs its own provider because the parents array starts from the
				// local-total controls instead of the foreign-total ones. The rest of the chain is
				// the same.
				var localConverterServices = CreateConverterServiceProvider (new object[] { localTotalExtension, localTotalFormat, localTotalLabel, localTotalRow, totalsStack, totalsGrid, frame, cellGrid, cell }, nameScope, 517, 90);
				localTotalExtension.Converter = (global::Xamarin.Forms.IValueConverter)localConverterResource.ProvideValue (localConverterServices);
				localTotalExtension.Path = "VendorRefund.TotalAmount";
				var localTotalBinding = ((global::Xamarin.Forms.Xaml.IMarkupExtension<global::Xamarin.Forms.BindingBase>)localTotalExtension).ProvideValue (null);
				// Same wiring as the foreign total: a two-way binding through DecimalConverter,
				// here to VendorRefund.TotalAmount.
				localTotalFormat.SetBinding (global::LorroTix.Behaviors.DecimalFormatBehavior.TextProperty, localTotalBinding);
				localTotalLabel.Behaviors.Add (localTotalFormat);
				localTotalRow.Children.Add (localTotalLabel);
				totalsStack.Children.Add (localTotalRow);

				// The finished stack goes into the padded grid, then the frame, then the outer
				// grid, and finally becomes the cell's view.
				totalsGrid.Children.Add (totalsStack);
				frame.Content = totalsGrid;
				cellGrid.Children.Add (frame);
				cell.View = cellGrid;
				return cell;
			}

			/// <summary>
			/// Gives a static resource lookup the context it needs: the chain of parent objects to
			/// search, the name scope, the property being set, and a position to report if the
			/// lookup fails.
			/// </summary>
			private global::System.IServiceProvider CreateConverterServiceProvider (object[] parents, global::Xamarin.Forms.Internals.INameScope nameScope, int lineNumber, int linePosition)
			{
				// The static resource lookup searches the cell-level parents, nearest first, then
				// the application resources.
				// The target property is BindingExtension.Converter, which tells the static
				// resource lookup what it is providing a value for.
				var valueTargetProvider = new global::Xamarin.Forms.Xaml.Internals.SimpleValueTargetProvider (parents, global::System.Reflection.RuntimeReflectionExtensions.GetRuntimeProperty (typeof (global::Xamarin.Forms.Xaml.BindingExtension), "Converter"), nameScope);
				var serviceProvider = new global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider ();
				// The same value target provider is registered under two service types, so either
				// request returns the same parent chain and scope.
				serviceProvider.Add (typeof (global::Xamarin.Forms.Xaml.IProvideValueTarget), valueTargetProvider);
				serviceProvider.Add (typeof (global::Xamarin.Forms.Xaml.IReferenceProvider), valueTargetProvider);
				// The position wrapped here is used only for reporting and does not affect which
				// resource is found.
				serviceProvider.Add (typeof (global::Xamarin.Forms.Xaml.IXmlLineInfoProvider), new global::Xamarin.Forms.Xaml.Internals.XmlLineInfoProvider (new global::Xamarin.Forms.Xaml.XmlLineInfo (lineNumber, linePosition)));
				return serviceProvider;
			}
		}
	}
}
