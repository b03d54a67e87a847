/*
 * Builds the list cell used for vendor payment totals. It shows a foreign-currency total row and a
 * silver separator, both visible only while ShowExchangeRate is true, followed by a total row for
 * CurrencyCode. None of the bindings set a Source, so they resolve against the cell's
 * BindingContext. Both amounts go through the DecimalConverter resource, which FindConverter looks
 * up, and each reaches its label only through an attached DecimalFormatBehavior.
 */
using System;
using LorroTix.Behaviors;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace LorroTix.Views
{
	public partial class VendorPaymentFormView : ContentPage
	{
		private sealed partial class lu
		{
			internal object LoadDataTemplate()
			{
				ViewCell viewCell = new ViewCell();
				NameScope nameScope = new NameScope();
				// Gives each cell built from this template its own name scope, so names inside it
				// stay apart from the page's and from other cells.
				NameScope.SetNameScope(viewCell, nameScope);
				Grid grid = new Grid
				{
					VerticalOptions = LayoutOptions.EndAndExpand,
					Padding = new Thickness(10.0, 10.0, 10.0, 10.0),
					BackgroundColor = Color.Transparent,
					HorizontalOptions = LayoutOptions.EndAndExpand
				};
				// The single star row and column let the vertical stack take the whole grid.
				grid.RowDefinitions.Add(new RowDefinition
				{
					Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("*")
				});
				grid.ColumnDefinitions.Add(new ColumnDefinition
				{
					Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("*")
				});
				StackLayout stackLayout = new StackLayout
				{
					Orientation = StackOrientation.Vertical
				};
				stackLayout.SetValue(Grid.RowProperty, 0);
				stackLayout.SetValue(Grid.ColumnProperty, 0);
				stackLayout.SetValue(StackLayout.OrientationProperty, StackOrientation.Vertical);
				StackLayout stackLayout2 = new StackLayout
				{
					Orientation = StackOrientation.Horizontal
				};
				// When ShowExchangeRate is false, this whole row, label and amount, is hidden.
				stackLayout2.SetBinding(VisualElement.IsVisibleProperty, new Binding
				{
					Path = "ShowExchangeRate"
				});
				stackLayout2.SetValue(StackLayout.OrientationProperty, StackOrientation.Horizontal);
				Label label = new Label();
				label.SetValue(Label.TextColorProperty, Color.Green);
				label.SetValue(Label.FontSizeProperty, new FontSizeConverter().ConvertFromInvariantString("12"));
				// With SelectedCurrency.Code set to "EUR", the label reads "Total Amount (EUR):".
				label.SetBinding(Label.TextProperty, new Binding
				{
					StringFormat = "Total Amount ({0}):",
					Path = "SelectedCurrency.Code"
				});
				stackLayout2.Children.Add(label);
				Label label2 = new Label();
				label2.SetValue(View.HorizontalOptionsProperty, LayoutOptions.End);
				label2.SetValue(Label.TextColorProperty, Color.Black);
				label2.SetValue(Label.FontSizeProperty, new FontSizeConverter().ConvertFromInvariantString("12"));
				DecimalFormatBehavior decimalFormatBehavior = new DecimalFormatBehavior();
				// The amount is not bound to Label.Text. It is bound to the behavior's
				// TextProperty and reaches the label only through the behavior added below. OneWay
				// means view-model changes flow in and nothing is written back.
				decimalFormatBehavior.SetBinding(DecimalFormatBehavior.TextProperty, new Binding
				{
					Mode = BindingMode.OneWay,
					Path = "VendorPayment.TotalAmountInForgienCurrency",
					Converter = FindConverter("DecimalConverter")
				});
				label2.Behaviors.Add(decimalFormatBehavior);
				stackLayout2.Children.Add(label2);
				stackLayout.Children.Add(stackLayout2);
				StackLayout stackLayout3 = new StackLayout
				{
					Orientation = StackOrientation.Horizontal
				};
				stackLayout3.SetValue(StackLayout.OrientationProperty, StackOrientation.Horizontal);
				BoxView boxView = new BoxView();
				// This 1-unit-high, 85-unit-wide silver bar is a separator between the two totals,
				// and it follows the same ShowExchangeRate switch as the foreign-currency row.
				boxView.SetValue(VisualElement.HeightRequestProperty, 1.0);
				boxView.SetValue(View.HorizontalOptionsProperty, LayoutOptions.End);
				boxView.SetBinding(VisualElement.IsVisibleProperty, new Binding
				{
					Path = "ShowExchangeRate"
				});
				boxView.SetValue(VisualElement.WidthRequestProperty, 85.0);
				boxView.SetValue(BoxView.ColorProperty, Color.Silver);
				stackLayout3.Children.Add(boxView);
				stackLayout.Children.Add(stackLayout3);
				StackLayout stackLayout4 = new StackLayout
				{
					Orientation = StackOrientation.Horizontal
				};
				stackLayout4.SetValue(StackLayout.OrientationProperty, StackOrientation.Horizontal);
				Label label3 = new Label();
				label3.SetValue(Label.TextColorProperty, Color.Green);
				label3.SetValue(Label.FontSizeProperty, new FontSizeConverter().ConvertFromInvariantString("12"));
				// Unlike the first row, this label has no visibility binding, so the CurrencyCode
				// total always shows.
				label3.SetBinding(Label.TextProperty, new Binding
				{
					StringFormat = "Total Amount ({0}):",
					Path = "CurrencyCode"
				});
				stackLayout4.Children.Add(label3);
				Label label4 = new Label();
				label4.SetValue(View.HorizontalOptionsProperty, LayoutOptions.End);
				label4.SetValue(Label.TextColorProperty, Color.Black);
				label4.SetValue(Label.FontSizeProperty, new FontSizeConverter().ConvertFromInvariantString("12"));
				DecimalFormatBehavior decimalFormatBehavior2 = new DecimalFormatBehavior();
				decimalFormatBehavior2.SetBinding(DecimalFormatBehavior.TextProperty, new Binding
				{
					Mode = BindingMode.OneWay,
					Path = "VendorPayment.TotalAmount",
					Converter = FindConverter("DecimalConverter")
				});
				label4.Behaviors.Add(decimalFormatBehavior2);
				stackLayout4.Children.Add(label4);
				stackLayout.Children.Add(stackLayout4);
				grid.Children.Add(stackLayout);
				Frame content = new Frame
				{
					Margin = 1.0,
					Padding = 1.0,
					CornerRadius = 2.0f,
					HasShadow = false,
					HorizontalOptions = LayoutOptions.FillAndExpand,
					Content = grid
				};
				// The outer grid's 13-unit top margin spaces consecutive cells apart around the
				// framed content.
				Grid grid2 = new Grid
				{
					Margin = new Thickness(0.0, 13.0, 0.0, 0.0),
					BackgroundColor = new Color(0.9411764740943909, 0.9411764740943909, 0.9411764740943909, 1.0)
				};
				grid2.Children.Add(content);
				viewCell.View = grid2;
				return viewCell;
			}

			private IValueConverter FindConverter(string key)
			{
				object value;
				// Element resources are searched in the order parentValues yields them, and the
				// first VisualElement holding the key wins over application resources.
				if (parentValues != null)
				{
					foreach (object parent in parentValues)
					{
						VisualElement element = parent as VisualElement;
						if (element != null && element.Resources != null && element.Resources.TryGetValue(key, out value))
						{
							// The cast throws InvalidCastException if the resource stored under
							// the key is not an IValueConverter.
							return (IValueConverter)value;
						}
					}
				}
				if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
				{
					return (IValueConverter)value;
				}
				// This null is reached when neither the parent elements nor the application hold
				// the key.
				return null;
			}
		}
	}
}
